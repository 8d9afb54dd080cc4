/*
 * Exclusive rule contract: a sequence of condition branches and one otherwise branch, both
 * executable logic. Each condition carries its own ConditionIndex. Because Conditions is only
 * IEnumerable, reaching a branch by position means enumerating it.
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
    internal interface IExclusiveRuleInfo : ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        IEnumerable<IExclusiveRuleConditionInfo> Conditions { get; }
        IExclusiveRuleOtherwiseInfo OtherwiseLogic { get; }
    }
}
