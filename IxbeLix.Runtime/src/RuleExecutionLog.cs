using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Xsl;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Writers;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a log of what occurred during a particular rule execution request.
	/// </summary>
	public sealed class RuleExecutionLog : IDisposable
	{
		#region Public Properties
		/// <summary>
		/// The requestId (a unique identifier) of the rule execution request that this log is a record of. This will match the request ID of the instrumentation service's <see cref="RuleExecutionInstrumentedEventArgs"/> event.
		/// </summary>
		public Guid RequestId
		{
			get { return _requestId; }
		}

		/// <summary>
		/// The sessionId of the rule execution service that this log is a record of. If the rule execution service isn't tracking session ids, then a value of <see cref="Guid.Empty"/> will be returned.
		/// </summary>
		public Guid SessionId
		{
			get { return _sessionId; }
		}

		/// <summary>
		/// The date and time at which the rule execution began.
		/// </summary>
		public DateTime Start
		{
			get { return _utcStart; }
		}

		/// <summary>
		/// The date and time at which the rule execution ended.
		/// </summary>
		public DateTime End
		{
			get { return _utcEnd; }
		}

		/// <summary>
		/// The total amount of time spent executing the request and building the log.
		/// </summary>
		/// <remarks>
		/// This includes the logging execution time. This value is the same value that appears on the 'Rule Execution Complete in [xxx]' log message.
		/// This property is the difference between the Rule Service's <see cref="RuleExecutionCompletedEventArgs.StopTime"/> and
		/// <see cref="RuleExecutionCompletedEventArgs.StartTime"/>.
		/// </remarks>
		public TimeSpan TotalExecutionTime
		{
			get { return _totalExecutionTime; }
		}

		/// <summary>
		/// The total amount of time spent executing the rule.
		/// </summary>
		/// <remarks>
		/// This does not include the logging execution time. This property is the difference between the Rule Service's <see cref="RuleExecutionCompletedEventArgs.StopTime"/>
		/// and <see cref="RuleExecutionCompletedEventArgs.StartTime"/>, minus <see cref="ExecutionStatistics.FunctionCompileTime"/>.
		/// </remarks>
		public TimeSpan RuleExecutionTime
		{
			// Statistics must be readable here; before Initialize or a read of
			// ExecutionStatistics, the lazy value is built from a null consumer.
			get { return End.Subtract(Start).Subtract(Statistics.FunctionCompileTime.RunningTotal); }
		}

		/// <summary>
		/// The number of execution cycles recorded for the rule execution request.
		/// </summary>
		public long CycleCount
		{
			get { return _cycleCount; }
		}

		/// <summary>
		/// Indicates whether any error messages exist in this log.
		/// </summary>
		public bool HasErrors
		{
			get { return ErrorMessages.Any(); }
		}

		/// <summary>
		/// Indicates whether any notifications exist in this log.
		/// </summary>
		public bool HasNotifications
		{
			get { return NotificationChanges.Any(); }
		}

		/// <summary>
		/// Indicates whether any validations exist in this log.
		/// </summary>
		public bool HasValidations
		{
			get { return ValidationChanges.Any(); }
		}

		/// <summary>
		/// All log messages that occurred during execution of the rule request.
		/// </summary>
		public Collection<LogMessage> AllMessages
		{
			// Rule value changes are left out of this view, so it can hold fewer messages than the
			// full list that WriteXml emits.
			get { return new Collection<LogMessage>(_logMessages.Value.Where(msg => msg.MessageType != LogMessage.LogMessageType.RuleValueChange)); }
		}

		/// <summary>
		/// Execution information written to the log (like rule set name, rule name, start and end times, etc.).
		/// </summary>
		public Collection<TextFeedbackLogMessage> TextFeedbackMessages
		{
			get
			{
				// A live consumer wins over the cached list, so each call queries it again and a
				// log read back from XML answers only from its stored messages.
				if (_logConsumer != null)
					return new Collection<TextFeedbackLogMessage>(_logConsumer.GetTextFeedbackMessages());

				return new Collection<TextFeedbackLogMessage>(_logMessages.Value.OfType<TextFeedbackLogMessage>());
			}
		}

		/// <summary>
		/// Error messages that were logged during execution of the rule request.
		/// </summary>
		public Collection<ErrorLogMessage> ErrorMessages
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<ErrorLogMessage>(_logConsumer.GetErrorMessages());

				return new Collection<ErrorLogMessage>(_logMessages.Value.OfType<ErrorLogMessage>());
			}
		}

		/// <summary>
		/// All collection changes that occurred as a result of execution of the rule request.
		/// </summary>
		public Collection<CollectionChangeLogMessage> CollectionChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<CollectionChangeLogMessage>(_logConsumer.GetCollectionChangeMessages());

				return new Collection<CollectionChangeLogMessage>(_logMessages.Value.OfType<CollectionChangeLogMessage>());
			}
		}

		/// <summary>
		/// All notification changes that occurred as a result of execution of the rule request.
		/// </summary>
		public Collection<NotificationChangeLogMessage> NotificationChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<NotificationChangeLogMessage>(_logConsumer.GetNotificationMessages());

				return new Collection<NotificationChangeLogMessage>(_logMessages.Value.OfType<NotificationChangeLogMessage>());
			}
		}

		/// <summary>
		/// All validation changes that occurred as a result of execution of the rule request.
		/// </summary>
		public Collection<ValidationChangeLogMessage> ValidationChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<ValidationChangeLogMessage>(_logConsumer.GetValidationMessages());

				return new Collection<ValidationChangeLogMessage>(_logMessages.Value.OfType<ValidationChangeLogMessage>());
			}
		}

		/// <summary>
		/// All activation changes that occurred as a result of execution of the rule request.
		/// </summary>
		public Collection<ActivationChangeLogMessage> ActivationChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<ActivationChangeLogMessage>(_logConsumer.GetActivationMessages());

				return new Collection<ActivationChangeLogMessage>(_logMessages.Value.OfType<ActivationChangeLogMessage>());
			}
		}

		/// <summary>
		/// Value changes made by things other than rules (like end users) while the rule service was executing a rule request.
		/// </summary>
		public Collection<ValueChangeLogMessage> StateValueChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<ValueChangeLogMessage>(_logConsumer.GetStateValueChangeMessages());

				// Everything that is not a rule change counts as a state change, so a new
				// ValueChangeType value would land here by default.
				return new Collection<ValueChangeLogMessage>(_logMessages.Value.OfType<ValueChangeLogMessage>().Where(msg => msg.ValueType != ValueChangeType.Rule));
			}
		}

		/// <summary>
		/// Value changes made by rules while the rule service was executing a rule request.
		/// </summary>
		internal Collection<ValueChangeLogMessage> RuleValueChanges
		{
			get
			{
				if (_logConsumer != null)
					return new Collection<ValueChangeLogMessage>(_logConsumer.GetRuleValueChangeMessages());

				return new Collection<ValueChangeLogMessage>(_logMessages.Value.OfType<ValueChangeLogMessage>().Where(msg => msg.ValueType == ValueChangeType.Rule));
			}
		}

		/// <summary>
		/// A chronological collection of every change that occurred as a result of executing the current rule request.
		/// </summary>
		internal Collection<ValueChangeLogMessage> ValueChanges
		{
			// Union drops messages that compare equal, and ordering by MessageId gives the
			// chronological order across the two sources.
			get { return new Collection<ValueChangeLogMessage>(RuleValueChanges.Union(StateValueChanges).OrderBy(msg => msg.MessageId)); }
		}

		/// <summary>
		/// Statistics that were recorded while executing the rule request.
		/// </summary>
		public ExecutionStatistics Statistics
		{
			get { return _stats.Value; }			
		}

		/// <summary>
		/// <para>The total number of trace frames included in this log.</para>
		/// <para><b>NOTE:</b> In order for this value to be greater than zero, you must have provided a receiver on the <see cref="RuleExecutionSettings"/> passed to the call to 
		/// <see cref="IRuleExecutionService.ExecuteRequestInstrumented(IxbeLix.Runtime.RuleRequest,IxbeLix.Runtime.RuleExecutionSettings)"/>.</para>
		/// </summary>
		public int TotalTraceFrames
		{
			// Stays zero unless a trace consumer has been attached, so a log read from XML always
			// reports zero frames.
			get { return TraceConsumer == null ? 0 : TraceConsumer.FrameCount; }
		}

		/// <summary>
		/// An XML representation of this execution log.
		/// </summary>
		/// <returns>An XML string.</returns>
		public string GetXml()
		{
			var sb = new StringBuilder();
			var settings = new XmlWriterSettings { Indent = true };

			// Disposing the writer flushes it into the builder, so the string is read only after
			// the using block ends.
			using (var writer = XmlWriter.Create(sb, settings))
				WriteXml(writer, true);

			return sb.ToString();
		}

		/// <summary>
		/// An XSLT-rendered HTML representation of the rule execution log.
		/// </summary>
		public string GetHtml()
		{
			var sb = new StringBuilder();

			// Messages are left out of the HTML input and the declaration is omitted, because the
			// transform only needs the summary and statistics.
			using (var writer = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
				WriteXml(writer, includeLogMessages: false);

			var xslt = new XslCompiledTransform();

			// The stylesheet is loaded and compiled again on each call.
			using (var reader = XmlReader.Create(Utility.GetResourceStreamByName("SDK.Execution.ExecutionLog.StyleSheets.log.xsl")))
				xslt.Load(reader);

			using (var stream = new MemoryStream())
			{
				using (var reader = XmlReader.Create(new StringReader(sb.ToString())))
				{
					var arguments = new XsltArgumentList();
					// The section titles reach the stylesheet as parameters with an empty
					// namespace URI, so the stylesheet must declare them under these exact names.
					arguments.AddParam("RuleSetTitle", String.Empty, RuleSetTitle);
					arguments.AddParam("RuleTitle", String.Empty, RuleTitle);
					arguments.AddParam("ActionTitle", String.Empty, ActionTitle);
					arguments.AddParam("CalculatedFieldsTitle", String.Empty, CalculatedFieldsTitle);
					arguments.AddParam("DataOperationTitle", String.Empty, DataOperationTitle);
					arguments.AddParam("MethodOperationTitle", String.Empty, MethodOperationTitle);

					xslt.Transform(reader, arguments, stream);
				}

				// The transform leaves the stream at its end, so it is rewound before being read
				// back as text.
				stream.Position = 0;

				using (var reader = new StreamReader(stream))
					return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// An <see cref="IExecutionTrace"/> that represents what happened while the request was being executed (along with property bag data).
		/// </summary>
		/// <returns>An <see cref="IExecutionTrace"/>. Never returns null. In the event that no instrumentation service is being used, <see cref="NullTraceWriter.Instance"/>
		/// is returned.</returns>
		public IExecutionTrace GetExecutionTrace()
		{
			if (TraceConsumer != null)
				return TraceConsumer.GetExecutionTrace();

			return (IExecutionTrace)NullTraceWriter.Instance;
		}

		/// <summary>
		/// Releases any unmanaged and managed resources allocated by this instance.
		/// </summary>
		public void Dispose()
		{
			if (TraceConsumer != null)
				TraceConsumer.Dispose();
		}
		#endregion

		#region Writing
		internal void WriteXml(XmlWriter writer, bool includeLogMessages)
		{
			writer.WriteStartElement("RuleExecutionLog", XmlSchemaNamespace);

			writer.WriteElementString("RuleApplication", XmlSchemaNamespace, _ruleAppName);
			writer.WriteElementString("RequestId", XmlSchemaNamespace, XmlConvert.ToString(_requestId));
			writer.WriteElementString("SessionId", XmlSchemaNamespace, XmlConvert.ToString(_sessionId));
			// Local times are written for display only; ReadXml restores the times from the UTC
			// elements alone.
			writer.WriteElementString("LocalStart", XmlSchemaNamespace, XmlConvert.ToString(TypeUtils.ToLocalDateTime(Start), XmlDateTimeSerializationMode.Local));
			writer.WriteElementString("LocalEnd", XmlSchemaNamespace, XmlConvert.ToString(TypeUtils.ToLocalDateTime(End), XmlDateTimeSerializationMode.Local));
			writer.WriteElementString("UtcStart", XmlSchemaNamespace, XmlConvert.ToString(Start, XmlDateTimeSerializationMode.Utc));
			writer.WriteElementString("UtcEnd", XmlSchemaNamespace, XmlConvert.ToString(End, XmlDateTimeSerializationMode.Utc));
			// RuleExecutionTime is written but never read back, since it is derived from Start,
			// End and the statistics.
			writer.WriteElementString("TotalExecutionTime", XmlSchemaNamespace, XmlConvert.ToString(TotalExecutionTime));
			writer.WriteElementString("RuleExecutionTime", XmlSchemaNamespace, XmlConvert.ToString(RuleExecutionTime));
			writer.WriteElementString("CycleCount", XmlSchemaNamespace, XmlConvert.ToString(CycleCount));

			_stats.Value.WriteXml(writer);

			// A log that was never initialized or read with messages has no message list, so
			// AllMessages is left out rather than failing.
			if (includeLogMessages && _logMessages != null)
			{
				writer.WriteStartElement("AllMessages", XmlSchemaNamespace);

				foreach (var msg in _logMessages.Value)
					msg.WriteXml(writer);

				writer.WriteEndElement();
			}

			writer.WriteEndElement();

			writer.Flush();
		}
		#endregion

		#region Reading
		internal static RuleExecutionLog ReadXml(XmlReader reader)
		{
			reader.MoveToContent();

			// Both ids start empty and are filled from the RequestId and SessionId elements if
			// they appear.
			var result = new RuleExecutionLog(Guid.Empty, Guid.Empty);
			var depth = reader.Depth;

			reader.ReadStartElement("RuleExecutionLog", XmlSchemaNamespace);

			// Loops until the reader leaves the log element; every branch must advance the reader
			// or the loop never ends.
			while (reader.Depth > depth)
			{
				reader.MoveToContent();

				// Whitespace, comments and other non-element nodes are skipped so that only child
				// elements reach the switch.
				if (reader.NodeType != XmlNodeType.Element)
				{
					reader.Skip();
					continue;
				}

				var localName = reader.LocalName;

				switch (localName)
				{
					case "RuleApplication":
						result._ruleAppName = reader.ReadElementContentAsString();
						break;

					case "RequestId":
						result._requestId = XmlConvert.ToGuid(reader.ReadElementContentAsString());
						break;

					case "SessionId":
						result._sessionId = XmlConvert.ToGuid(reader.ReadElementContentAsString());
						break;

					case "UtcStart":
						result._utcStart = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.Utc);
						break;

					case "UtcEnd":
						result._utcEnd = XmlConvert.ToDateTime(reader.ReadElementContentAsString(), XmlDateTimeSerializationMode.Utc);
						break;

					case "TotalExecutionTime":
						result._totalExecutionTime = XmlConvert.ToTimeSpan(reader.ReadElementContentAsString());
						break;

					case "CycleCount":
						result._cycleCount = XmlConvert.ToInt64(reader.ReadElementContentAsString());
						break;

					case "ExecutionStatistics":
						var stats = ExecutionStatistics.ReadXml(reader);
						// The parsed statistics replace the default lazy one, which would
						// otherwise be built from a null consumer.
						result._stats = new Lazy<ExecutionStatistics>(() => stats);
						break;

					case "AllMessages":
						var msgReader = reader.Depth;
						var logMessages = new List<LogMessage>();

						// Steps inside AllMessages; messages are read until the depth returns to
						// the AllMessages level.
						reader.Read();

						while (reader.Depth > msgReader)
						{
							reader.MoveToContent();

							// ReadXmlBase must move the reader forward even when it returns null,
							// or this loop never ends.
							var msg = LogMessage.ReadXmlBase(reader);

							if (msg != null)
								logMessages.Add(msg);
						}

						var array = logMessages.ToArray();
						// Messages read from XML are frozen into an array, with no consumer behind
						// them.
						result._logMessages = new Lazy<LogMessage[]>(() => array);

						break;

					default:
						reader.Skip();
						break;
				}
			}

			return result;
		}

		internal static RuleExecutionLog Deserialize(string xml)
		{
			using (var reader = XmlReader.Create(new StringReader(xml)))
				return ReadXml(reader);
		}
		#endregion

		#region Private/Internal
		internal void Initialize(ExecutionLogConsumer consumer)
		{
			_logConsumer = consumer;
			_ruleAppName = _logConsumer.RuleAppInfo.Name;

			_utcStart = _logConsumer.GetStart();
			_utcEnd = _logConsumer.GetEnd();
			// Metadata compile time is added to the span between start and end, so the total
			// exceeds the wall-clock span when compilation took place.
			_totalExecutionTime = _utcEnd.Subtract(_utcStart).Add(_logConsumer.GetMetadataCompileTime());

			_cycleCount = _logConsumer.GetCycleCount();
			// Messages are built on first use, so building the log stays cheap when they are never
			// asked for.
			_logMessages = new Lazy<LogMessage[]>(GetAllMessages);
		}

		internal LogMessage[] GetAllMessages()
		{
			// A consumer set up for no logging yields an empty list, not even the begin and
			// complete messages.
			if (_logConsumer.ConfiguredForNoLog)
				return new LogMessage[0];

			LogMessage startIdle = new TextFeedbackLogMessage(CommonMessages.SDKLogMessageIdleChangesStart);
			LogMessage endIdle = new TextFeedbackLogMessage(CommonMessages.SDKLogMessageIdleChangesEnd);

			var idleChanges = (new LogMessage[] { startIdle }).Concat(IdleChanges).Concat(new LogMessage[] { endIdle }).ToArray();
			
			// A length of two means only the start and end markers are present, so the idle block
			// is dropped when there were no idle changes.
			if (idleChanges.Length == 2)
				idleChanges = new LogMessage[0];

			LogMessage endMessage = new TextFeedbackLogMessage(CommonMessages.SDKLogMessageRuleExecutionBegin);
			LogMessage executionReport;

			// An exact zero gets the message without a time, avoiding a formatted "0" seconds.
			if (TotalExecutionTime.TotalSeconds.Equals(0.0))
				executionReport = new TextFeedbackLogMessage(string.Format(CommonMessages.SDKLogMessageRuleExecutionCompleteNoTime));
			else
			{
				char decimalSeparator = Common.Utilities.CultureUtility.GetDecimalSeparator()[0];
				// F29 shows the seconds in fixed notation rather than exponent form; trailing
				// zeros and then the separator are trimmed, so 1.25 becomes "1.25" and 2.0 becomes
				// "2".
				string chars = TotalExecutionTime.TotalSeconds.ToString("F29");

				string timeString = !chars.Contains(decimalSeparator) ? chars : chars.TrimEnd('0').TrimEnd(decimalSeparator);
				executionReport = new TextFeedbackLogMessage(string.Format(CommonMessages.SDKLogMessageRuleExecutionCompleteWithTotalSeconds, timeString));
			}

			var msgs = TextFeedbackMessages.Cast<LogMessage>().Concat(CollectionChanges).Concat(NotificationChanges).Concat(ValidationChanges)
				.Concat(ActivationChanges).Concat(RuleValueChanges).Concat(StateValueChanges).Concat(ErrorMessages).OrderBy(msg => msg.MessageId);

			// Final order: idle block, begin message, all messages sorted by MessageId, then the
			// completion report.
			return idleChanges.Concat(new LogMessage[] { endMessage }).Concat(msgs).Concat(new LogMessage[] { executionReport }).ToArray();
		}

		internal ExecutionTraceConsumer TraceConsumer { get; set; }

		internal Collection<LogMessage> IdleChanges
		{
			get { return new Collection<LogMessage>(_logConsumer.GetIdleCollectionChangeMessages().Cast<LogMessage>().Concat(_logConsumer.GetIdleValueChangeMessages()).Concat(_logConsumer.GetIdleTextFeedbackMessages()).OrderBy(msg => msg.MessageId)); }
		}

		internal RuleExecutionLog(Guid requestId, Guid sessionId)
		{
			_requestId = requestId;
			_sessionId = sessionId;

			// The lambda reads _logConsumer when first forced, so Initialize has to run before
			// Statistics is read.
			_stats = new Lazy<ExecutionStatistics>(() => new ExecutionStatistics(_logConsumer));
		}

		private string _ruleAppName;
		private long _cycleCount;
		private Guid _requestId;
		private Guid _sessionId;
		private DateTime _utcStart;
		private DateTime _utcEnd;
		private TimeSpan _totalExecutionTime;

		private ExecutionLogConsumer _logConsumer;
		private Lazy<LogMessage[]> _logMessages;
		private Lazy<ExecutionStatistics> _stats;

		private const string XmlSchemaNamespace = "http://www.schemas.example/XmlSchema/Schema";

		internal const string RuleSetTitle = "RuleSet detail:";
		internal const string RuleTitle = "Rule detail:";
		internal const string ActionTitle = "Action detail:";
		internal const string CalculatedFieldsTitle = "Calculated Fields detail:";
		internal const string DataOperationTitle = "Data Operations detail:";
		internal const string MethodOperationTitle = "Method Operations detail:";
		#endregion
	}
}
