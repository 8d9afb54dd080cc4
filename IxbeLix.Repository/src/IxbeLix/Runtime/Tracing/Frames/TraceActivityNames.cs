/*
 * Maps each trace activity type to the display string used for it, through a dictionary that the
 * static constructor fills before any member of the class is first used. TryGetActivityName is the
 * only reader, so no caller has to run a setup step or take a lock before looking a name up. A
 * type with no entry in the table is reported as a miss rather than raising an error.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace IxbeLix.Runtime.Tracing.Frames
{
    [Obfuscation(ApplyToMembers = true)]
    internal static class TraceActivityNames
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards, so concurrent lookups do
        /// not race with writes.
        /// </summary>
        private static readonly Dictionary<TraceActivityType, string> _activityNameLookup;

        /// <summary>
        /// Different activity types can share one name (for example ClearCollection and
        /// ClearCollectionAction both give "Clear Collection"), so the mapping cannot be reversed.
        /// Types with no entry here cause TryGetActivityName to return false.
        /// </summary>
        static TraceActivityNames()
        {
            // Enum keys use the default equality comparer, so each lookup matches on the
            // underlying enum value alone. An integer cast to TraceActivityType that matches no
            // registered member simply misses.
            _activityNameLookup = new Dictionary<TraceActivityType, string>();

            // The indexer setter replaces an existing entry instead of throwing, so listing a type
            // twice would not fail at start-up; the later line would silently win. Apart from
            // that, the order of these lines does not affect any result.
            _activityNameLookup[TraceActivityType.ActivateCategoryAction] = "Activate Category";
            _activityNameLookup[TraceActivityType.ActivateRuleSetAction] = "Activate RuleSet";
            _activityNameLookup[TraceActivityType.MemberAdded] = "Member Added";
            _activityNameLookup[TraceActivityType.AddCollectionMemberAction] = "Add Collection Member";
            _activityNameLookup[TraceActivityType.ApplyFieldDefault] = "Apply Default";
            _activityNameLookup[TraceActivityType.Classification] = "Classification";
            _activityNameLookup[TraceActivityType.ClearCollection] = "Clear Collection";
            // Several "Action" variants reuse the name of their non-action counterpart, here and
            // for SetFieldInvalid and SortCollection. Others get distinct names, such as
            // SetValueAction with "Set Value" against ValueSet with "Value Set".
            _activityNameLookup[TraceActivityType.ClearCollectionAction] = "Clear Collection";
            _activityNameLookup[TraceActivityType.CollectionChanged] = "Collection Changed";
            _activityNameLookup[TraceActivityType.Constraint] = "Constraint";
            _activityNameLookup[TraceActivityType.CopyCollectionAction] = "Copy Collection";
            _activityNameLookup[TraceActivityType.CopyEntityAction] = "Copy Entity";
            _activityNameLookup[TraceActivityType.DeactivateCategoryAction] = "Deactivate Category";
            _activityNameLookup[TraceActivityType.DeactivateRuleSetAction] = "Deactivate RuleSet";
            _activityNameLookup[TraceActivityType.DecisionTable] = "Decision Table";
            _activityNameLookup[TraceActivityType.DecisionTableRow] = "Decision Table Row";
            _activityNameLookup[TraceActivityType.DeclareVariableAction] = "Declare Variable";
            _activityNameLookup[TraceActivityType.EvaluateRule] = "Evaluate Rule";
            _activityNameLookup[TraceActivityType.ExecuteAction] = "Execute Action";
            // The optimized variant drops "Auto" from its display name, while the single-pass
            // variants below keep "Auto" and "Explicit", which keeps those two names apart.
            _activityNameLookup[TraceActivityType.ApplyAutoOptimizedRuleSet] = "Apply Optimized RuleSet";
            _activityNameLookup[TraceActivityType.ApplyAutoSequentialRuleSet] = "Apply Sequential RuleSet";
            _activityNameLookup[TraceActivityType.ApplyAutoSinglePassRuleSet] = "Apply Auto Single-Pass RuleSet";
            _activityNameLookup[TraceActivityType.ApplyExplicitSinglePassRuleSet] = "Apply Explicit Single-Pass RuleSet";
            _activityNameLookup[TraceActivityType.ApplyIndependentRuleSet] = "Apply Independent RuleSet";
            _activityNameLookup[TraceActivityType.ExecuteMemberRuleSetAction] = "Execute Member RuleSet";
            _activityNameLookup[TraceActivityType.ExecuteMethodAction] = "Execute Method";
            _activityNameLookup[TraceActivityType.ApplyRuleFlow] = "Apply RuleFlow";
            // Error is displayed as "Runtime Error" rather than its member name, so text produced
            // here cannot be turned back into the enum by parsing the name.
            _activityNameLookup[TraceActivityType.Error] = "Runtime Error";
            _activityNameLookup[TraceActivityType.ExecuteRuleSetAction] = "Execute RuleSet";
            _activityNameLookup[TraceActivityType.ExecuteSqlQueryAction] = "Execute SQL Query";
            _activityNameLookup[TraceActivityType.ExecuteRestServiceAction] = "Execute REST Service";
	        _activityNameLookup[TraceActivityType.ExecuteWebServiceAction] = "Execute Web Service";
            _activityNameLookup[TraceActivityType.ExecuteWorkflowAction] = "Execute Workflow";
            _activityNameLookup[TraceActivityType.ExecuteXPathQueryAction] = "Execute XPath Query";
            _activityNameLookup[TraceActivityType.FireNotificationAction] = "Fire Notification";
            _activityNameLookup[TraceActivityType.HaltRuleSetAction] = "Halt RuleSet";
            _activityNameLookup[TraceActivityType.LanguageRule] = "Language Rule";
            _activityNameLookup[TraceActivityType.ProcessAgenda] = "Process Agenda";
            // The display name differs from the member name here too: ProcessCalculation is shown
            // as "Calculate Field".
            _activityNameLookup[TraceActivityType.ProcessCalculation] = "Calculate Field";
            _activityNameLookup[TraceActivityType.ProcessCollection] = "Process Collection";
            _activityNameLookup[TraceActivityType.ProcessCollectionMember] = "Process Member";
            _activityNameLookup[TraceActivityType.ProcessContainer] = "Process Container";
            _activityNameLookup[TraceActivityType.ProcessEntity] = "Process Entity";
            _activityNameLookup[TraceActivityType.ProcessField] = "Process Field";
            _activityNameLookup[TraceActivityType.RaiseEventAction] = "Raise Event";
            _activityNameLookup[TraceActivityType.RefreshFieldsAction] = "Refresh Fields";
            _activityNameLookup[TraceActivityType.MemberRemoved] = "Member Removed";
            _activityNameLookup[TraceActivityType.RemoveCollectionMemberAction] = "Remove Collection Member";
            // RuleSetParameter gains an "Apply" prefix that is not part of its member name.
            _activityNameLookup[TraceActivityType.RuleSetParameter] = "Apply RuleSet Parameter";
            // Unlike the other action names, this one keeps the "Action" suffix.
            _activityNameLookup[TraceActivityType.SendMailAction] = "Send Mail Action";
            _activityNameLookup[TraceActivityType.SetFieldInvalid] = "Set Field Invalid";
            _activityNameLookup[TraceActivityType.SetFieldInvalidAction] = "Set Field Invalid";
            _activityNameLookup[TraceActivityType.ValueSet] = "Value Set";
            _activityNameLookup[TraceActivityType.SetValueAction] = "Set Value";
            _activityNameLookup[TraceActivityType.SortCollection] = "Sort Collection";
            _activityNameLookup[TraceActivityType.SortCollectionAction] = "Sort Collection";
            _activityNameLookup[TraceActivityType.HaltExecution] = "Halt Execution";
            _activityNameLookup[TraceActivityType.MapDataAction] = "Map Data";
            _activityNameLookup[TraceActivityType.ForEachAction] = "For Each";
            // Unknown has its own entry, so a lookup for it succeeds with "Unknown" instead of
            // returning false.
            _activityNameLookup[TraceActivityType.Unknown] = "Unknown";
            _activityNameLookup[TraceActivityType.ProcessDecision] = "Process Decision";
            _activityNameLookup[TraceActivityType.ExecuteDecisionAction] = "Execute Decision";
        }

        /// <summary>
        /// Returns false with a null name for any activity type not registered in the static
        /// constructor; callers must supply their own fallback.
        /// </summary>
        public static Boolean TryGetActivityName(TraceActivityType type, out String name)
        {
            // Delegates straight to TryGetValue, so both the result and the out value come from
            // the table alone. For example, Error yields true with "Runtime Error", and
            // SortCollectionAction yields true with "Sort Collection", the same name as
            // SortCollection.
            return _activityNameLookup.TryGetValue(type, out name);
        }

    }

}
