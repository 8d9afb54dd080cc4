using System.Collections.Generic;

namespace IxbeLix.Runtime.Tracing.Frames
{
    /// <summary>
    /// A list of trace aspects with lookup by name; the Try methods report a miss through their
    /// bool result instead of a return value.
    /// </summary>
    public interface ITraceAspectCollection : IList<ITraceAspect>
    {
        bool Contains(string name);
        bool TryGetAspectValue(string name, out string value);
        string GetAspectValue(string name);
        bool TryGetAspect(string name, out ITraceAspect aspect);
    }
}
