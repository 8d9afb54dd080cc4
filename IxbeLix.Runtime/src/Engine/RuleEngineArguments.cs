using System;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine
{
	/// <summary>
	/// Immutable bundle of everything one rule-engine run needs; every field is readonly and set
	/// once in a constructor.
	/// </summary>
	internal sealed class RuleEngineArguments
	{
		/// <summary>
		/// Built through the private constructor, so all session references are null and every
		/// instrumentation flag is false.
		/// </summary>
		public static readonly RuleEngineArguments Empty = new RuleEngineArguments(EngineLogOptions.None, InstrumentationType.None);

		/* ---- These are passed directly from RuleApplication.ExecuteRules() ----------- */

		/// <summary>
		/// The session id for this execution cycle.
		/// </summary>
		public readonly Guid SessionId;
		/// <summary>
		/// Session-level references below are left null on Empty and set only by the public
		/// constructor.
		/// </summary>
		public readonly SessionState State;

		/// <summary>
		/// The rule application to use.
		/// </summary>
		public readonly IRuleApplicationInfo RuleApplicationInfo;
		public readonly StateContainerXmlSerializer XmlSerializer;
		public readonly RuleSessionDataProvider DataProvider;

		/// <summary>
		/// The delegate graph cache.
		/// </summary>
		public readonly DelegateCache DelegateCache;

		/// <summary>
		/// The timer to use for instrumenting the rule engine CPU time.
		/// </summary>
		public readonly IHighResolutionTimer Timer;

		/// <summary>
		/// The start time for this execution.
		/// </summary>
		public readonly DateTime ExecutionStartTime;
		/// <summary>
		/// Carried along with the start time so compile cost can be reported separately from run
		/// time.
		/// </summary>
		public readonly TimeSpan MetadataCompileTime;

		/// <summary>
		/// The pending idle message collection.
		/// </summary>
		public readonly IdleMessage[] IdleMessages;

		/// <summary>
		/// The current execution lap.
		/// </summary>
		public readonly int ExecutionLap;

		/* ---- End RuleApplication.ExecuteRules() arguments ---------------------------- */

		/// <summary>
		/// The length of time the rule engine is allowed to run before it times out.
		/// </summary>
		public readonly TimeSpan ExecutionTimeout;

		/// <summary>
		/// The maximum amount of cycles the rule engine is allowed to execute without stabilizing before it times out.
		/// </summary>
		public readonly long MaxCycleCount;

		/// <summary>
		/// Indicates whether XML schema validation should be enabled on the internal schema.
		/// </summary>
		public readonly bool EnableXsdValidationOnInternalSchema;

		/// <summary>
		/// Kept alongside the derived ShouldInstrument flags so callers can still inspect the raw
		/// options.
		/// </summary>
		public readonly EngineLogOptions LogOptions;
		public readonly InstrumentationType InstrumentationTypes;
		public readonly BoundStateSettings BoundStateSettings;
		public readonly CompileSettings CompileSettings;

		/// <summary>
		/// The current time to use for functions like Today() and Now().
		/// </summary>
		public readonly DateTime Now;

		/// <summary>
		/// The rule sets we are executing.
		/// </summary>
		public readonly IRuleSetInfo[] RuleSets;

		/// <summary>
		/// Precomputed once from the log options so hot paths test a bool instead of calling
		/// HasFlag each time.
		/// </summary>
		public readonly bool ShouldInstrument_ExecutionMessages;
		public readonly bool ShouldInstrument_DetailStats;
		public readonly bool ShouldInstrument_ExternalCall;
		public readonly bool ShouldInstrument_StateRefreshMessage;

		/// <summary>
		/// These four come from the requested instrumentation types, not from the log options.
		/// </summary>
		public readonly bool ShouldInstrument_TraceEvaluateFunction;
		public readonly bool ShouldInstrument_TraceEvaluateFunctionArgument;
		public readonly bool ShouldInstrument_TraceEvaluateExclusiveRuleCondition;
		public readonly bool ShouldInstrument_TraceExecuteElement;
		public readonly bool StoreChildLogicValues;

		/* ------------------------------------------------------------------------------ */

		private RuleEngineArguments(EngineLogOptions logOptions, InstrumentationType instrumentationTypes)
		{
			ShouldInstrument_ExecutionMessages = logOptions.HasFlag(EngineLogOptions.Execution);
			ShouldInstrument_DetailStats = logOptions.HasFlag(EngineLogOptions.DetailStatistics);
			// External-call instrumentation is keyed off SummaryStatistics, not a flag of its own.
			ShouldInstrument_ExternalCall = logOptions.HasFlag(EngineLogOptions.SummaryStatistics);
			ShouldInstrument_StateRefreshMessage = logOptions.HasFlag(EngineLogOptions.StateChanges);

			ShouldInstrument_TraceEvaluateFunction = instrumentationTypes.HasFlag(InstrumentationType.EvaluateFunction);
			ShouldInstrument_TraceEvaluateFunctionArgument = instrumentationTypes.HasFlag(InstrumentationType.EvaluateFunctionArgument);
			ShouldInstrument_TraceEvaluateExclusiveRuleCondition = instrumentationTypes.HasFlag(InstrumentationType.EvaluateExclusiveRuleCondition);
			ShouldInstrument_TraceExecuteElement = instrumentationTypes.HasFlag(InstrumentationType.ExecuteElement);
			// True when either RuleValues or RuleTrace is fully set; each mask must match all of
			// its bits.
			StoreChildLogicValues = ((logOptions & EngineLogOptions.RuleValues) == EngineLogOptions.RuleValues) || ((logOptions & EngineLogOptions.RuleTrace) == EngineLogOptions.RuleTrace);
		}

		/// <summary>
		/// Chains to the private constructor first so the instrumentation flags are derived from
		/// the same settings stored below.
		/// </summary>
		public RuleEngineArguments(
			Guid sessionId,
			SessionState state,
			IRuleApplicationInfo ruleApplicationInfo,
			RuleSessionSettings sessionSettings,
			CompileSettings compileSettings,
			StateContainerXmlSerializer serializer,
			RuleSessionDataProvider dataProvider,
			DelegateCache delegateCache,
			DateTime startTime,
			TimeSpan metadataCompileTime,
			int executionLap,
			IdleMessage[] idleMessages,
			IRuleSetInfo[] ruleSets,
			IHighResolutionTimer timer) : this(sessionSettings.LogOptions, sessionSettings.GetRequestedInstrumentationTypes())
		{
			Timer = timer;
			SessionId = sessionId;
			State = state;
			RuleApplicationInfo = ruleApplicationInfo;
			XmlSerializer = serializer;
			DataProvider = dataProvider;
			DelegateCache = delegateCache;
			ExecutionStartTime = startTime;
			MetadataCompileTime = metadataCompileTime;
			IdleMessages = idleMessages;
			ExecutionLap = executionLap;
			RuleSets = ruleSets;

			ExecutionTimeout = sessionSettings.ExecutionTimeout;
			MaxCycleCount = sessionSettings.MaxCycleCount;
			EnableXsdValidationOnInternalSchema = sessionSettings.EnableXsdValidationOnInternalSchema;
            LogOptions = sessionSettings.LogOptions;
            // Calls GetRequestedInstrumentationTypes again rather than reusing the value passed to
            // the chained constructor.
            InstrumentationTypes = sessionSettings.GetRequestedInstrumentationTypes();
			BoundStateSettings = sessionSettings.GetBoundStateSettings();
			CompileSettings = compileSettings;

			// An explicit Now from the settings wins; otherwise Today() and Now() use the start
			// time converted to local time.
			Now = sessionSettings.Now.HasValue ? sessionSettings.Now.Value : startTime.ToLocalTime();
		}
	}

	/// <summary>
	/// Outcome of a run: the request it answered and whether execution was halted.
	/// </summary>
	internal struct RuleEngineResult
	{
		public readonly Guid RequestId;
		public readonly bool WasHalted;

		public RuleEngineResult(Guid requestId, bool wasHalted)
		{
			RequestId = requestId;
			WasHalted = wasHalted;
		}
	}
}
