/*
 * Immutable name, string value and data type that together describe one aspect of a trace frame.
 */
namespace IxbeLix.Runtime.Tracing.Frames
{
	internal class V4TraceAspect : ITraceAspect
	{
		public V4TraceAspect(string name, string value, TraceDataType dataType)
		{
			Name = name;
			Value = value;
			DataType = dataType;
		}

		public string Name { get; private set; }
		public string Value { get; private set; }
		public TraceDataType DataType { get; private set; }
	}
}
