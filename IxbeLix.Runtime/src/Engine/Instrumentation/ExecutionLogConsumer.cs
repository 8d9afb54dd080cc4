/*
 * Gathers what a rule engine run reports: timing samples are folded into ExecStatInfo aggregates
 * keyed by the info object they concern, and log messages go into separate lists by kind, with
 * idle variants for value, text and collection-add messages. Every message takes its sequence
 * number from one shared counter, so messages kept in different lists can still be put back in
 * order. Per-element execution times are grouped by the rule set active in the DependencyScope,
 * and a synthetic rule set holds entries made outside any rule set. The start, end, cycle and
 * summary-time getters return real values only when EngineLogOptions.SummaryStatistics is set.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	sealed class ExecutionLogConsumer : IInstrumentationConsumer, IExecutionLogConsumer
	{
		/// <summary>
		/// Nullable so the getters can tell that a run was never recorded and return
		/// DateTime.MinValue.
		/// </summary>
		private DateTime? _startTime;
		private DateTime? _endTime;
		private long _cycleCount;
		/// <summary>
		/// Shared sequence counter for all message lists. Interlocked.Increment returns the new
		/// value, so the first message is numbered 1 and the counter ends equal to the number of
		/// messages logged.
		/// </summary>
		private long _messageCount;
		private TimeSpan _metadataCompileTime;
		
		/// <summary>
		/// Synthetic rule set used as the bucket key when the scope has no current rule set.
		/// </summary>
		private readonly IRuleSetInfo _noContextOperations;
		private readonly List<ErrorLogMessage> _errors = new List<ErrorLogMessage>();
		private readonly List<ValueChangeLogMessage> _idleValueChanges = new List<ValueChangeLogMessage>();
		private readonly List<ValueChangeLogMessage> _ruleValueChanges = new List<ValueChangeLogMessage>();
		private readonly List<ValueChangeLogMessage> _stateValueChanges = new List<ValueChangeLogMessage>();
		private readonly List<TextFeedbackLogMessage> _idleTextFeedback = new List<TextFeedbackLogMessage>();
		private readonly List<TextFeedbackLogMessage> _textFeedback = new List<TextFeedbackLogMessage>();
		private readonly List<NotificationChangeLogMessage> _notificationChanges = new List<NotificationChangeLogMessage>();
		private readonly List<ValidationChangeLogMessage> _validationChanges = new List<ValidationChangeLogMessage>();
		private readonly List<ActivationChangeLogMessage> _activationChanges = new List<ActivationChangeLogMessage>();
		private readonly List<CollectionChangeLogMessage> _collectionChanges = new List<CollectionChangeLogMessage>();
		private readonly List<CollectionChangeLogMessage> _idleCollectionChanges = new List<CollectionChangeLogMessage>();
		
		private readonly EngineLogOptions _options;

		private readonly ExecStatInfo _boundStateRefreshTime = new ExecStatInfo();
		private readonly ExecStatInfo _functionCompileTime = new ExecStatInfo();

		public Dictionary<IInfo, ExecStatInfo> SummaryStats_ExecuteExternalCalls { get; } = new Dictionary<IInfo, ExecStatInfo>();
		public Dictionary<IExecutableInfo, int> DetailStats_RuleConditionValues { get; } = new Dictionary<IExecutableInfo, int>();
		public Dictionary<IExecutableInfo, ExecStatInfo> DetailStats_RuleConditionTimes { get; } = new Dictionary<IExecutableInfo, ExecStatInfo>();
		/// <summary>
		/// Keyed only by the rule sets registered in the constructor plus the synthetic one; each
		/// inner dictionary maps an element to its timing aggregate.
		/// </summary>
		public Dictionary<IRuleSetInfo, Dictionary<IExecutableInfo, ExecStatInfo>> DetailStats_RuleSetElementTimes { get; }
		public Dictionary<IExecutableInfo, ExecStatInfo> DetailStats_FunctionCompileTimes { get; } = new Dictionary<IExecutableInfo, ExecStatInfo>();

		public ExecutionLogConsumer(IRuleApplicationInfo ruleAppInfo, EngineLogOptions options, IRuleSetInfo[] ruleSets)
		{
			_noContextOperations = new RuleSetInfo();
			// The capacity is ruleSets.Length + 1 to make room for the synthetic bucket added on
			// the next line.
			DetailStats_RuleSetElementTimes = new Dictionary<IRuleSetInfo, Dictionary<IExecutableInfo, ExecStatInfo>>((ruleSets.Length + 1));
			DetailStats_RuleSetElementTimes[_noContextOperations] = new Dictionary<IExecutableInfo, ExecStatInfo>();
			foreach (var ruleSetInfo in ruleSets)
			{
				// Rule sets flagged IsForDefaultValues get no bucket, so their element times
				// cannot be recorded through Record_DetailStats_ExecuteElement.
				if (ruleSetInfo.IsForDefaultValues == false)
					DetailStats_RuleSetElementTimes[ruleSetInfo] = new Dictionary<IExecutableInfo, ExecStatInfo>();
			}

			_options = options;
			RuleAppInfo = ruleAppInfo;
		}

		public void Record_RuleEngine_Start(DateTime startTime)
		{
			_startTime = startTime;
		}

		public void Record_RuleEngine_End(DateTime endTime, long cycleCount, TimeSpan metadataCompileTime)
		{
			_endTime = endTime;
			_cycleCount = cycleCount;
			_metadataCompileTime = metadataCompileTime;
		}

		public void Record_SummaryStats_ExecuteExternalCall(IInfo info, TimeSpan elapsed)
		{
			// Creates the aggregate on the first call for an info, then adds the sample to it on
			// this and every later call.
			if (!SummaryStats_ExecuteExternalCalls.TryGetValue(info, out var executeExternalCallInfo))
				SummaryStats_ExecuteExternalCalls[info] = executeExternalCallInfo = new ExecStatInfo();

			executeExternalCallInfo.AddSample(elapsed);
		}

		public void Record_SummaryStats_StateRefresh(TimeSpan elapsed)
		{
			_boundStateRefreshTime.AddSample(elapsed);
		}

		/// <summary>
		/// Unlike GetFunctionCompileTime, this property returns the aggregate whether or not
		/// SummaryStatistics is set.
		/// </summary>
		public ExecStatInfo FunctionCompileTime => _functionCompileTime;
		public void Record_SummaryStats_CompileDelegate(IExecutableInfo info, TimeSpan elapsed)
		{
			// The total compile time is sampled on every call, before any option or null check.
			_functionCompileTime.AddSample(elapsed);

			// The per-function breakdown needs both a non-null info and the DetailStatistics flag;
			// otherwise only the total above grows.
			if (info == null || !_options.HasFlag(EngineLogOptions.DetailStatistics))
				return;

			if (!DetailStats_FunctionCompileTimes.TryGetValue(info, out var executableFunctionInfo))
				DetailStats_FunctionCompileTimes[info] = executableFunctionInfo = new ExecStatInfo();

			executableFunctionInfo.AddSample(elapsed);
		}

		public void Record_DetailStats_ExecuteElement(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed)
		{
			// The dictionary indexer throws KeyNotFoundException if the scope's rule set was not
			// registered in the constructor, such as one flagged IsForDefaultValues.
			var ruleSetElementTimes = DetailStats_RuleSetElementTimes[scope.CurrentRuleSetInfo ?? _noContextOperations];
			if (!ruleSetElementTimes.TryGetValue(info, out var infoExecStatInfo))
				ruleSetElementTimes[info] = infoExecStatInfo = new ExecStatInfo();

			infoExecStatInfo.AddSample(elapsed);
		}

		public void Record_DetailStats_EvaluateRuleCondition(DependencyScope scope, IExecutableInfo info, TimeSpan elapsed, bool result)
		{
			// Both dictionaries gain an entry for a condition together, so the count entry always
			// exists when the increment below runs.
			if (!DetailStats_RuleConditionTimes.TryGetValue(info, out var infoExecStatInfo))
			{
				DetailStats_RuleConditionTimes[info] = infoExecStatInfo = new ExecStatInfo();
				DetailStats_RuleConditionValues[info] = 0;
			}

			infoExecStatInfo.AddSample(elapsed);
			// The count holds the number of true results only. For example, three evaluations with
			// results true, false, true give three timing samples and a count of 2.
			if (result)
				DetailStats_RuleConditionValues[info]++;
		}

		public void Log_ExecuteRuleElement(StateContainer container, IExecutableInfo elementInfo, bool? value)
		{
			_textFeedback.Add(new ExecuteElementLogMessage(Interlocked.Increment(ref _messageCount), container, elementInfo, value));
		}

		public void Log_DecisionTableRow(DecisionTableElement decisionTableElement, IDecisionTableRowInfo rowInfo, bool[] conditionResults, int conditionsEvaluated, bool value)
		{
			_textFeedback.Add(new DecisionTableRowLogMessage(Interlocked.Increment(ref _messageCount), decisionTableElement, rowInfo, conditionResults, conditionsEvaluated, value));
		}

		public void Log_DecisionTableRowAction(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
		{
			_textFeedback.Add(new DecisionTableSetValueActionLogMessage(Interlocked.Increment(ref _messageCount), container, decisionTableInfo, actionInfo));
		}

		public void Log_ValidationChanged(IStateElement target, List<ValidationReason> activeReasons)
		{
			_validationChanges.Add(new ValidationChangeLogMessage(Interlocked.Increment(ref _messageCount), target, activeReasons));
		}

		public void Log_NotificationChanged(Notification notification)
		{
			_notificationChanges.Add(new NotificationChangeLogMessage(Interlocked.Increment(ref _messageCount), notification));
		}

		public void Log_ValueChanged(IStateElement source, object value)
		{
			var info = source.ElementInfo;

			// A container value is logged as its element id rather than the container object.
			if (value is StateContainer container)
				value = container.GetElementId();

			// The rule test is checked first, so an element that passes both tests is logged only
			// as a rule change. An element that passes neither test produces no message and uses
			// no sequence number.
			if (IsRuleValueChangeMessage(info))
				_ruleValueChanges.Add(new ValueChangeLogMessage(Interlocked.Increment(ref _messageCount), source, ValueChangeType.Rule, value));
			else if (IsStateValueChangeMessage(info))
				_stateValueChanges.Add(new ValueChangeLogMessage(Interlocked.Increment(ref _messageCount), source, info.IsCalculatedField ? ValueChangeType.Calculation : ValueChangeType.Field, value));
		}

		public void Log_TextFeedback(string message)
		{
			_textFeedback.Add(new TextFeedbackLogMessage(Interlocked.Increment(ref _messageCount), message));
		}

		public void Log_ActivationChanged(IStateElement targetRuleSet, bool isActive, string category)
		{
			_activationChanges.Add(new ActivationChangeLogMessage(Interlocked.Increment(ref _messageCount), targetRuleSet, isActive, category));
		}

		public void Log_ErrorMessage(Exception ex)
		{
			_errors.Add(new ErrorLogMessage(Interlocked.Increment(ref _messageCount), ex));
		}

		public void Log_CollectionSorted(CollectionElement collection, int count)
		{
			// Sorted and user-modified messages carry no member index and take the count from the
			// caller.
			_collectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection, null, CollectionChangeType.Sorted, count));
		}

		public void Log_CollectionCleared(CollectionElement collection)
		{
			_collectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection, null, CollectionChangeType.Cleared, 0));
		}

		public void Log_CollectionUserModified(CollectionElement collection, int count)
		{
			_collectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection, null, CollectionChangeType.UserModified, count));
		}

		public void Log_CollectionMemberAdded(StateCollection collection, int memberIndex)
		{
			// After an add, collection.Count is logged as the new count.
			_collectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection.GetElement(), memberIndex, CollectionChangeType.Added, collection.Count));
		}

		public void Log_CollectionMemberRemoved(StateCollection collection, StateContainer memberContainer, int memberIndex)
		{
			// The count logged is collection.Count - 1, so a collection showing 5 members is
			// logged with a count of 4.
			_collectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection.GetElement(), memberIndex, CollectionChangeType.Removed, (collection.Count - 1)));
		}

		public void Log_Idle_ValueChanged(IStateElement source, object value)
		{
			var info = source.ElementInfo;

			if (value is StateContainer container)
				value = container.GetElementId();

			// Unlike Log_ValueChanged, idle value changes skip the rule and state filters, so
			// every call is recorded as a field or calculation change.
			_idleValueChanges.Add(new ValueChangeLogMessage(Interlocked.Increment(ref _messageCount), source, info.IsCalculatedField ? ValueChangeType.Calculation : ValueChangeType.Field, value));
		}

		public void Log_Idle_TextFeedback(string message)
		{
			_idleTextFeedback.Add(new TextFeedbackLogMessage(Interlocked.Increment(ref _messageCount), message));
		}

		public void Log_Idle_CollectionMemberAdded(StateCollection collection, int memberIndex)
		{
			_idleCollectionChanges.Add(new CollectionChangeLogMessage(Interlocked.Increment(ref _messageCount), collection.GetElement(), memberIndex, CollectionChangeType.Added, collection.Count));
		}

		public IRuleApplicationInfo RuleAppInfo { get; }
		/// <summary>
		/// True only when the options equal None exactly; any set flag makes this false.
		/// </summary>
		public bool ConfiguredForNoLog => _options == EngineLogOptions.None;
		public DateTime GetStart()
		{
			// DateTime.MinValue stands for "not available", either because no start was recorded
			// or because summary statistics are off.
			if (!_startTime.HasValue)
				return DateTime.MinValue;

			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return DateTime.MinValue;

			return _startTime.Value;
		}

		public DateTime GetEnd()
		{
			if (!_endTime.HasValue)
				return DateTime.MinValue;

			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return DateTime.MinValue;

			return _endTime.Value;
		}

		public long GetCycleCount()
		{
			// Returns 0 when summary statistics are off, even if a cycle count was recorded.
			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return 0;

			return _cycleCount;
		}
		public TimeSpan GetMetadataCompileTime()
		{
			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return TimeSpan.Zero;

			return _metadataCompileTime;
		}

		public ExecStatInfo GetFunctionCompileTime()
		{
			// Returns a new ExecStatInfo with no samples rather than null, so callers need no null
			// check when the flag is off.
			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return new ExecStatInfo();

			return _functionCompileTime;
		}

		public ExecStatInfo GetBoundStateRefreshTime()
		{
			if (!_options.HasFlag(EngineLogOptions.SummaryStatistics))
				return new ExecStatInfo();

			return _boundStateRefreshTime;
		}

		/// <summary>
		/// Errors are logged only through Log_ErrorMessage, so this turns true after its first
		/// call.
		/// </summary>
		public bool HasErrorMessages => _errors.Count > 0;
		public IEnumerable<ErrorLogMessage> GetErrorMessages()
		{
			// The list itself is returned, not a copy, so messages logged later appear through the
			// same reference.
			return _errors;
		}

		public IEnumerable<CollectionChangeLogMessage> GetIdleCollectionChangeMessages()
		{
			return _idleCollectionChanges;
		}

		public IEnumerable<CollectionChangeLogMessage> GetCollectionChangeMessages()
		{
			return _collectionChanges;
		}

		public IEnumerable<NotificationChangeLogMessage> GetNotificationMessages()
		{
			return _notificationChanges;
		}

		public IEnumerable<ActivationChangeLogMessage> GetActivationMessages()
		{
			return _activationChanges;
		}

		public IEnumerable<ValidationChangeLogMessage> GetValidationMessages()
		{
			return _validationChanges;
		}

		public IEnumerable<TextFeedbackLogMessage> GetTextFeedbackMessages()
		{
			return _textFeedback;
		}

		public IEnumerable<TextFeedbackLogMessage> GetIdleTextFeedbackMessages()
		{
			return _idleTextFeedback;
		}

		public IEnumerable<ValueChangeLogMessage> GetIdleValueChangeMessages()
		{
			return _idleValueChanges;
		}

		public IEnumerable<ValueChangeLogMessage> GetRuleValueChangeMessages()
		{
			return _ruleValueChanges;
		}

		public IEnumerable<ValueChangeLogMessage> GetStateValueChangeMessages()
		{
			return _stateValueChanges;
		}

		/// <summary>
		/// Decides only by the element's ShowRuleValueChangeMessage setting.
		/// </summary>
		public static bool IsRuleValueChangeMessage(IValueInfo info)
		{
			return info.ShowRuleValueChangeMessage;
		}

		public static bool IsStateValueChangeMessage(IValueInfo info)
		{
			// Optimized exclusive rule values are excluded before the field or variable test,
			// whatever their ShowInExecutionLog setting.
			if (info is IOptimizedExclusiveRuleValueInfo)
				return false;

			// Besides ShowInExecutionLog, the element must be a field or a variable; other value
			// infos are left out of the state list.
			return info.ShowInExecutionLog && (info is IFieldInfo || info is IVariableInfo);
		}

		/// <summary>
		/// No work is needed when events finish, because every message and sample is stored as it
		/// arrives.
		/// </summary>
		void IInstrumentationConsumer.OnEventsComplete()
		{
		}
	}
}
