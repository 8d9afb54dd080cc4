/*
 * One condition branch of an exclusive rule. It holds the condition as source text and as an
 * evaluation, its ConditionIndex, the owning rule and its child logic. With IExclusiveRuleInfo and
 * IExclusiveRuleOtherwiseInfo it forms a tree: the rule lists its branches, and each branch points
 * back to the rule.
 */
using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using System.Collections;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IExclusiveRuleConditionInfo : ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        string SourceConditionExpression { get; }
        IEvalInfo ConditionEval { get; }
        int ConditionIndex { get; }
        IExclusiveRuleInfo ExclusiveRule { get; }
        IEnumerable<ILogicInfo> ChildLogic { get; }
    }
}
