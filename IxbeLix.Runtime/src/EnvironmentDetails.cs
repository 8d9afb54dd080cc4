using System;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Describes the environment an error occurred in, for the text of an exception report.
	/// </summary>
	internal static class EnvironmentDetails
	{
		/// <summary>
		/// Machine, operating system, CLR version, process bitness and the version of this
		/// runtime, read when called.
		/// </summary>
		public static new string ToString()
		{
			return string.Format("Machine: {0}, OS: {1}, CLR: {2}, 64-bit process: {3}, IxbeLix.Runtime: {4}",
				Environment.MachineName,
				Environment.OSVersion,
				Environment.Version,
				Environment.Is64BitProcess,
				typeof(EnvironmentDetails).Assembly.GetName().Version);
		}
	}
}
