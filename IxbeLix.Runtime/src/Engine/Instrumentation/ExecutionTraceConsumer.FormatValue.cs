using System;
using System.Globalization;
using IxbeLix.Runtime.Tracing;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	internal sealed partial class ExecutionTraceConsumer
	{
		/// <summary>
		/// Turns a traced value into the text stored in an aspect and reports the data type that
		/// text is read back as. Numbers and dates are written in the invariant culture, so a trace
		/// reads the same on any machine; a null value is recorded as Null.
		/// </summary>
		private static string FormatValue(object value, out TraceDataType dataType)
		{
			switch (value)
			{
				case null:
					dataType = TraceDataType.Null;
					return null;
				case string text:
					dataType = TraceDataType.String;
					return text;
				case bool boolean:
					dataType = TraceDataType.Boolean;
					return boolean ? "true" : "false";
				case int _:
				case long _:
					dataType = TraceDataType.Integer;
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				case decimal _:
				case double _:
				case float _:
					dataType = TraceDataType.Decimal;
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				case Date date:
					dataType = TraceDataType.Date;
					return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case DateTime dateTime:
					dataType = TraceDataType.DateTime;
					return dateTime.ToString("o", CultureInfo.InvariantCulture);
				default:
					dataType = TraceDataType.String;
					return value.ToString();
			}
		}
	}
}
