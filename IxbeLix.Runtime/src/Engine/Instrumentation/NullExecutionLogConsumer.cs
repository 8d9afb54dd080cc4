/*
 * Implements IExecutionLogConsumer so that nearly every log and statistics call is discarded by an
 * empty method. Only three members reach the wrapped consumer: error messages, delegate compile
 * timing and the FunctionCompileTime property. Each of these checks for null first. With a null
 * wrapped consumer, the two methods do nothing and the property yields a new, empty ExecStatInfo.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Dependencies;
using System;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	/// <summary>
	/// This class is a wrapper physically surrounding another execution log consumer.
	/// By passing null as the construct argument that original log consumer is completely
	/// shunted.  However, Function Compile Time instrumentation is preserved.
	/// </summary>
	internal sealed class NullExecutionLogConsumer : IExecutionLogConsumer
	{
		/// <summary>
		/// The argument may be null. It is stored as given and is read only by the forwarding
		/// members below.
		/// </summary>
		public NullExecutionLogConsumer(IExecutionLogConsumer originalLogConsumer)
		{
			_originalLogConsumer = originalLogConsumer;
		}

		/// <summary>
		/// Empty methods like this one ignore their arguments. A caller holding this consumer can
		/// therefore make every logging call unconditionally and produce no output.
		/// </summary>
		public void Log_ActivationChanged(IStateElement targetRuleSet, bool isActive, string category) {}
		public void Log_CollectionCleared(CollectionElement collection) {}
		public void Log_CollectionMemberAdded(StateCollection collection, int memberIndex) {}
		public void Log_CollectionMemberRemoved(StateCollection collection, StateContainer memberContainer, int memberIndex) {}
		public void Log_CollectionSorted(CollectionElement collection, int count) {}
		public void Log_CollectionUserModified(CollectionElement collection, int count) {}
		public void Log_DecisionTableRow(DecisionTableElement decisionTableElement, IDecisionTableRowInfo rowInfo, bool[] conditionResults, int conditionsEvaluated, bool value) {}
		public void Log_DecisionTableRowAction(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo) {}
		/// <summary>
		/// Errors still reach the wrapped consumer when there is one. With a null wrapped consumer,
		/// the error is dropped without notice.
		/// </summary>
		public void Log_ErrorMessage(Exception ex)
		{
			_originalLogConsumer?.Log_ErrorMessage(ex);
		}
		public void Log_ExecuteRuleElement(StateContainer container, IExecutableInfo elementInfo, bool? value) {}
		public void Log_Idle_CollectionMemberAdded(StateCollection collection, int memberIndex) {}
		public void Log_Idle_TextFeedback(string message) {}
		public void Log_Idle_ValueChanged(IStateElement source, object value) {}
		public void Log_NotificationChanged(Notification notification) { }
		public void Log_TextFeedback(string message) {}
		public void Log_ValidationChanged(IStateElement target, List<ValidationReason> activeReasons) {}
		public void Log_ValueChanged(IStateElement source, object value) {}
		public void Record_DetailStats_EvaluateRuleCondition(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed, bool result) {}
		public void Record_DetailStats_ExecuteElement(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed) {}
		public void Record_RuleEngine_End(DateTime endTime, long cycleCount, TimeSpan metadataCompileTime) {}
		public void Record_RuleEngine_Start(DateTime startTime) {}
		/// <summary>
		/// Compile timing is forwarded, so timing recorded here stays visible through the wrapped
		/// consumer. That consumer is also where FunctionCompileTime reads from.
		/// </summary>
		public void Record_SummaryStats_CompileDelegate(IExecutableInfo info, TimeSpan elapsed)
		{
			_originalLogConsumer?.Record_SummaryStats_CompileDelegate(info, elapsed);
		}
		public void Record_SummaryStats_ExecuteExternalCall(IInfo info, TimeSpan elapsed) {}
		public void Record_SummaryStats_StateRefresh(TimeSpan elapsed) {}
		/// <summary>
		/// Reads through to the wrapped consumer. Without one, each get returns a fresh
		/// ExecStatInfo, so changes made to a returned instance are not kept between reads.
		/// </summary>
		public ExecStatInfo FunctionCompileTime
		{
			get
			{
				if(_originalLogConsumer != null)
					return _originalLogConsumer.FunctionCompileTime;

				return new ExecStatInfo();
			}
		}

		/// <summary>
		/// Null when logging is fully shunted. Every use of it goes through a null check.
		/// </summary>
		private readonly IExecutionLogConsumer _originalLogConsumer;
	}
}
