using System;
using System.Globalization;
using System.Threading;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Culture helpers: list and decimal separators, and a scope that runs code under the
	/// invariant culture.
	/// </summary>
	public static class CultureUtility
	{
		/// <summary>
		/// The list separator of the current culture.
		/// </summary>
		public static string GetListSeparator()
		{
			return GetListSeparator(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The list separator of the given culture.
		/// </summary>
		public static string GetListSeparator(CultureInfo culture)
		{
			return culture.TextInfo.ListSeparator;
		}

		/// <summary>
		/// The number decimal separator of the current culture.
		/// </summary>
		public static string GetDecimalSeparator()
		{
			return GetDecimalSeparator(CultureInfo.CurrentCulture);
		}

		/// <summary>
		/// The number decimal separator of the given culture.
		/// </summary>
		public static string GetDecimalSeparator(CultureInfo culture)
		{
			return culture.NumberFormat.NumberDecimalSeparator;
		}

		/// <summary>
		/// Sets the current thread's culture and UI culture to the invariant culture until the
		/// returned object is disposed, which restores the cultures in force before the call.
		/// </summary>
		public static IDisposable SwitchThreadCultureToInvariant()
		{
			return new ThreadCultureScope(CultureInfo.InvariantCulture);
		}

		private sealed class ThreadCultureScope : IDisposable
		{
			private readonly Thread _thread;
			private readonly CultureInfo _previousCulture;
			private readonly CultureInfo _previousUICulture;
			private bool _disposed;

			public ThreadCultureScope(CultureInfo culture)
			{
				_thread = Thread.CurrentThread;
				_previousCulture = _thread.CurrentCulture;
				_previousUICulture = _thread.CurrentUICulture;
				_thread.CurrentCulture = culture;
				_thread.CurrentUICulture = culture;
			}

			public void Dispose()
			{
				if (_disposed)
					return;
				_disposed = true;
				_thread.CurrentCulture = _previousCulture;
				_thread.CurrentUICulture = _previousUICulture;
			}
		}
	}
}
