/*
 * Exposes one named trace fact as a string, plus the TraceDataType that tells how to read it.
 */
namespace IxbeLix.Runtime.Tracing.Frames
{
    public interface ITraceAspect
    {
        string Name { get; }
        string Value { get; }
        TraceDataType DataType { get; }
    }
}
