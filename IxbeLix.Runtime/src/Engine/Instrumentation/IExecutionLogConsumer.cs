using IxbeLix.Repository.Infos;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using System;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	/// <summary>
	/// Interface used for simple logging of a rule engine execution
	/// </summary>
	/// <remarks>
	/// The following information is not being exposed in this logging approach...
	///		- Condition results for rule elements
	///		- Aggregate function execution and the associated filter details
	///		- Calculation functions execution details
	///	Alternatively, these items can be tracked with Trace and are currently expressed through
	///	the SummaryStatistics object.
	/// </remarks>
	internal interface IExecutionLogConsumer
	{
		/// <summary>
		/// Logs when a rule set is turned on or off, with the category that caused it.
		/// </summary>
		void Log_ActivationChanged(IStateElement targetRuleSet, bool isActive, string category);
		void Log_CollectionCleared(CollectionElement collection);
		/// <summary>
		/// memberIndex is the position of the member in the collection at the time of the change.
		/// </summary>
		void Log_CollectionMemberAdded(StateCollection collection, int memberIndex);
		void Log_CollectionMemberRemoved(StateCollection collection, StateContainer memberContainer, int memberIndex);
		void Log_CollectionSorted(CollectionElement collection, int count);
		void Log_CollectionUserModified(CollectionElement collection, int count);
		/// <summary>
		/// conditionResults holds one result per condition; conditionsEvaluated tells how many of
		/// them were actually evaluated.
		/// </summary>
		void Log_DecisionTableRow(DecisionTableElement decisionTableElement, IDecisionTableRowInfo rowInfo, bool[] conditionResults, int conditionsEvaluated, bool value);
		void Log_DecisionTableRowAction(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo);
		void Log_ErrorMessage(Exception ex);
		void Log_ExecuteRuleElement(StateContainer container, IExecutableInfo elementInfo, bool? value);
		/// <summary>
		/// The Idle variants report changes made while no rule execution is under way.
		/// </summary>
		void Log_Idle_CollectionMemberAdded(StateCollection collection, int memberIndex);
		void Log_Idle_TextFeedback(string message);
		void Log_Idle_ValueChanged(IStateElement source, object value);
		void Log_NotificationChanged(Notification notification);
		void Log_TextFeedback(string message);
		void Log_ValidationChanged(IStateElement target, List<ValidationReason> activeReasons);
		void Log_ValueChanged(IStateElement source, object value);

		/// <summary>
		/// Record methods gather timing statistics rather than log entries.
		/// </summary>
		void Record_DetailStats_EvaluateRuleCondition(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed, bool result);
		void Record_DetailStats_ExecuteElement(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed);
		/// <summary>
		/// cycleCount and metadataCompileTime summarize the whole run when the engine finishes.
		/// </summary>
		void Record_RuleEngine_End(DateTime endTime, long cycleCount, TimeSpan metadataCompileTime);
		void Record_RuleEngine_Start(DateTime startTime);
		void Record_SummaryStats_CompileDelegate(IExecutableInfo info, TimeSpan elapsed);
		/// <summary>
		/// Covers calls that leave the engine, such as data loads and saves and execute items.
		/// </summary>
		void Record_SummaryStats_ExecuteExternalCall(IInfo info, TimeSpan elapsed); //DataLoad/Save, Execute items
		void Record_SummaryStats_StateRefresh(TimeSpan elapsed);
	

		ExecStatInfo FunctionCompileTime { get; }
	}
}
