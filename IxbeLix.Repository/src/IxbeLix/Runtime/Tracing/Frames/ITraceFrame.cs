/*
 * One node of an execution trace tree: FrameId and ParentFrameId link it to its parent,
 * ChildFrames and GetParentFrame walk the tree, and Aspects hold named details read through
 * GetAspectValue and HasAspect. Result and Value are strings typed by ResultDataType and
 * ValueDataType.
 */
using System;

namespace IxbeLix.Runtime.Tracing.Frames
{
    public interface ITraceFrame
    {
        TimeSpan Timestamp { get; }

        long FrameId { get; }

        long ParentFrameId { get; }

        Guid SourceDefId { get; }

        ITraceFrameCollection ChildFrames { get; }

        ITraceAspectCollection Aspects { get; }

        string StateContainerKey { get; }
        Guid StateContainerId { get; }

        string StateValueKey { get; }
        int StateValueId { get; }

        string FrameType { get; }

        string GetAspectValue(string name);
        bool HasAspect(string name);

        TraceActivityType ActivityType { get; }
        string Result { get; }
        TraceDataType ResultDataType { get; }
        string Value { get; }
        TraceDataType ValueDataType { get; }

        int MemberIndex { get; }
        int ArgumentIndex { get; }
        string Name { get; }
        ITraceFrame GetParentFrame();
    }
}
