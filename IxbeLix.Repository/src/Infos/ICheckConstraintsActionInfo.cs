/*
 * Action contract for checking a field's constraints. It holds allow and deny constraint
 * collections, each with a _HasMembers flag. It also exposes evaluations for the target field, its
 * is-invalid field and the not-allowed-value message, and whether it retracts automatically
 * through RetractionLogic. Its base list repeats IActionInfo's own bases, which adds nothing.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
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
using IxbeLix.Repository.Constraints;

namespace IxbeLix.Repository.Infos
{
    internal interface ICheckConstraintsActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        bool IsAutoRetractable { get; }
        ILogicInfo RetractionLogic { get; }
        ICheckConstraintsActionInfoAllowConstraintsCollection AllowConstraints { get; }
        bool AllowConstraints_HasMembers { get; }
        ICheckConstraintsActionInfoDenyConstraintsCollection DenyConstraints { get; }
        bool DenyConstraints_HasMembers { get; }
        IEvalInfo NotAllowedValueMessageEval { get; }
        IEvalInfo TargetFieldEvalInfo { get; }
        IEvalInfo TargetIsInvalidFieldEvalInfo { get; }
    }
}
