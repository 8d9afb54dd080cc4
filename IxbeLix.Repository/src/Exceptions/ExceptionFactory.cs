using System.Globalization;

namespace System
{
	/// <summary>
	/// Builds the exceptions thrown where a switch over an enum meets a value it does not handle,
	/// or a type check meets a type it does not expect.
	/// </summary>
	internal static class ExceptionFactory
	{
		public static InvalidOperationException UnexpectedEnumValue(Enum value)
		{
			return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected {0} value: {1}.", value.GetType().Name, value));
		}

		public static InvalidOperationException UnexpectedType(Type type)
		{
			return new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Unexpected type: {0}.", type.FullName));
		}
	}
}
