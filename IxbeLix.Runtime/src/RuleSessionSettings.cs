/*
 * Holds the engine settings of one rule session. CreateDefault reads the runtime config and may
 * load a metric logger and an execution log sink by reflection. Values taken from the rule
 * application (bound-state settings, timeout, cycle limit, XSD flag) sit behind Lazy, so the
 * application info is resolved only when one of them is first read. Public setters store the new
 * value and raise the internal Changed event. InfoLevelLoggingTypes and LogOptions are coupled:
 * any non-None info-level type forces SummaryStatistics into LogOptions. LogOptions in turn
 * decides which instrumentation types are requested.
 */
using System;
using System.Reflection;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Configuration;
using IxbeLix.Runtime.SDK.Execution.ExecutionLog;

namespace IxbeLix.Runtime
{
	public sealed class RuleSessionSettings
	{
		#region Private Fields

		/// <summary>
		/// These three are set once, in the static constructor: one core each, and Root plus
		/// CoreEngine as the instrumentation that is always requested.
		/// </summary>
		internal static readonly int DefaultMaxCompilationCores;
		internal static readonly int DefaultMaxExecutionCores;
		internal static readonly InstrumentationType MinimalInstrumentationTypes;

		private Lazy<IRuleApplicationInfo> _ruleAppInfo;
		private Lazy<BoundStateSettings> _boundStateSettings;

		private Lazy<TimeSpan> _executionTimeout;
		private Lazy<long> _maxCycleCount;
		private Lazy<bool> _enableXsdValidationOnInternalSchema;
		private EngineLogOptions _logOptions;
		private InfoLevelLoggingTypes _infoLevelLoggingTypes;

		private DateTime? _now;

		private string _metricServiceName;
		private string _ruleExecutionLogSinkServiceName;

		/// <summary>
		/// Starts with an empty handler so raising it never needs a null check.
		/// </summary>
		internal event EventHandler Changed = (a, b) => { };

		private int _maxExecutionCores;

		#endregion

		static RuleSessionSettings()
		{
			DefaultMaxCompilationCores = 1;
			DefaultMaxExecutionCores = 1;
			MinimalInstrumentationTypes = InstrumentationType.Root | InstrumentationType.CoreEngine;
		}

		/// <summary>
		/// The info-level types go through their property, which may OR SummaryStatistics into
		/// LogOptions; the next line then overwrites _logOptions directly. With info-level logging
		/// enabled that gives All and SummaryStatistics, otherwise None and None.
		/// </summary>
		private RuleSessionSettings()
		{
			InfoLevelLoggingTypes = GetDefaultInfoLevelLoggingTypes();
			_logOptions = GetDefaultEngineLogOptions();
		}

		internal static EngineLogOptions GetDefaultEngineLogOptions()
		{
			return !Logger.InfoLevelLoggingEnabled ? EngineLogOptions.None : EngineLogOptions.SummaryStatistics;
		}

		internal static InfoLevelLoggingTypes GetDefaultInfoLevelLoggingTypes()
		{
			return !Logger.InfoLevelLoggingEnabled ? InfoLevelLoggingTypes.None : InfoLevelLoggingTypes.All;
		}

		/// <summary>
		/// Service names are stored as read; a null one falls back to the machine name when first
		/// read.
		/// </summary>
		internal static RuleSessionSettings CreateDefault( Lazy<IRuleApplicationInfo> ruleAppInfo )
		{
			var metricLoggerAssemblyName = RuntimeConfigSectionHandler.Config.RuleEngine.MetricLoggerAssemblyName;
			var metricLoggerTypeName = RuntimeConfigSectionHandler.Config.RuleEngine.MetricLoggerTypeName;
			var metricLoggerServiceName = RuntimeConfigSectionHandler.Config.RuleEngine.MetricLoggerServiceName;
			var ruleExecutionLogSinkAssemblyName = RuntimeConfigSectionHandler.Config.RuleEngine.RuleExecutionLogSinkAssemblyName;
			var ruleExecutionLogSinkTypeName = RuntimeConfigSectionHandler.Config.RuleEngine.RuleExecutionLogSinkTypeName;
			var ruleExecutionLogSinkServiceName = RuntimeConfigSectionHandler.Config.RuleEngine.RuleExecutionLogSinkServiceName;

			IMetricLogger metricLogger = null;
			IRuleExecutionLogSink ruleExecutionLogSink = null;

			// Both names must be non-blank, or no load is tried and MetricLogger stays null. An
			// unknown type name leaves it null. A failed load or cast is logged and swallowed, so
			// the session still gets built without a logger.
			if (!string.IsNullOrWhiteSpace( metricLoggerAssemblyName ) && !string.IsNullOrWhiteSpace( metricLoggerTypeName ))
			{
				try
				{
					var metricLoggerType = Assembly.Load( metricLoggerAssemblyName )?.GetType( metricLoggerTypeName );
					if( metricLoggerType != null )
					{
						metricLogger = (IMetricLogger) Activator.CreateInstance( metricLoggerType );
					}
				}
				catch( Exception ex )
				{
					// This is unlikely to occur, but implemented as a fallback.
					//
					Global.Log.LogError( typeof( RuleSessionSettings ), ex );
				}
			}

			// Same rules as the metric logger: missing names or an unknown type give a null sink,
			// and errors are only logged.
			if (!string.IsNullOrWhiteSpace( ruleExecutionLogSinkAssemblyName )  && !string.IsNullOrWhiteSpace( ruleExecutionLogSinkTypeName ))
			{
				try
				{
					var ruleExecutionLogSinkType = Assembly.Load( ruleExecutionLogSinkAssemblyName )?.GetType( ruleExecutionLogSinkTypeName );
					if( ruleExecutionLogSinkType != null )
					{
						ruleExecutionLogSink = (IRuleExecutionLogSink) Activator.CreateInstance( ruleExecutionLogSinkType );
					}
				}
				catch( Exception ex )
				{
					// This is unlikely to occur, but implemented as a fallback.
					//
					Global.Log.LogError( typeof( RuleSessionSettings ), ex );
				}
			}

			// The lambdas capture ruleAppInfo, so its Value is evaluated on the first read of any
			// of these settings.
			var result = new RuleSessionSettings
			{
				_ruleAppInfo = ruleAppInfo,
				_boundStateSettings = new Lazy<BoundStateSettings>( () => BoundStateSettings.CreateDefault( ruleAppInfo.Value ) ),
				_executionTimeout = new Lazy<TimeSpan>( () => ruleAppInfo.Value.ExecutionTimeout ),
				_maxExecutionCores = DefaultMaxExecutionCores,
				_maxCycleCount = new Lazy<long>( () => ruleAppInfo.Value.MaxCycleCount ),
				_enableXsdValidationOnInternalSchema = new Lazy<bool>( () => ruleAppInfo.Value.EnableXsdValidationOnInternalSchema ),

				MetricLogger = metricLogger,
				MetricServiceName = metricLoggerServiceName,
				RuleExecutionLogSink = ruleExecutionLogSink,
				RuleExecutionLogSinkServiceName = ruleExecutionLogSinkServiceName,
			};
			return result;
		}

		/// <summary>
		/// Example: SummaryStatistics with RuleTrace yields Root, CoreEngine, the three WCF types
		/// and the nine RuleTrace types; None yields only Root and CoreEngine.
		/// </summary>
		internal InstrumentationType GetRequestedInstrumentationTypes()
		{
			var result = MinimalInstrumentationTypes;
			if( _logOptions.HasFlag( EngineLogOptions.SummaryStatistics ) )
			{
				// Needed for execution stats
				result |= InstrumentationType.WCFRequest;
				result |= InstrumentationType.WCFReceive;
				result |= InstrumentationType.WCFSend;
			}

			if( _logOptions.HasFlag( EngineLogOptions.RuleTrace ) )
			{
				// Needed for value changes
				result |= InstrumentationType.E_WRITE;

				// Needed for execution stats
				result |= InstrumentationType.LogicBegin;
				result |= InstrumentationType.LogicEnd;
				result |= InstrumentationType.Send;
				result |= InstrumentationType.Receive;
				result |= InstrumentationType.RecalcCalculatedFields;
				result |= InstrumentationType.ValidateMandatoryField;
				result |= InstrumentationType.ValidateDataType;
				result |= InstrumentationType.ValidateRequired;
			}

			return result;
		}

		internal IRuleApplicationInfo RuleApplicationInfo => _ruleAppInfo.Value;

		internal BoundStateSettings GetBoundStateSettings()
		{
			return _boundStateSettings.Value;
		}

		/// <summary>
		/// The setter forces the bound-state settings to be created and changes that instance in
		/// place.
		/// </summary>
		internal bool BindOnlyToConfiguredStateDelegates
		{
			get => _boundStateSettings.Value.BindOnlyToConfiguredStateDelegates;
			set
			{
				_boundStateSettings.Value.BindOnlyToConfiguredStateDelegates = value;
				Changed(this, EventArgs.Empty);
			}
		}

		internal EntityMapper Entity( string entityName )
		{
			return _boundStateSettings.Value.Entity( entityName );
		}

		/// <summary>
		/// The copy's Lazies read the source's fields when first evaluated, so until then the copy
		/// follows later setter calls on the source. Bound-state settings are copied at that first
		/// read. MetricLogger, the sink, service names and Changed handlers are not carried over.
		/// InfoLevelLoggingTypes comes from the constructor's defaults instead of the source.
		/// </summary>
		public RuleSessionSettings Copy()
		{
			return new RuleSessionSettings
			{
				_ruleAppInfo = new Lazy<IRuleApplicationInfo>( () => _ruleAppInfo.Value ),
				_boundStateSettings = new Lazy<BoundStateSettings>( () => _boundStateSettings.Value.Copy() ),
				_logOptions = _logOptions,
				_now = _now,
				_maxExecutionCores = _maxExecutionCores,
				_executionTimeout = new Lazy<TimeSpan>( () => _executionTimeout.Value ),
				_maxCycleCount = new Lazy<long>( () => _maxCycleCount.Value ),
				_enableXsdValidationOnInternalSchema = new Lazy<bool>( () => _enableXsdValidationOnInternalSchema.Value )
			};
		}

		public bool UseAuthoredTypeInformationForTempFields
		{
			get => _boundStateSettings.Value.UseAuthoredTypeInformationForTempFields;
			set
			{
				_boundStateSettings.Value.UseAuthoredTypeInformationForTempFields = value;
				Changed( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Always reads 1, and the setter discards its value.
		/// </summary>
		[Obsolete( "This setting has been deprecated. Rule execution will only use one thread unless rule tracing is enabled.", false )]
		public int MaxExecutionCores
		{
			get => 1;
			set{}
		}

		public EngineLogOptions LogOptions
		{
			get => _logOptions;
			set
			{
				// Example: with InfoLevelLoggingTypes set to All, assigning None stores
				// SummaryStatistics.
				if( InfoLevelLoggingTypes != InfoLevelLoggingTypes.None )
				{
					value |= EngineLogOptions.SummaryStatistics;
				}

				_logOptions = value;
				Changed( this, EventArgs.Empty );
			}
		}

		public DateTime? Now
		{
			get => _now;
			set
			{
				_now = value;
				Changed( this, EventArgs.Empty );
			}
		}

		public TimeSpan ExecutionTimeout
		{
			get => _executionTimeout.Value;
			set
			{
				// Replacing the Lazy with a constant means the rule application's timeout is no
				// longer consulted.
				_executionTimeout = new Lazy<TimeSpan>( () => value );
				Changed( this, EventArgs.Empty );
			}
		}

		public long MaxCycleCount
		{
			get => _maxCycleCount.Value;
			set
			{
				// Zero or a negative value throws before anything changes, so the old value stays
				// and Changed is not raised.
				if( value < 1 ) throw new InvalidOperationException( "MaxCycleCount must be > 0." );
				_maxCycleCount = new Lazy<long>( () => value );
				Changed( this, EventArgs.Empty );
			}
		}

		public bool EnableXsdValidationOnInternalSchema
		{
			get => _enableXsdValidationOnInternalSchema.Value;
			set
			{
				_enableXsdValidationOnInternalSchema = new Lazy<bool>( () => value );
				Changed( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// Plain auto-properties: setting MetricLogger or RuleExecutionLogSink does not raise
		/// Changed.
		/// </summary>
		public IMetricLogger MetricLogger { get; set; }

		public string MetricServiceName
		{
			// A null value falls back to the machine name, which is then cached; setting null
			// again resets it to that fallback.
			get => _metricServiceName ?? ( _metricServiceName = Environment.MachineName );
			set => _metricServiceName = value;
		}

	public IRuleExecutionLogSink RuleExecutionLogSink { get; set; }
		
		public string RuleExecutionLogSinkServiceName
		{
			get => _ruleExecutionLogSinkServiceName ?? (_ruleExecutionLogSinkServiceName = Environment.MachineName);
			set => _ruleExecutionLogSinkServiceName = value;
		}

		public InfoLevelLoggingTypes InfoLevelLoggingTypes
		{
			get => _infoLevelLoggingTypes;
			set
			{
				// This goes through the LogOptions setter, so a non-None value raises Changed
				// twice. Setting None later does not remove SummaryStatistics from LogOptions.
				if (value != InfoLevelLoggingTypes.None)
				{
					LogOptions |= EngineLogOptions.SummaryStatistics;
				}

				_infoLevelLoggingTypes = value;
				Changed( this, EventArgs.Empty );
			}
		}
	}
}
