/*
 * Defines two enumerations that classify trace data: TraceActivityType for the kind of traced
 * engine activity, and TraceEvalSyntaxType for the syntactic kind of an evaluated expression part.
 */
using System;
using IxbeLix.Security;
using IxbeLix.Runtime;

namespace IxbeLix.Runtime.Tracing.Frames
{
    /// <summary>
    /// Members take implicit values from 0 in declaration order, so Internal = 0, Passthrough = 1
    /// and EngineRequest = 2; inserting or reordering a member renumbers every later one, while
    /// appending at the end, as with OperationOverride, keeps existing numbers.
    /// </summary>
    public enum TraceActivityType
    {
        Internal,
        Passthrough,
        EngineRequest,
        /// <summary>
        /// Unknown is 3, not 0, so a default or unassigned TraceActivityType reads as Internal
        /// rather than Unknown.
        /// </summary>
        Unknown,
        GetValue,
        EvaluateFunction,
        EvaluateFunctionArgument,
        FunctionArgumentMetaData,
        ProcessElement,
        ProcessContainer,
        ProcessCollectionMember,
        EvaluateSubRules,
        EvaluateRule,
        ProcessAgenda,
        ValueChanged,
        ValueSet,
        MemberAdded,
        MemberRemoved,
        ClearCollection,
        SortCollection,
        CollectionChanged,
        ApplyFieldDefault,
        ApplyRuleFlow,
        ApplyAutoOptimizedRuleSet,
        ApplyAutoSequentialRuleSet,
        ApplyAutoSinglePassRuleSet,
        ApplyExplicitSinglePassRuleSet,
        ApplyIndependentRuleSet,
        ExecuteAction,
        ProcessField,
        ExecuteRuleSet,
        ProcessEntity,
        ProcessCollection,
        ProcessCalculation,
        RuleSetParameter,
        DecisionTable,
        FireNotificationAction,
        AddCollectionMemberAction,
        RemoveCollectionMemberAction,
        ExecuteRuleSetAction,
        SetValueAction,
        SetFieldInvalidAction,
        Classification,
        LanguageRule,
        Constraint,
        CopyCollectionAction,
        SortCollectionAction,
        ClearCollectionAction,
        ExecuteMemberRuleSetAction,
        CopyEntityAction,
        DeclareVariableAction,
        ExecuteSqlQueryAction,
        ExecuteMethodAction,
        ExecuteXPathQueryAction,
        ExecuteWorkflowAction,
        ExecuteWebServiceAction,
        SendMailAction,
        RaiseEventAction,
        RefreshFieldsAction,
        HaltRuleSetAction,
        ActivateRuleSetAction,
        DeactivateRuleSetAction,
        ActivateCategoryAction,
        DeactivateCategoryAction,
        SetFieldInvalid,
        DecisionTableRow,
        Error,
        HaltExecution,
        ExecuteRestServiceAction,
        MapDataAction,
        ExecuteJavaScriptFunctionAction,
        ForEachAction,
        ProcessDecision,
        ExecuteDecisionAction,
        /// <summary>
        /// Kind of the OperationOverride instrumentation frame. Only frames carry it, so it has no
        /// event name.
        /// </summary>
        OperationOverride,
    }

    /// <summary>
    /// Unknown is declared first and so equals 0, making it the default value of an unassigned
    /// TraceEvalSyntaxType.
    /// </summary>
    public enum TraceEvalSyntaxType
    {
        Unknown,
        Operator,
        Function,
        Literal,
        Attribute,
        /// <summary>
        /// Reference is 5, so named values span 0 to 5; casting an int outside that range still
        /// compiles and yields an unnamed value.
        /// </summary>
        Reference,
    }

    
}
