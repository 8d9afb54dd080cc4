/*
 * Rule logic that is also a logic elements container. It holds a condition expression and its
 * eval, then and else logic sequences, an enclosing exclusive rule value, and a flag for whether
 * children can own dependencies.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface IOptimizedRuleInfo : ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo, ILogicElementsContainerInfo
    {
        string SourceConditionExpression { get; }

        IEvalInfo ConditionEval { get; }

        IOptimizedExclusiveRuleValueInfo UnderExclusiveRule { get; }

        IEnumerable<ILogicInfo> ThenLogic { get; }

        IEnumerable<ILogicInfo> ElseLogic { get; }

        bool ChildrenCanOwnDependencies { get; }

        /// <summary>
        /// Declared again so that they are not ambiguous between IExecutableInfo and
        /// ILogicElementsContainerInfo.
        /// </summary>
        new string Name { get; }

        /// <summary>
        /// Hides both inherited FullName properties in the same way, and one implementing property
        /// can satisfy all of them.
        /// </summary>
        new string FullName { get; }
    }
}
