/*
 * Declares the get-only description that executable infos share: names and ids, execution model
 * and count limit, activation setting, agenda behaviors before and after execution, and a row of
 * boolean kind flags. It extends IInfo and Info and declares no methods.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface IExecutableInfo : IInfo, Info
    {
        string Name { get; }

        ExecutionModel ExecutionModel { get; }

        int MaxExecutionCount { get; }

        Guid FunctionId { get; }

        ActivationSetting ActivationSetting { get; }

        string FullName { get; }

        Guid SourceDefGuid { get; }

        IClearAgendaBehaviorInfo PreExecuteAgendaBehavior { get; }

        IClearAgendaBehaviorInfo PostExecuteAgendaBehavior { get; }

        string RightHandElementId { get; }

        bool DependencyOwner { get; }

        bool ShowInExecutionLog { get; }

        bool IsCollection { get; }

        bool RecordRuleValue { get; }

        /// <summary>
        /// The kind flags are independent booleans, so nothing in this type stops several of them
        /// from being true together.
        /// </summary>
        bool IsEntity { get; }

        bool IsField { get; }

        bool IsCalculatedField { get; }

        bool IsRuleSet { get; }

        bool IsAction { get; }

        bool IsRuleElement { get; }

        bool ShowAsElementInDetailStats { get; }

        bool IsTransientState { get; }

        bool IsRuleSetParameter { get; }

        bool IsDeclaredVariable { get; }

        bool IsImplicitParentContextField { get; }

        bool IsComplex { get; }
    }
}
