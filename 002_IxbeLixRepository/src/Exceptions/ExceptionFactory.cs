using System.Globalization;

namespace System
{
	/// <summary>
	/// Builds the exceptions thrown where a switch over an enum meets a value it does not handle.
	/// </summary>
	internal static class ExceptionFactory
	{
		public static InvalidOperationException UnexpectedEnumValue(Enum value)
		{
			return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected {0} value: {1}.", value.GetType().Name, value));
		}
	}
}
