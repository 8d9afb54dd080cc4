/*
 * Loop action made of evals for the iterator variable, the source collection and the member
 * filter, plus a sequence of child logic.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface IForEachActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo IteratorVariableEval { get; }

        IEvalInfo SourceCollectionEval { get; }

        IEvalInfo MemberFilterEval { get; }

        IEnumerable<ILogicInfo> ChildLogic { get; }
    }
}
