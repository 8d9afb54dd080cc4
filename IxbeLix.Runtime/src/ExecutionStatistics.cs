/*
 * Turns the timing and count data gathered by an engine execution log consumer into per-element
 * and summary execution statistics, and writes them to XML or reads them back. The internal
 * constructor copies the consumer's dictionaries. ProcessRuleSetDetailStats then sorts each logged
 * element into rule-set, rule, action or calculation-field buckets, merging aggregates and
 * per-rule-set counters as it goes, and ProcessExternalExecuteStats does the same for external
 * calls through a type-keyed table. WriteXml emits the summary elements followed by the detail
 * sections. ReadXml builds an instance through the private constructor, so the object-keyed detail
 * dictionaries stay empty and the detail sections land in name-keyed dictionaries built from the
 * name, parent and fullName attributes. Each Write* method then picks whichever of the two stores
 * holds data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Keeps two parallel detail stores for rule sets, rules, actions and calculation fields:
	/// dictionaries keyed by metadata objects, filled only from a consumer, and
	/// ElementStatKey-keyed dictionaries, filled only by ReadXml. The consumer path leaves every
	/// ByName field null and the XML path never adds to the object-keyed dictionaries, so at most
	/// one store is populated. The external-call dictionaries are keyed by name and shared by both
	/// paths.
	/// </summary>
	public sealed class ExecutionStatistics
	{
		//Summary Stats
		private int _aggregateStateValueChangesCount;
		/// <summary>
		/// The notification and validation totals are net values: retract actions subtract from
		/// them, so a run that retracts more than it fires ends below zero. For example, 3 fires
		/// and 5 retracts give -2.
		/// </summary>
		private int _aggregateActiveNotificationsCount;
		private int _aggregateActiveValidationsCount;
		private int _aggregateTrueRulesCount;
		/// <summary>
		/// A single TimeSpan rather than a sampled ExecStatInfo. It is copied from the consumer or
		/// parsed from the MetadataCompileTime element.
		/// </summary>
		private TimeSpan _metadataCompileTime;
		/// <summary>
		/// The initializer instance is used only on the ReadXml path, where ReadXml fills it in
		/// place. The consumer constructor replaces it with the consumer's own object.
		/// </summary>
		private readonly ExecStatInfo _functionCompileTime = new ExecStatInfo();
		private readonly ExecStatInfo _boundStateRefreshTime = new ExecStatInfo();
		/// <summary>
		/// The external-call aggregates are created in the private constructor. Every per-name
		/// entry added by the processors in ProcessExternalStats, or by the fallback in
		/// ProcessExternalExecuteStats, is also merged into one of these.
		/// </summary>
		private readonly ExecStatInfo _aggregateExternalMethodStats;
		private readonly ExecStatInfo _aggregateExternalWebServiceStats;
		private readonly ExecStatInfo _aggregateExternalWorkflowStats;
		private readonly ExecStatInfo _aggregateExternalSmtpStats;
		private readonly ExecStatInfo _aggregateExternalDataStats;
		/// <summary>
		/// The SampleCount of these four aggregates backs the *Count properties and their
		/// RunningTotal backs the Total*Time properties. They can therefore hold zero-time padding
		/// samples, which keep counts right for elements whose own time is not captured.
		/// </summary>
		private readonly ExecStatInfo _aggregateRuleSetStats;
		private readonly ExecStatInfo _aggregateActionStats;
		private readonly ExecStatInfo _aggregateCalcStats;
		private readonly ExecStatInfo _aggregateRuleStats;

		//Detail Stats
		private readonly Dictionary<IExecutableInfo, ExecStatInfo> _ruleConditionTimes;
		/// <summary>
		/// This dictionary and _ruleConditionTimes are the consumer's own dictionaries, not copies,
		/// so they are null on instances built by ReadXml. WriteRuleStats only reaches them when
		/// _ruleStats is non-empty, which happens only on the consumer path.
		/// </summary>
		private readonly Dictionary<IExecutableInfo, int> _ruleValues;
		/// <summary>
		/// Filled with the nested rule-set entries found inside another rule set's detail stats,
		/// not with the outer keys. The outer keys go to the _ruleSet* counter dictionaries below.
		/// </summary>
		private readonly Dictionary<IRuleSetInfo, ExecStatInfo> _ruleSetStats;
		private readonly Dictionary<IActionInfo, ExecStatInfo> _actionStats;
		private readonly Dictionary<IFieldInfo, ExecStatInfo> _calcStats;
		private readonly Dictionary<ILogicInfo, ExecStatInfo> _ruleStats;
		/// <summary>
		/// The per-rule-set counters are keyed by the outer rule-set key of the consumer's detail
		/// stats, and only for rule sets whose ShowInExecutionLog is true.
		/// </summary>
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetRules;
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetActions;
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetCalcs;
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetStateChanges;
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetActiveNotifications;
		private readonly Dictionary<IRuleSetInfo, int> _ruleSetActiveValidations;
		/// <summary>
		/// Keyed by element name. Two infos with the same name overwrite each other here, while the
		/// matching aggregate still merges both.
		/// </summary>
		private readonly Dictionary<string, ExecStatInfo> _externalMethodStats;
		private readonly Dictionary<string, ExecStatInfo> _externalWebServiceStats;
		private readonly Dictionary<string, ExecStatInfo> _externalWorkflowStats;
		private readonly Dictionary<string, ExecStatInfo> _externalSmtpStats;
		private readonly Dictionary<string, ExecStatInfo> _externalDataStats;
		/// <summary>
		/// Borrowed from the consumer and read through RunningTotal. Elements missing from it are
		/// written with a zero FunctionCompileTime.
		/// </summary>
		private readonly Dictionary<IExecutableInfo, ExecStatInfo> _detailStatsFunctionCompileTimes;
		/// <summary>
		/// All ByName dictionaries stay null until the matching Read* method creates them. The
		/// Write* methods test them for null to decide whether a section exists.
		/// </summary>
		private Dictionary<ElementStatKey, ExecStatInfo> _ruleSetStatsByName;
		private Dictionary<ElementStatKey, ExecStatInfo> _actionStatsWithoutChildrenByName;
		private Dictionary<ElementStatKey, ExecStatInfo> _actionStatsWithChildrenByName;
		private Dictionary<ElementStatKey, ExecStatInfo> _calcStatsByName;
		private Dictionary<ElementStatKey, ExecStatInfo> _ruleStatsByName;
		private Dictionary<ElementStatKey, int> _ruleValuesByName;
		private Dictionary<ElementStatKey, ExecStatInfo> _ruleConditionTimesByName;
		/// <summary>
		/// Per-rule-set counts parsed from RulesEvaluated, ActionsExecuted and the other rule-set
		/// children, keyed the same way as _ruleSetStatsByName.
		/// </summary>
		private Dictionary<ElementStatKey, int> _ruleSetRulesByName;
		private Dictionary<ElementStatKey, int> _ruleSetActionsByName;
		private Dictionary<ElementStatKey, int> _ruleSetCalcsByName;
		private Dictionary<ElementStatKey, int> _ruleSetStateChangesByName;
		private Dictionary<ElementStatKey, int> _ruleSetActiveNotificationsByName;
		private Dictionary<ElementStatKey, int> _ruleSetActiveValidationsByName;
		/// <summary>
		/// Shared by all four detail readers. Whichever reader runs first creates it, so each
		/// reader checks it separately.
		/// </summary>
		private Dictionary<ElementStatKey, TimeSpan> _functionCompileTimesByName;

		/// <summary>
		/// The lookup uses the exact runtime type from GetType(), so a subclass of one of these
		/// action info types gets no counter update unless it is added as its own key.
		/// </summary>
		private static readonly Dictionary<Type, Action<RuleSetCounters, IExecutableInfo, ExecStatInfo>> ProcessActionStats;
		/// <summary>
		/// Maps each external-call info type to a processor that files the stat under that info's
		/// name and merges it into the matching aggregate. Types not listed fall through to the
		/// external-data branch.
		/// </summary>
		private static readonly Dictionary<Type, Action<ExecutionStatistics, IInfo, ExecStatInfo>> ProcessExternalStats;

		/// <summary>
		/// Element and attribute names shared by the writer and the readers, so both sides stay in
		/// step.
		/// </summary>
		private static class XmlNames
		{
			/// <summary>
			/// Every element is written in this namespace and the attributes are unqualified. The
			/// readers compare only LocalName, so they accept these elements in any namespace.
			/// </summary>
			public const string NamespaceUri = "http://schema.example/XmlSchema/Schema";
			public const string Name = "name";
			public const string Parent = "parent";
			public const string FullName = "fullName";
			public const string Timing = "Timing";
			public const string ExecutionStatistics = "ExecutionStatistics";
			public const string MetadataCompileTime = "MetadataCompileTime";
			public const string FunctionCompileTime = "FunctionCompileTime";
			public const string BoundStateRefreshTime = "BoundStateRefreshTime";
			public const string AggregateRuleSets = "AggregateRuleSets";
			public const string AggregateRules = "AggregateRules";
			public const string AggregateActions = "AggregateActions";
			public const string AggregateCalculationFields = "AggregateCalculationFields";
			public const string AggregateStateValueChanges = "AggregateStateValueChanges";
			public const string AggregateActiveNotifications = "AggregateActiveNotifications";
			public const string AggregateActiveValidations = "AggregateActiveValidations";
			public const string AggregateTrueRulesCount = "AggregateTrueRulesCount";
			public const string AggregateExternalDataCalls = "AggregateExternalDataCalls";
			public const string AggregateExternalMethodCalls = "AggregateExternalMethodCalls";
			public const string AggregateExternalWebServiceCalls = "AggregateExternalWebServiceCalls";
			public const string AggregateExternalWorkflowCalls = "AggregateExternalWorkflowCalls";
			public const string AggregateExternalSmtpCalls = "AggregateExternalSmtpCalls";
			public const string ExternalDataCalls = "ExternalDataCalls";
			public const string ExternalMethodCalls = "ExternalMethodCalls";
			public const string ExternalWebServiceCalls = "ExternalWebServiceCalls";
			public const string ExternalWorkflowCalls = "ExternalWorkflowCalls";
			public const string ExternalSmtpCalls = "ExternalSmtpCalls";
			public const string ExternalData = "ExternalData";
			public const string ExternalMethod = "ExternalMethod";
			public const string ExternalWebService = "ExternalWebService";
			public const string ExternalWorkflow = "ExternalWorkflow";
			public const string ExternalSmtp = "ExternalSmtp";
			public const string RuleSets = "RuleSets";
			public const string Rules = "Rules";
			public const string Actions = "Actions";
			public const string CalculationFields = "CalculationFields";
			public const string RuleSet = "RuleSet";
			public const string Rule = "Rule";
			public const string Action = "Action";
			public const string CalculationField = "CalculationField";
			public const string TimingWithChildren = "TimingWithChildren";
			public const string TrueEvaluations = "TrueEvaluations";
			public const string RulesEvaluated = "RulesEvaluated";
			public const string ActionsExecuted = "ActionsExecuted";
			public const string CalculationFieldsEvaluated = "CalculationFieldsEvaluated";
			public const string StateValueChanges = "StateValueChanges";
			public const string ActiveNotifications = "ActiveNotifications";
			public const string ActiveValidations = "ActiveValidations";
		}

		/// <summary>
		/// Identifies a detail element read back from XML by its name, parent and fullName
		/// attributes. It stands in for the metadata objects that are not available when reading.
		/// </summary>
		private sealed class ElementStatKey : IEquatable<ElementStatKey>
		{
			public readonly string Name;
			public readonly string Parent;
			public readonly string FullName;

			/// <summary>
			/// Only ReadXmlAttributes creates keys, so the three values are always exactly what the
			/// XML held.
			/// </summary>
			private ElementStatKey( string name, string parent, string fullName )
			{
				Name = name;
				Parent = parent;
				FullName = fullName;
			}

			/// <summary>
			/// Writes the three attributes in the same form that ReadXmlAttributes expects, so a
			/// key survives a write and read cycle.
			/// </summary>
			public void WriteXmlAttributes( XmlWriter writer )
			{
				writer.WriteAttributeString( XmlNames.Name, Name );
				writer.WriteAttributeString( XmlNames.Parent, Parent );
				writer.WriteAttributeString( XmlNames.FullName, FullName );
			}

			/// <summary>
			/// GetAttribute returns null for a missing attribute. The resulting key cannot be
			/// hashed, because GetHashCode calls GetHashCode on all three strings, so each of the
			/// three attributes must be present.
			/// </summary>
			public static ElementStatKey ReadXmlAttributes( XmlReader reader )
			{
				reader.MoveToContent();
				string name = reader.GetAttribute( XmlNames.Name );
				string parent = reader.GetAttribute( XmlNames.Parent );
				string fullName = reader.GetAttribute( XmlNames.FullName );
				return new ElementStatKey( name, parent, fullName );
			}

			public override bool Equals( object obj )
			{
				// Any non-ElementStatKey object, including null, compares unequal.
				return ( obj is ElementStatKey ) && Equals( (ElementStatKey) obj );
			}

			public bool Equals( ElementStatKey other )
			{
				// String == compares ordinally and treats two nulls as equal, so all three parts
				// must match exactly.
				return other != null && other.Name == Name && other.Parent == Parent && other.FullName == FullName;
			}

			public override int GetHashCode()
			{
				// XOR of the three hashes. Equal parts cancel, so name "A", parent "A", fullName
				// "X" hashes the same as a key made only from "X". Equals still separates such
				// keys, so only lookup speed is affected.
				return Name.GetHashCode() ^ Parent.GetHashCode() ^ FullName.GetHashCode();
			}
		}

		/// <summary>
		/// Runs once before any instance exists. It builds EmptyStats and the two dispatch tables
		/// used by the processing methods.
		/// </summary>
		static ExecutionStatistics()
		{
			// A single zero-length sample. Each Merge of it adds one sample count to an aggregate
			// without adding time.
			EmptyStats = new ExecStatInfo();
			EmptyStats.AddSample( TimeSpan.Zero );

			ProcessActionStats = new Dictionary<Type, Action<RuleSetCounters, IExecutableInfo, ExecStatInfo>>();
			// Each execution of a fire action raises the rule set's net notification count by that
			// action's sample count.
			ProcessActionStats[typeof (FireNotificationActionInfo)] = (ruleSetCounters, info, stat) => { ruleSetCounters.NotificationCount += stat.SampleCount; };
			// Retracts subtract. A fire action run 3 times and a retract action run once leave a
			// net NotificationCount of 2.
			ProcessActionStats[typeof (RetractNotificationActionInfo)] = (ruleSetCounters, info, stat) => { ruleSetCounters.NotificationCount -= stat.SampleCount; };
			ProcessActionStats[typeof (SetFieldInvalidActionInfo)] = (ruleSetCounters, info, stat) => { ruleSetCounters.ValidationCount += stat.SampleCount; };
			ProcessActionStats[typeof (RetractFieldInvalidActionInfo)] = (ruleSetCounters, info, stat) => { ruleSetCounters.ValidationCount -= stat.SampleCount; };
			// Value changes only ever add, so StateChangeCount counts executions of
			// SetValueActionInfo, not distinct fields changed.
			ProcessActionStats[typeof (SetValueActionInfo)] = (ruleSetCounters, info, stat) => { ruleSetCounters.StateChangeCount += stat.SampleCount; };

			ProcessExternalStats = new Dictionary<Type, Action<ExecutionStatistics, IInfo, ExecStatInfo>>();
			// One processor serves all three method-like info types. Each is cast to IFunctionInfo
			// for its name, so every type registered with it must implement that interface.
			Action<ExecutionStatistics, IInfo, ExecStatInfo> methodCallProcessor = ( stats, info, stat ) =>
				{
					// Plain assignment: a later info with the same name replaces the earlier
					// per-name stat.
					stats._externalMethodStats[( (IFunctionInfo) info ).Name] = stat;
					stats._aggregateExternalMethodStats.Merge( stat );
				};
			ProcessExternalStats[typeof (FunctionInfo)] = methodCallProcessor;
			ProcessExternalStats[typeof (UdfInfo)] = methodCallProcessor;
			ProcessExternalStats[typeof (ExternalMethodInfo)] = methodCallProcessor;
			// The web service, workflow, mail server and REST processors cast to IDataInfo for the
			// name key.
			ProcessExternalStats[typeof (WebServiceInfo)] = ( stats, info, stat ) =>
				{
					stats._externalWebServiceStats[( (IDataInfo) info ).Name] = stat;
					stats._aggregateExternalWebServiceStats.Merge( stat );
				};
			ProcessExternalStats[typeof (WorkflowInfo)] = ( stats, info, stat ) =>
				{
					stats._externalWorkflowStats[( (IDataInfo) info ).Name] = stat;
					stats._aggregateExternalWorkflowStats.Merge( stat );
				};
			ProcessExternalStats[typeof (MailServerInfo)] = ( stats, info, stat ) =>
				{
					stats._externalSmtpStats[( (IDataInfo) info ).Name] = stat;
					stats._aggregateExternalSmtpStats.Merge( stat );
				};
			// REST operations share the web service bucket and aggregate with WebServiceInfo, so a
			// REST operation and a web service with the same name share one entry.
			ProcessExternalStats[typeof (RestOperationInfo)] = ( stats, info, stat ) =>
				{
					stats._externalWebServiceStats[( (IDataInfo) info ).Name] = stat;
					stats._aggregateExternalWebServiceStats.Merge( stat );
				};
		}

		/// <summary>
		/// The call to this() runs first and creates every dictionary and aggregate that the
		/// processing calls below write into.
		/// </summary>
		internal ExecutionStatistics( Engine.Instrumentation.ExecutionLogConsumer consumer ) : this()
		{
			// Assigned before ProcessRuleSetDetailStats, which looks up rules in
			// _ruleConditionTimes. Moving this line below that call would hit a null dictionary.
			_ruleConditionTimes = consumer.DetailStats_RuleConditionTimes;
			_ruleValues = consumer.DetailStats_RuleConditionValues;
			// Only rules flagged RecordRuleValue count. For example, with values {r1: 3, recorded;
			// r2: 5, not recorded} the total is 3.
			_aggregateTrueRulesCount = _ruleValues.Where( pair => pair.Key.RecordRuleValue ).Sum( pair => pair.Value );
			// Replaces the field-initializer instance with the consumer's object.
			_functionCompileTime = consumer.GetFunctionCompileTime();
			_metadataCompileTime = consumer.GetMetadataCompileTime();
			_boundStateRefreshTime = consumer.GetBoundStateRefreshTime();
			_detailStatsFunctionCompileTimes = consumer.DetailStats_FunctionCompileTimes;
			// Must follow the assignments of _ruleConditionTimes and _ruleValues.
			// _detailStatsFunctionCompileTimes is only read later by the writers.
			ProcessRuleSetDetailStats( consumer.DetailStats_RuleSetElementTimes );
			ProcessExternalExecuteStats( consumer.SummaryStats_ExecuteExternalCalls );
		}

		/// <summary>
		/// Creates the empty containers shared by both paths. The ByName dictionaries,
		/// _ruleConditionTimes, _ruleValues and _detailStatsFunctionCompileTimes are left null
		/// here.
		/// </summary>
		private ExecutionStatistics()
		{
			_aggregateRuleSetStats = new ExecStatInfo();
			_aggregateActionStats = new ExecStatInfo();
			_aggregateCalcStats = new ExecStatInfo();
			_aggregateRuleStats = new ExecStatInfo();
			_aggregateExternalMethodStats = new ExecStatInfo();
			_aggregateExternalWebServiceStats = new ExecStatInfo();
			_aggregateExternalWorkflowStats = new ExecStatInfo();
			_aggregateExternalSmtpStats = new ExecStatInfo();
			_aggregateExternalDataStats = new ExecStatInfo();
			_ruleSetStats = new Dictionary<IRuleSetInfo, ExecStatInfo>();
			_actionStats = new Dictionary<IActionInfo, ExecStatInfo>();
			_calcStats = new Dictionary<IFieldInfo, ExecStatInfo>();
			_ruleStats = new Dictionary<ILogicInfo, ExecStatInfo>();
			_ruleSetRules = new Dictionary<IRuleSetInfo, int>();
			_ruleSetActions = new Dictionary<IRuleSetInfo, int>();
			_ruleSetCalcs = new Dictionary<IRuleSetInfo, int>();
			_ruleSetStateChanges = new Dictionary<IRuleSetInfo, int>();
			_ruleSetActiveNotifications = new Dictionary<IRuleSetInfo, int>();
			_ruleSetActiveValidations = new Dictionary<IRuleSetInfo, int>();
			_externalMethodStats = new Dictionary<string, ExecStatInfo>();
			_externalWebServiceStats = new Dictionary<string, ExecStatInfo>();
			_externalWorkflowStats = new Dictionary<string, ExecStatInfo>();
			_externalSmtpStats = new Dictionary<string, ExecStatInfo>();
			_externalDataStats = new Dictionary<string, ExecStatInfo>();
		}

		/// <summary>
		/// Walks each rule set's element timings and files each visible element by kind into the
		/// per-element dictionaries and aggregates. Counters are kept in a fresh RuleSetCounters
		/// and stored under the outer rule set once its elements are done.
		/// </summary>
		private void ProcessRuleSetDetailStats( Dictionary<IRuleSetInfo, Dictionary<IExecutableInfo, ExecStatInfo>> detailStats )
		{
			foreach( var kvp in detailStats )
			{
				IRuleSetInfo ruleSetInfo = kvp.Key;

				// A hidden rule set contributes nothing: no per-element entries, no counters and
				// no aggregate totals.
				if( !ruleSetInfo.ShowInExecutionLog )
				{
					continue;
				}

				// Fresh per rule set, so the counts written for one rule set never include
				// another's.
				var ruleSetCounters = new RuleSetCounters();

				foreach( var logicInfoKvp in kvp.Value )
				{
					IExecutableInfo logicInfo = logicInfoKvp.Key;

					// Hidden elements are skipped entirely, so they add to neither the counters
					// nor the aggregates.
					if( !logicInfo.ShowInExecutionLog )
					{
						continue;
					}

					ExecStatInfo stat = logicInfoKvp.Value;
					// Actions are tested first, so an info that is both an action and another kind
					// is treated as an action.
					var actionInfo = logicInfo as IActionInfo;
					if( actionInfo != null )
					{
						_actionStats[actionInfo] = stat;
						Action<RuleSetCounters, IExecutableInfo, ExecStatInfo> actionProcessor;
						// An action with child logic has its children timed on their own. Merging
						// EmptyStats once per execution adds its sample count but no time, so the
						// children's time is not counted twice. For example, 2 executions add 2
						// zero-time samples.
						if( actionInfo.ContainsChildLogic )
						{
							for( int i = 0; i < stat.SampleCount; i++ )
							{
								_aggregateActionStats.Merge( EmptyStats );
							}
						}
						else
						{
							_aggregateActionStats.Merge( stat );
						}
						// Every action execution counts, whether or not its type has a processor.
						ruleSetCounters.ActionCount += stat.SampleCount;
						// Only the five action types registered in the static constructor update
						// the notification, validation and state-change counters.
						if( ProcessActionStats.TryGetValue( logicInfo.GetType(), out actionProcessor ) )
						{
							actionProcessor( ruleSetCounters, logicInfo, stat );
						}
					}
					else if( logicInfo is IRuleSetInfo )
					{
						// A rule set appearing as an element of another rule set gets its timing
						// recorded here. WriteRuleSetStats later looks up its counters, so that
						// rule set must also appear as a visible outer key.
						_ruleSetStats[(IRuleSetInfo) logicInfo] = stat;
						_aggregateRuleSetStats.Merge( stat );
					}
					else
					{
						// Anything that is not an action, rule set or field is cast to ILogicInfo
						// and treated as a rule. The cast throws for any other type.
						var fieldInfo = logicInfo as IFieldInfo;
						if( fieldInfo != null )
						{
							_calcStats[fieldInfo] = stat;
							_aggregateCalcStats.Merge( stat );
							ruleSetCounters.CalcCount += stat.SampleCount;
						}
						else
						{
							// The rule's own stat includes time spent in its children and is
							// written later as TimingWithChildren.
							_ruleStats[(ILogicInfo) logicInfo] = stat;
							ExecStatInfo conditionTimes;
							// When condition timings exist, they alone feed the rule aggregate and
							// count. For example, 4 condition samples add 4 to RuleCount and 4
							// timed samples.
							if( _ruleConditionTimes.TryGetValue( logicInfo, out conditionTimes ) )
							{
								_aggregateRuleStats.Merge( conditionTimes );
								ruleSetCounters.RuleCount += conditionTimes.SampleCount;
							}
							else
							{
								// Without condition timings, the rule still counts once per
								// execution through zero-time samples, so RulesEvaluatedCount
								// stays right while evaluation time adds nothing.
								for( int i = 0; i < stat.SampleCount; i++ )
								{
									_aggregateRuleStats.Merge( EmptyStats );
								}
								ruleSetCounters.RuleCount += stat.SampleCount;
							}
						}
					}
				}

				// Stored under the outer rule set. A rule set whose elements were all hidden still
				// gets zeros here.
				_ruleSetRules[ruleSetInfo] = ruleSetCounters.RuleCount;
				_ruleSetActions[ruleSetInfo] = ruleSetCounters.ActionCount;
				_ruleSetCalcs[ruleSetInfo] = ruleSetCounters.CalcCount;
				_ruleSetStateChanges[ruleSetInfo] = ruleSetCounters.StateChangeCount;
				_ruleSetActiveNotifications[ruleSetInfo] = ruleSetCounters.NotificationCount;
				_ruleSetActiveValidations[ruleSetInfo] = ruleSetCounters.ValidationCount;

				// Only these three counters are summed across rule sets here. Rule, action and
				// calculation totals come from the aggregate stats' SampleCount instead.
				_aggregateStateValueChangesCount += ruleSetCounters.StateChangeCount;
				_aggregateActiveNotificationsCount += ruleSetCounters.NotificationCount;
				_aggregateActiveValidationsCount += ruleSetCounters.ValidationCount;
			}
		}

		/// <summary>
		/// Sends each external call stat to the processor for its exact runtime type. Unlisted
		/// types are cast to IDataInfo and filed as external data, so any such type must implement
		/// IDataInfo or the cast throws.
		/// </summary>
		private void ProcessExternalExecuteStats( Dictionary<IInfo, ExecStatInfo> externalExecuteStats )
		{
			foreach( var kvp in externalExecuteStats )
			{
				IInfo info = kvp.Key;
				ExecStatInfo stats = kvp.Value;
				Action<ExecutionStatistics, IInfo, ExecStatInfo> processor;
				// A dictionary lookup on GetType(), so a subclass of a listed type falls into the
				// external-data branch.
				if( ProcessExternalStats.TryGetValue( info.GetType(), out processor ) )
				{
					processor( this, info, stats );
				}
				else
				{
					// As with the processors, a repeated name replaces the per-name entry while
					// the aggregate merges every stat.
					_externalDataStats[( (IDataInfo) info ).Name] = kvp.Value;
					_aggregateExternalDataStats.Merge( kvp.Value );
				}
			}
		}

		/// <summary>
		/// Writes the RuleSets section from whichever store is populated. Nothing is written when
		/// both are empty.
		/// </summary>
		private void WriteRuleSetStats( XmlWriter writer )
		{
			// A non-empty object store means the consumer path, where the ByName fields are null,
			// so this branch must come first.
			if( _ruleSetStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.RuleSets, XmlNames.NamespaceUri );
				// Sorted by the parent container's name so rule sets in the same container sit
				// together. Ties keep dictionary enumeration order.
				foreach( var kvp in _ruleSetStats.OrderBy( pair => pair.Key.ParentContainer.Name ) )
				{
					IRuleSetInfo ruleSetInfo = kvp.Key;
					writer.WriteStartElement( XmlNames.RuleSet );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key.Name );
					writer.WriteAttributeString( XmlNames.Parent, ruleSetInfo.ParentContainer.Name );
					writer.WriteAttributeString( XmlNames.FullName, kvp.Key.FullName );
					ExecStatInfo info;
					// RunningTotal is the compile time summed over all samples for this element,
					// or zero if none was recorded.
					TimeSpan functionCompileTime = _detailStatsFunctionCompileTimes.TryGetValue( ruleSetInfo, out info ) ? info.RunningTotal : TimeSpan.Zero;
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					// These indexers require counters for every rule set in _ruleSetStats. They
					// are filled only for visible outer keys in ProcessRuleSetDetailStats, and the
					// indexer throws for any other key.
					writer.WriteElementString( XmlNames.RulesEvaluated, XmlNames.NamespaceUri, _ruleSetRules[ruleSetInfo].ToString() );
					writer.WriteElementString( XmlNames.ActionsExecuted, XmlNames.NamespaceUri, _ruleSetActions[ruleSetInfo].ToString() );
					writer.WriteElementString( XmlNames.CalculationFieldsEvaluated, XmlNames.NamespaceUri, _ruleSetCalcs[ruleSetInfo].ToString() );
					writer.WriteElementString( XmlNames.StateValueChanges, XmlNames.NamespaceUri, _ruleSetStateChanges[ruleSetInfo].ToString() );
					writer.WriteElementString( XmlNames.ActiveNotifications, XmlNames.NamespaceUri, _ruleSetActiveNotifications[ruleSetInfo].ToString() );
					writer.WriteElementString( XmlNames.ActiveValidations, XmlNames.NamespaceUri, _ruleSetActiveValidations[ruleSetInfo].ToString() );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else if( _ruleSetStatsByName != null )
			{
				// The name-keyed branch writes entries in dictionary order, without sorting,
				// reusing the attributes read from XML.
				writer.WriteStartElement( XmlNames.RuleSets, XmlNames.NamespaceUri );
				foreach( var kvp in _ruleSetStatsByName )
				{
					ElementStatKey elementStatKey = kvp.Key;
					writer.WriteStartElement( XmlNames.RuleSet );
					elementStatKey.WriteXmlAttributes( writer );
					TimeSpan functionCompileTime;
					// A missing compile time is written as zero, the same as in the object path.
					if( !_functionCompileTimesByName.TryGetValue( elementStatKey, out functionCompileTime ) )
					{
						functionCompileTime = TimeSpan.Zero;
					}
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					// Every key with a Timing element must also have had all six count elements,
					// or these indexers throw KeyNotFoundException.
					writer.WriteElementString( XmlNames.RulesEvaluated, XmlNames.NamespaceUri, _ruleSetRulesByName[elementStatKey].ToString() );
					writer.WriteElementString( XmlNames.ActionsExecuted, XmlNames.NamespaceUri, _ruleSetActionsByName[elementStatKey].ToString() );
					writer.WriteElementString( XmlNames.CalculationFieldsEvaluated, XmlNames.NamespaceUri, _ruleSetCalcsByName[elementStatKey].ToString() );
					writer.WriteElementString( XmlNames.StateValueChanges, XmlNames.NamespaceUri, _ruleSetStateChangesByName[elementStatKey].ToString() );
					writer.WriteElementString( XmlNames.ActiveNotifications, XmlNames.NamespaceUri, _ruleSetActiveNotificationsByName[elementStatKey].ToString() );
					writer.WriteElementString( XmlNames.ActiveValidations, XmlNames.NamespaceUri, _ruleSetActiveValidationsByName[elementStatKey].ToString() );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes one Rule element per rule with three timings: Timing for the condition alone,
		/// TimingWithChildren for the whole rule, and TrueEvaluations.
		/// </summary>
		private void WriteRuleStats( XmlWriter writer )
		{
			if( _ruleStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.Rules, XmlNames.NamespaceUri );
				// GetParentRuleSet is called once for sorting and again for the parent attribute.
				// Both calls must return the same rule set for the attribute to match the
				// grouping.
				foreach( var kvp in _ruleStats.OrderBy( pair => InfoUtils.GetParentRuleSet( pair.Key ).Name ) )
				{
					writer.WriteStartElement( XmlNames.Rule );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key.Name );
					writer.WriteAttributeString( XmlNames.Parent, InfoUtils.GetParentRuleSet( kvp.Key ).Name );
					writer.WriteAttributeString( XmlNames.FullName, kvp.Key.FullName );
					ExecStatInfo info;
					TimeSpan functionCompileTime = _detailStatsFunctionCompileTimes.TryGetValue( kvp.Key, out info ) ? info.RunningTotal : TimeSpan.Zero;
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					ExecStatInfo conditionTimes;
					// Condition timings exist only on the consumer path. A rule that has them must
					// also have an entry in _ruleValues, or the indexer throws.
					if( _ruleConditionTimes.TryGetValue( kvp.Key, out conditionTimes ) )
					{
						conditionTimes.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
						kvp.Value.WriteXml( writer, XmlNames.TimingWithChildren, XmlNames.NamespaceUri );
						writer.WriteElementString( XmlNames.TrueEvaluations, XmlNames.NamespaceUri, _ruleValues[kvp.Key].ToString() );
					}
					else
					{
						// Mirrors the aggregation padding: a rule without condition timings gets
						// zero-time Timing and zero true evaluations.
						EmptyStats.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
						kvp.Value.WriteXml( writer, XmlNames.TimingWithChildren, XmlNames.NamespaceUri );
						writer.WriteElementString( XmlNames.TrueEvaluations, XmlNames.NamespaceUri, "0" );
					}
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else if( _ruleStatsByName != null )
			{
				// Each key needs a Timing and a TrueEvaluations entry from ReadRuleStats, or the
				// indexers below throw.
				writer.WriteStartElement( XmlNames.Rules, XmlNames.NamespaceUri );
				foreach( var kvp in _ruleStatsByName )
				{
					ElementStatKey elementStatKey = kvp.Key;
					writer.WriteStartElement( XmlNames.Rule );
					elementStatKey.WriteXmlAttributes( writer );
					TimeSpan functionCompileTime;
					if( !_functionCompileTimesByName.TryGetValue( elementStatKey, out functionCompileTime ) )
					{
						functionCompileTime = TimeSpan.Zero;
					}
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					// Timing was read into _ruleConditionTimesByName and TimingWithChildren into
					// _ruleStatsByName, the reverse of the field names.
					_ruleConditionTimesByName[elementStatKey].WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					kvp.Value.WriteXml( writer, XmlNames.TimingWithChildren, XmlNames.NamespaceUri );
					writer.WriteElementString( XmlNames.TrueEvaluations, XmlNames.NamespaceUri, _ruleValuesByName[elementStatKey].ToString() );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// For actions with child logic, Timing is EmptyStats and TimingWithChildren is the full
		/// stat. This matches how ProcessRuleSetDetailStats kept their time out of the action
		/// aggregate.
		/// </summary>
		private void WriteActionStats( XmlWriter writer )
		{
			if( _actionStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.Actions, XmlNames.NamespaceUri );
				foreach( var kvp in _actionStats.OrderBy( pair => InfoUtils.GetParentRuleSet( pair.Key ).Name ) )
				{
					IActionInfo actionInfo = kvp.Key;
					writer.WriteStartElement( XmlNames.Action );
					writer.WriteAttributeString( XmlNames.Name, actionInfo.Name );
					writer.WriteAttributeString( XmlNames.Parent, InfoUtils.GetParentRuleSet( actionInfo ).Name );
					writer.WriteAttributeString( XmlNames.FullName, actionInfo.FullName );
					ExecStatInfo info;
					TimeSpan functionCompileTime = _detailStatsFunctionCompileTimes.TryGetValue( kvp.Key, out info ) ? info.RunningTotal : TimeSpan.Zero;
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					// Child-logic actions show zero own time because their children's time is
					// reported under those children.
					if( actionInfo.ContainsChildLogic )
					{
						EmptyStats.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					}
					else
					{
						kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					}
					// Always the full recorded stat, child logic included.
					kvp.Value.WriteXml( writer, XmlNames.TimingWithChildren, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else if( _actionStatsWithChildrenByName != null )
			{
				// Iterates the Timing dictionary, so each of its keys needs a TimingWithChildren
				// entry. Both dictionaries are created together in ReadActionStats.
				writer.WriteStartElement( XmlNames.Actions, XmlNames.NamespaceUri );
				foreach( var kvp in _actionStatsWithoutChildrenByName )
				{
					ElementStatKey elementStatKey = kvp.Key;
					writer.WriteStartElement( XmlNames.Action );
					elementStatKey.WriteXmlAttributes( writer );
					TimeSpan functionCompileTime;
					if( !_functionCompileTimesByName.TryGetValue( elementStatKey, out functionCompileTime ) )
					{
						functionCompileTime = TimeSpan.Zero;
					}
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					// Throws KeyNotFoundException if the action's TimingWithChildren element was
					// absent when reading.
					_actionStatsWithChildrenByName[elementStatKey].WriteXml( writer, XmlNames.TimingWithChildren, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Calculation fields carry a single Timing, because their aggregation never pads or splits
		/// timings.
		/// </summary>
		private void WriteCalculationFieldStats( XmlWriter writer )
		{
			if( _calcStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.CalculationFields, XmlNames.NamespaceUri );
				// Sorted by parent container name, the same grouping used for rule sets.
				foreach( var kvp in _calcStats.OrderBy( pair => pair.Key.ParentContainer.Name ) )
				{
					writer.WriteStartElement( XmlNames.CalculationField );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key.Name );
					writer.WriteAttributeString( XmlNames.Parent, kvp.Key.ParentContainer.Name );
					writer.WriteAttributeString( XmlNames.FullName, kvp.Key.FullName );
					ExecStatInfo info;
					TimeSpan functionCompileTime = _detailStatsFunctionCompileTimes.TryGetValue( kvp.Key, out info ) ? info.RunningTotal : TimeSpan.Zero;
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			else if( _calcStatsByName != null )
			{
				// Name-keyed entries carry only a compile time and one timing, so nothing else
				// must be present per key.
				writer.WriteStartElement( XmlNames.CalculationFields, XmlNames.NamespaceUri );
				foreach( var kvp in _calcStatsByName )
				{
					ElementStatKey elementStatKey = kvp.Key;
					writer.WriteStartElement( XmlNames.CalculationField );
					elementStatKey.WriteXmlAttributes( writer );
					TimeSpan functionCompileTime;
					if( !_functionCompileTimesByName.TryGetValue( elementStatKey, out functionCompileTime ) )
					{
						functionCompileTime = TimeSpan.Zero;
					}
					writer.WriteElementString( XmlNames.FunctionCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( functionCompileTime ) );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Writes up to five external-call sections. Each appears only when its dictionary has
		/// entries, and entries follow dictionary order. The aggregates for all five kinds are
		/// written by WriteXml even when empty.
		/// </summary>
		private void WriteExternalCallStats( XmlWriter writer )
		{
			// Data calls come first, so the section order differs from how the dispatch table
			// lists the types. ReadXml matches by name, so the order does not matter on read.
			if( _externalDataStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.ExternalDataCalls, XmlNames.NamespaceUri );
				foreach( var kvp in _externalDataStats )
				{
					writer.WriteStartElement( XmlNames.ExternalData );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if( _externalMethodStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.ExternalMethodCalls, XmlNames.NamespaceUri );
				foreach( var kvp in _externalMethodStats )
				{
					writer.WriteStartElement( XmlNames.ExternalMethod );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if( _externalWebServiceStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.ExternalWebServiceCalls, XmlNames.NamespaceUri );
				foreach( var kvp in _externalWebServiceStats )
				{
					writer.WriteStartElement( XmlNames.ExternalWebService );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if( _externalWorkflowStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.ExternalWorkflowCalls, XmlNames.NamespaceUri );
				foreach( var kvp in _externalWorkflowStats )
				{
					writer.WriteStartElement( XmlNames.ExternalWorkflow );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
			if( _externalSmtpStats.Count > 0 )
			{
				writer.WriteStartElement( XmlNames.ExternalSmtpCalls, XmlNames.NamespaceUri );
				foreach( var kvp in _externalSmtpStats )
				{
					writer.WriteStartElement( XmlNames.ExternalSmtp );
					writer.WriteAttributeString( XmlNames.Name, kvp.Key );
					kvp.Value.WriteXml( writer, XmlNames.Timing, XmlNames.NamespaceUri );
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads a RuleSets section into the name-keyed dictionaries. The RuleSet element and its
		/// children are treated as one flat stream, and lastKey remembers the RuleSet most recently
		/// opened, so each child is filed under it.
		/// </summary>
		private void ReadRuleSetStats( XmlReader reader )
		{
			// Creates the dictionaries on the first call only. A second RuleSets section adds to
			// them, and equal keys are overwritten.
			if( _ruleSetStatsByName == null )
			{
				_ruleSetStatsByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				_ruleSetRulesByName = new Dictionary<ElementStatKey, int>();
				_ruleSetActionsByName = new Dictionary<ElementStatKey, int>();
				_ruleSetCalcsByName = new Dictionary<ElementStatKey, int>();
				_ruleSetStateChangesByName = new Dictionary<ElementStatKey, int>();
				_ruleSetActiveNotificationsByName = new Dictionary<ElementStatKey, int>();
				_ruleSetActiveValidationsByName = new Dictionary<ElementStatKey, int>();
				// The compile-time dictionary is shared with the other readers and may already
				// exist.
				if( _functionCompileTimesByName == null )
				{
					_functionCompileTimesByName = new Dictionary<ElementStatKey, TimeSpan>();
				}
			}

			// The depth of the RuleSets element itself. The loop runs while the reader is inside
			// it and stops on its end tag or on the next sibling.
			int baseDepth = reader.Depth;

			// Steps into the section. For an empty RuleSets element this lands on the next
			// sibling, the loop never runs, and the caller's loop handles that sibling.
			reader.Read();
			ElementStatKey lastKey = null;
			// RuleSet elements (depth +1) and their children (depth +2) both satisfy this test,
			// which is why one flat switch can handle both levels.
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				// End tags and other non-element nodes are stepped over here, including each
				// RuleSet's closing tag.
				if( reader.NodeType != XmlNodeType.Element )
				{
					reader.Skip();
					continue;
				}
				switch( reader.LocalName )
				{
					case XmlNames.RuleSet:
						// ReadXmlAttributes reads the attributes without moving, and Read then
						// steps into the RuleSet's children.
						if( reader.NodeType == XmlNodeType.Element )
						{
							lastKey = ElementStatKey.ReadXmlAttributes( reader );
						}
						// Moves into the children rather than skipping, so the following cases see
						// them.
						reader.Read();
						break;
					case XmlNames.FunctionCompileTime:
						// The content is parsed by XmlConvert.ToTimeSpan, matching the
						// XmlConvert.ToString form written by WriteRuleSetStats.
						TimeSpan functionCompileTime = XmlConvert.ToTimeSpan( reader.ReadElementContentAsString() );
						if( lastKey != null )
						{
							_functionCompileTimesByName[lastKey] = functionCompileTime;
						}
						break;
					case XmlNames.Timing:
						var timings = new ExecStatInfo();
						timings.ReadXml( reader );
						// The timing is read even when no RuleSet has opened yet, so the reader
						// still advances past it. It is then discarded.
						if( lastKey != null )
						{
							_ruleSetStatsByName[lastKey] = timings;
						}
						break;
					case XmlNames.RulesEvaluated:
						if( lastKey != null )
						{
							_ruleSetRulesByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					case XmlNames.ActionsExecuted:
						if( lastKey != null )
						{
							_ruleSetActionsByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					case XmlNames.CalculationFieldsEvaluated:
						if( lastKey != null )
						{
							_ruleSetCalcsByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					case XmlNames.StateValueChanges:
						if( lastKey != null )
						{
							_ruleSetStateChangesByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					case XmlNames.ActiveNotifications:
						if( lastKey != null )
						{
							_ruleSetActiveNotificationsByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					case XmlNames.ActiveValidations:
						if( lastKey != null )
						{
							_ruleSetActiveValidationsByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					default:
						reader.Skip();
						break;
				}
			}
		}

		/// <summary>
		/// Works like ReadRuleSetStats for Rule elements. It fills condition timing, whole-rule
		/// timing and true evaluations under the last Rule key seen.
		/// </summary>
		private void ReadRuleStats( XmlReader reader )
		{
			if( _ruleStatsByName == null )
			{
				_ruleStatsByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				_ruleConditionTimesByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				_ruleValuesByName = new Dictionary<ElementStatKey, int>();
				if( _functionCompileTimesByName == null )
				{
					_functionCompileTimesByName = new Dictionary<ElementStatKey, TimeSpan>();
				}
			}

			int baseDepth = reader.Depth;

			reader.Read();
			ElementStatKey lastKey = null;
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				if( reader.NodeType != XmlNodeType.Element )
				{
					reader.Skip();
					continue;
				}
				switch( reader.LocalName )
				{
					case XmlNames.Rule:
						if( reader.NodeType == XmlNodeType.Element )
						{
							lastKey = ElementStatKey.ReadXmlAttributes( reader );
						}
						reader.Read();
						break;
					case XmlNames.FunctionCompileTime:
						TimeSpan functionCompileTime = XmlConvert.ToTimeSpan( reader.ReadElementContentAsString() );
						if( lastKey != null )
						{
							_functionCompileTimesByName[lastKey] = functionCompileTime;
						}
						break;
					// Timing is the condition-only timing, stored apart from TimingWithChildren to
					// mirror what WriteRuleStats wrote.
					case XmlNames.Timing:
						var timing = new ExecStatInfo();
						timing.ReadXml( reader );
						if( lastKey != null )
						{
							_ruleConditionTimesByName[lastKey] = timing;
						}
						break;
					// The whole-rule timing becomes the main rule entry, which WriteRuleStats
					// iterates.
					case XmlNames.TimingWithChildren:
						var timingWithChildren = new ExecStatInfo();
						timingWithChildren.ReadXml( reader );
						if( lastKey != null )
						{
							_ruleStatsByName[lastKey] = timingWithChildren;
						}
						break;
					case XmlNames.TrueEvaluations:
						if( lastKey != null )
						{
							_ruleValuesByName[lastKey] = reader.ReadElementContentAsInt();
						}
						break;
					default:
						reader.Skip();
						break;
				}
			}
		}

		/// <summary>
		/// Reads Action elements, storing Timing and TimingWithChildren in two dictionaries that
		/// WriteActionStats pairs by key.
		/// </summary>
		private void ReadActionStats( XmlReader reader )
		{
			if( _actionStatsWithoutChildrenByName == null )
			{
				_actionStatsWithoutChildrenByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				_actionStatsWithChildrenByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				if( _functionCompileTimesByName == null )
				{
					_functionCompileTimesByName = new Dictionary<ElementStatKey, TimeSpan>();
				}
			}

			int baseDepth = reader.Depth;

			reader.Read();
			ElementStatKey lastKey = null;
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				if( reader.NodeType != XmlNodeType.Element )
				{
					reader.Skip();
					continue;
				}
				switch( reader.LocalName )
				{
					case XmlNames.Action:
						if( reader.NodeType == XmlNodeType.Element )
						{
							lastKey = ElementStatKey.ReadXmlAttributes( reader );
						}
						reader.Read();
						break;
					case XmlNames.FunctionCompileTime:
						TimeSpan functionCompileTime = XmlConvert.ToTimeSpan( reader.ReadElementContentAsString() );
						if( lastKey != null )
						{
							_functionCompileTimesByName[lastKey] = functionCompileTime;
						}
						break;
					case XmlNames.Timing:
						var timing = new ExecStatInfo();
						timing.ReadXml( reader );
						if( lastKey != null )
						{
							_actionStatsWithoutChildrenByName[lastKey] = timing;
						}
						break;
					case XmlNames.TimingWithChildren:
						var timingWithChildren = new ExecStatInfo();
						timingWithChildren.ReadXml( reader );
						if( lastKey != null )
						{
							_actionStatsWithChildrenByName[lastKey] = timingWithChildren;
						}
						break;
					default:
						reader.Skip();
						break;
				}
			}
		}

		/// <summary>
		/// Reads CalculationField elements. Each carries only a compile time and one Timing.
		/// </summary>
		private void ReadCalculationFieldStats( XmlReader reader )
		{
			if( _calcStatsByName == null )
			{
				_calcStatsByName = new Dictionary<ElementStatKey, ExecStatInfo>();
				if( _functionCompileTimesByName == null )
				{
					_functionCompileTimesByName = new Dictionary<ElementStatKey, TimeSpan>();
				}
			}

			int baseDepth = reader.Depth;

			reader.Read();
			ElementStatKey lastKey = null;
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				if( reader.NodeType != XmlNodeType.Element )
				{
					reader.Skip();
					continue;
				}
				switch( reader.LocalName )
				{
					case XmlNames.CalculationField:
						if( reader.NodeType == XmlNodeType.Element )
						{
							lastKey = ElementStatKey.ReadXmlAttributes( reader );
						}
						reader.Read();
						break;
					case XmlNames.FunctionCompileTime:
						TimeSpan functionCompileTime = XmlConvert.ToTimeSpan( reader.ReadElementContentAsString() );
						if( lastKey != null )
						{
							_functionCompileTimesByName[lastKey] = functionCompileTime;
						}
						break;
					case XmlNames.Timing:
						var timing = new ExecStatInfo();
						timing.ReadXml( reader );
						if( lastKey != null )
						{
							_calcStatsByName[lastKey] = timing;
						}
						break;
					default:
						reader.Skip();
						break;
				}
			}
		}

		/// <summary>
		/// Reads one external-call section into the given dictionary. Each child named externalName
		/// must have a non-blank name attribute and a Timing as its first child element, or it is
		/// skipped.
		/// </summary>
		private static void ReadExternalCallStats( XmlReader reader, string externalName, Dictionary<string, ExecStatInfo> stats )
		{
			reader.MoveToContent();
			int baseDepth = reader.Depth;

			reader.Read();
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				// IsStartElement also moves to content. Children with other names, and end tags,
				// fall to the Skip branch.
				if( reader.LocalName == externalName && reader.IsStartElement() )
				{
					string name = reader.GetAttribute( XmlNames.Name );
					// Entries without a usable name are dropped whole, since the dictionary is
					// keyed by name.
					if( string.IsNullOrWhiteSpace( name ) )
					{
						reader.Skip();
					}
					else
					{
						// Steps into the element so the next content node is its first child.
						reader.Read();
						reader.MoveToContent();
						// Only the first child is examined. If it is not Timing, that node is
						// skipped and the loop carries on from there.
						if( reader.LocalName == XmlNames.Timing )
						{
							var info = new ExecStatInfo();
							info.ReadXml( reader );
							stats[name] = info;
						}
						else
						{
							reader.Skip();
						}
					}
				}
				else
				{
					reader.Skip();
				}
			}
		}

		/// <summary>
		/// Rebuilds statistics from an ExecutionStatistics element. Each child is dispatched by
		/// local name, so child order and unknown elements do not matter. Summary values go into
		/// the aggregates and detail sections go into the name-keyed stores.
		/// </summary>
		internal static ExecutionStatistics ReadXml( XmlReader reader )
		{
			reader.MoveToContent();
			int baseDepth = reader.Depth;

			// The private constructor leaves the object-keyed detail dictionaries empty, so every
			// Write* method on the result takes the name-keyed branch.
			var stats = new ExecutionStatistics();
			reader.Read();
			while( reader.Depth > baseDepth )
			{
				reader.MoveToContent();
				// Text, whitespace and end tags between children are stepped over.
				if( reader.NodeType != XmlNodeType.Element )
				{
					reader.Skip();
					continue;
				}
				switch( reader.LocalName )
				{
					case XmlNames.MetadataCompileTime:
						stats._metadataCompileTime = XmlConvert.ToTimeSpan( reader.ReadElementContentAsString() );
						break;
					case XmlNames.FunctionCompileTime:
						// Fills the field-initializer instance in place.
						stats._functionCompileTime.ReadXml( reader );
						break;
					case XmlNames.BoundStateRefreshTime:
						stats._boundStateRefreshTime.ReadXml( reader );
						break;
					case XmlNames.AggregateRuleSets:
						stats._aggregateRuleSetStats.ReadXml( reader );
						break;
					case XmlNames.AggregateRules:
						stats._aggregateRuleStats.ReadXml( reader );
						break;
					case XmlNames.AggregateActions:
						stats._aggregateActionStats.ReadXml( reader );
						break;
					case XmlNames.AggregateCalculationFields:
						stats._aggregateCalcStats.ReadXml( reader );
						break;
					case XmlNames.AggregateStateValueChanges:
						stats._aggregateStateValueChangesCount = XmlConvert.ToInt32( reader.ReadElementContentAsString() );
						break;
					case XmlNames.AggregateActiveNotifications:
						stats._aggregateActiveNotificationsCount = XmlConvert.ToInt32( reader.ReadElementContentAsString() );
						break;
					case XmlNames.AggregateActiveValidations:
						stats._aggregateActiveValidationsCount = XmlConvert.ToInt32( reader.ReadElementContentAsString() );
						break;
					case XmlNames.AggregateTrueRulesCount:
						stats._aggregateTrueRulesCount = XmlConvert.ToInt32( reader.ReadElementContentAsString() );
						break;
					case XmlNames.AggregateExternalDataCalls:
						stats._aggregateExternalDataStats.ReadXml( reader );
						break;
					case XmlNames.AggregateExternalMethodCalls:
						stats._aggregateExternalMethodStats.ReadXml( reader );
						break;
					case XmlNames.AggregateExternalWebServiceCalls:
						stats._aggregateExternalWebServiceStats.ReadXml( reader );
						break;
					case XmlNames.AggregateExternalWorkflowCalls:
						stats._aggregateExternalWorkflowStats.ReadXml( reader );
						break;
					case XmlNames.AggregateExternalSmtpCalls:
						stats._aggregateExternalSmtpStats.ReadXml( reader );
						break;
					// Each external section is read into the matching per-name dictionary created
					// by the private constructor.
					case XmlNames.ExternalDataCalls:
						ReadExternalCallStats( reader, XmlNames.ExternalData, stats._externalDataStats );
						break;
					case XmlNames.ExternalMethodCalls:
						ReadExternalCallStats( reader, XmlNames.ExternalMethod, stats._externalMethodStats );
						break;
					case XmlNames.ExternalWebServiceCalls:
						ReadExternalCallStats( reader, XmlNames.ExternalWebService, stats._externalWebServiceStats );
						break;
					case XmlNames.ExternalWorkflowCalls:
						ReadExternalCallStats( reader, XmlNames.ExternalWorkflow, stats._externalWorkflowStats );
						break;
					case XmlNames.ExternalSmtpCalls:
						ReadExternalCallStats( reader, XmlNames.ExternalSmtp, stats._externalSmtpStats );
						break;
					// The detail readers are instance methods because they create and fill the
					// lazily made ByName fields on this instance.
					case XmlNames.RuleSets:
						stats.ReadRuleSetStats( reader );
						break;
					case XmlNames.Rules:
						stats.ReadRuleStats( reader );
						break;
					case XmlNames.Actions:
						stats.ReadActionStats( reader );
						break;
					case XmlNames.CalculationFields:
						stats.ReadCalculationFieldStats( reader );
						break;
					default:
						reader.Skip();
						break;
				}
			}
			return stats;
		}

		/// <summary>
		/// Writes one ExecutionStatistics element: summary timings and counts first, then the five
		/// external aggregates, then the detail sections. The names used match the cases in
		/// ReadXml.
		/// </summary>
		internal void WriteXml( XmlWriter writer )
		{
			// Only the outer element and the section elements name the namespace. Children written
			// without a namespace argument inherit it from the writer's scope.
			writer.WriteStartElement( XmlNames.ExecutionStatistics, XmlNames.NamespaceUri );

			// Write summary statistics
			writer.WriteElementString( XmlNames.MetadataCompileTime, XmlNames.NamespaceUri, XmlConvert.ToString( _metadataCompileTime ) );
			_functionCompileTime.WriteXml( writer, XmlNames.FunctionCompileTime, XmlNames.NamespaceUri );
			_boundStateRefreshTime.WriteXml( writer, XmlNames.BoundStateRefreshTime, XmlNames.NamespaceUri );
			_aggregateRuleSetStats.WriteXml( writer, XmlNames.AggregateRuleSets, XmlNames.NamespaceUri );
			_aggregateRuleStats.WriteXml( writer, XmlNames.AggregateRules, XmlNames.NamespaceUri );
			_aggregateActionStats.WriteXml( writer, XmlNames.AggregateActions, XmlNames.NamespaceUri );
			_aggregateCalcStats.WriteXml( writer, XmlNames.AggregateCalculationFields, XmlNames.NamespaceUri );
			writer.WriteElementString( XmlNames.AggregateStateValueChanges, XmlNames.NamespaceUri, XmlConvert.ToString( _aggregateStateValueChangesCount ) );
			writer.WriteElementString( XmlNames.AggregateActiveNotifications, XmlNames.NamespaceUri, XmlConvert.ToString( _aggregateActiveNotificationsCount ) );
			writer.WriteElementString( XmlNames.AggregateActiveValidations, XmlNames.NamespaceUri, XmlConvert.ToString( _aggregateActiveValidationsCount ) );
			writer.WriteElementString( XmlNames.AggregateTrueRulesCount, XmlNames.NamespaceUri, XmlConvert.ToString( _aggregateTrueRulesCount ) );

			_aggregateExternalDataStats.WriteXml( writer, XmlNames.AggregateExternalDataCalls, XmlNames.NamespaceUri );
			_aggregateExternalMethodStats.WriteXml( writer, XmlNames.AggregateExternalMethodCalls, XmlNames.NamespaceUri );
			_aggregateExternalWebServiceStats.WriteXml( writer, XmlNames.AggregateExternalWebServiceCalls, XmlNames.NamespaceUri );
			_aggregateExternalWorkflowStats.WriteXml( writer, XmlNames.AggregateExternalWorkflowCalls, XmlNames.NamespaceUri );
			_aggregateExternalSmtpStats.WriteXml( writer, XmlNames.AggregateExternalSmtpCalls, XmlNames.NamespaceUri );

			//Write detailed statistics
			WriteRuleSetStats( writer );
			// Detail sections may be absent. Each writer emits nothing when neither of its stores
			// has data.
			WriteRuleStats( writer );
			WriteActionStats( writer );
			WriteCalculationFieldStats( writer );
			WriteExternalCallStats( writer );

			writer.WriteEndElement();
		}

		/// <summary>
		/// Compile time for the metadata as a whole. The FunctionCompileTime property returns the
		/// sampled per-function timing.
		/// </summary>
		public TimeSpan MetadataCompileTime { get { return _metadataCompileTime; } }

		public ExecStatInfo FunctionCompileTime { get { return _functionCompileTime; } }

		public ExecStatInfo BoundStateRefreshTime { get { return _boundStateRefreshTime; } }

		/// <summary>
		/// The sample count of nested rule-set entries merged from the detail stats, or of the
		/// value read back from XML.
		/// </summary>
		public int RuleSetsFiredCount { get { return _aggregateRuleSetStats.SampleCount; } }

		/// <summary>
		/// The sum over rules flagged RecordRuleValue on the consumer path, or the
		/// AggregateTrueRulesCount value on the read path.
		/// </summary>
		public int TrueRulesCount { get { return _aggregateTrueRulesCount; } }

		/// <summary>
		/// A net count after retractions, so it can be negative.
		/// </summary>
		public int ActiveNotificationsCount { get { return _aggregateActiveNotificationsCount; } }

		public int ActiveValidationsCount { get { return _aggregateActiveValidationsCount; } }

		public int CalculationFieldsEvaluatedCount { get { return _aggregateCalcStats.SampleCount; } }

		/// <summary>
		/// Includes the zero-time samples added for rules without condition timings, so every
		/// execution counts once.
		/// </summary>
		public int RulesEvaluatedCount { get { return _aggregateRuleStats.SampleCount; } }

		/// <summary>
		/// Includes the zero-time samples for actions with child logic, so those executions count
		/// without adding their children's time.
		/// </summary>
		public int ActionsExecutedCount { get { return _aggregateActionStats.SampleCount; } }

		public int StateValueChangesCount { get { return _aggregateStateValueChangesCount; } }

		/// <summary>
		/// The condition-time sum only. Rules without condition timings add nothing, and time spent
		/// in a rule's children is not included when condition timings exist.
		/// </summary>
		public TimeSpan TotalRuleEvaluationTime { get { return _aggregateRuleStats.RunningTotal; } }

		public TimeSpan TotalActionExecutionTime { get { return _aggregateActionStats.RunningTotal; } }

		public TimeSpan TotalCalculationFieldEvaluationTime { get { return _aggregateCalcStats.RunningTotal; } }

		public ExecStatInfo ExternalDataQueryCallTime { get { return _aggregateExternalDataStats; } }

		public ExecStatInfo ExternalMethodCallTime { get { return _aggregateExternalMethodStats; } }

		public ExecStatInfo ExternalSmtpCallTime { get { return _aggregateExternalSmtpStats; } }

		public ExecStatInfo ExternalWebServiceCallTime { get { return _aggregateExternalWebServiceStats; } }

		public ExecStatInfo ExternalWorkflowCallTime { get { return _aggregateExternalWorkflowStats; } }

		/// <summary>
		/// Running per-rule-set tallies used only inside ProcessRuleSetDetailStats. A new instance
		/// is made for each rule set, and its values are copied into the _ruleSet* dictionaries
		/// once that rule set's elements are done.
		/// </summary>
		private sealed class RuleSetCounters
		{
			public int RuleCount;
			public int ActionCount;
			public int CalcCount;
			public int StateChangeCount;
			public int NotificationCount;
			public int ValidationCount;
		}

	    //Empty/No-Op stat that gets populated for things like the child logic of a Do Rule Set action, since we don't
	    //capture that information from the engine-side execution log.  Instead, its children will be populated
	    //to retain correct sample counts, and the parent will basically be no-op'd. 
	    private static readonly ExecStatInfo EmptyStats;
	}
}
