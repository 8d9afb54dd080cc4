/*
 * Builds notification actions that raise a message, possibly tied to a field, with an optional
 * companion action that retracts it. The loader copies the type and mode from the definition,
 * picks a message expression (falling back to the quoted info name) and turns each distinct token
 * expression in a tokenized message into a named value pair. Build compiles the message, each pair
 * and the associated field. When auto-retract is on, it also adds and builds a sibling retraction
 * action. The pair collection caches a read-only view for the interface and drops that cache on
 * any change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only wrapper handed out through the IFireNotificationActionInfo interface, so callers
	/// of the interface cannot change the pairs.
	/// </summary>
	internal class ReadOnlyFireNotificationActionInfoUserValuePairsCollection : ReadOnlyInfoCollection<INamedEvalValuePairInfo>, IFireNotificationActionInfoUserValuePairsCollection
	{
		internal ReadOnlyFireNotificationActionInfoUserValuePairsCollection(List<INamedEvalValuePairInfo> inner)
			: base(inner) { }
	}

	/// <summary>
	/// Holds a back-reference to its owning action so that changes can raise
	/// UserValuePairs_HasMembers on it.
	/// </summary>
	internal class FireNotificationActionInfoUserValuePairsCollection
		: InfoCollection<NamedEvalValuePairInfo, INamedEvalValuePairInfo>
	{
		public FireNotificationActionInfoUserValuePairsCollection(FireNotificationActionInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			this.FireNotificationActionInfo = parentInfo;
		}

		public FireNotificationActionInfo FireNotificationActionInfo
		{
			get;
			private set;
		}

		/// <summary>
		/// Built lazily on the first ReadOnly access and reused until the collection changes.
		/// </summary>
		private ReadOnlyFireNotificationActionInfoUserValuePairsCollection _readOnlyCopy;
		public ReadOnlyFireNotificationActionInfoUserValuePairsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyFireNotificationActionInfoUserValuePairsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		/// <summary>
		/// Any change, removals included, sets the flag to true and drops the cached view; nothing
		/// here ever sets the flag back to false.
		/// </summary>
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.FireNotificationActionInfo.UserValuePairs_HasMembers = true;
			_readOnlyCopy = null;

			base._onCollectionChanged(e);
		}
	}

	[SingletonLoader("IxbeLix.Repository.Infos.FireNotificationActionInfo+FireNotificationActionDefLoader", "LoadFireNotificationActionDef", typeof(FireNotificationActionDef))]
	internal class FireNotificationActionInfo : ActionInfo, IFireNotificationActionInfo, ISupportAutoRetract
	{
		/// <summary>
		/// Trace detail table for GenerateTraceEvent; only the Message entry has a callback, which
		/// copies the message frame's result onto the action's trace event.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
		{
			new EvaluationDetailConfig(LogicInfoArgument.NotificationMode, EvaluationDetailType.Attribute, TraceLiterals.NotificationMode),
			new EvaluationDetailConfig(LogicInfoArgument.NotificationType, EvaluationDetailType.Attribute, TraceLiterals.NotificationType),
			new EvaluationDetailConfig(LogicInfoArgument.Element, EvaluationDetailType.Attribute, TraceLiterals.Element),
			new EvaluationDetailConfig(LogicInfoArgument.Message, EvaluationDetailType.Evaluation, TraceLiterals.Message, (parentTraceEvent, messageFrame) => parentTraceEvent.Result = messageFrame.Result),
		};

		private FireNotificationActionInfoUserValuePairsCollection _userValuePairs;

		protected override void Initialize()
		{
			base.Initialize();
			// The collection is created here so that it exists before the loader adds pairs to it.
			this._userValuePairs = new FireNotificationActionInfoUserValuePairsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MessageEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, AssociatedFieldEvalInfo);
		}

		ILogicInfo IFireNotificationActionInfo.RetractionLogic
		{
			get { return this.RetractionLogic; }
		}

		IEvalInfo IFireNotificationActionInfo.MessageEvalInfo
		{
			get { return this.MessageEvalInfo; }
		}

		IEvalInfo IFireNotificationActionInfo.AssociatedFieldEvalInfo
		{
			get { return this.AssociatedFieldEvalInfo; }
		}

		IFireNotificationActionInfoUserValuePairsCollection IFireNotificationActionInfo.UserValuePairs
		{
			// The interface exposes the cached read-only view rather than the mutable collection.
			get { return this.UserValuePairs.ReadOnly; }
		}

		public bool IsMultiFire { get; set; }
		public NotificationType NotificationType { get; set; }

		public bool IsAutoRetractable { get; set; }
		public LogicInfo RetractionLogic { get; set; }

		public string MessageSourceExpression { get; set; }
		public EvalInfo MessageEvalInfo { get; set; }

		public EvalInfo AssociatedFieldEvalInfo { get; set; }
		public string AssociatedFieldSourceExpression { get; set; }

		public FireNotificationActionInfoUserValuePairsCollection UserValuePairs
		{
			get { return this._userValuePairs; }
		}

		public bool UserValuePairs_HasMembers { get; set; }

		/// <summary>
		/// Any type other than Warning or Error, including an unset one, gets the info icon.
		/// </summary>
		protected override string GetIconName()
		{
			switch (this.NotificationType)
			{
				case NotificationType.Warning: return "FireNotificationWarning";
				case NotificationType.Error: return "FireNotificationError";
				default: return "FireNotificationInfo";
			}
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			return base.GetLogicDebugItems().Union(new[]
			{
				new LogicDebugItem("IsMultiFire", this.IsMultiFire),
				new LogicDebugItem("NotificationType", this.NotificationType.ToString()),
				new LogicDebugItem("IsAutoRetractable", this.IsAutoRetractable),
				new LogicDebugItem("RetractionLogic", this.RetractionLogic),
				new LogicDebugItem("Message", this.MessageEvalInfo),
				new LogicDebugItem("AssociatedField", this.AssociatedFieldEvalInfo)
			});
		}

		ILogicInfo ISupportAutoRetract.RetractionLogic
		{
			get { return this.RetractionLogic; }
		}

		/// <summary>
		/// The action evaluates to a Boolean. Failures in the message, the pairs and the associated
		/// field are recorded as authoring errors, so Build carries on past them, and the
		/// retraction step runs last.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			this.DataType = engine.DataTypes.Boolean;

			this.FunctionId = FunctionIds.FireNotificationActionFunction;

			var evalSchemaContext = EvalSchemaContext.NewFromSource(this);
			this.MessageEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Message", evalSchemaContext, this.MessageSourceExpression);
			// Each pair's name holds the text of a token expression, and that text is compiled as
			// its value. Errors are recorded under "Message".
			foreach (var pair in this.UserValuePairs)
				pair.ValueEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Message", evalSchemaContext, pair.Name);

			// Multi-fire is rejected when the logical parent's children can own dependencies.
			if (IsMultiFire && LogicalParentContainer.ChildrenCanOwnDependencies)
			{
				engine.RecordAuthoringError(this, "IsMultiFire", AuthoringErrorMessages.Factory.AdhocErrorMessage("Multi fire notifications are not supported under optimized rulesets"));
			}

			// The expression must resolve to a field. Otherwise a BuildException is thrown and
			// caught just below, and AssociatedFieldEvalInfo stays unset.
			if (this.AssociatedFieldSourceExpression != null)
			{
				try
				{
					var associatedField = engine.BuildEvalInfo(taskFrame, this, AssociatedFieldSourceExpression);
					if (!associatedField.ResultContext.IsFieldInfo)
					{
						throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExpressionToAField(this.AssociatedFieldSourceExpression));
					}
					AssociatedFieldEvalInfo = engine.BuildEvalToElement(associatedField);
				}
				catch (BuildException ex)
				{
					engine.RecordAuthoringError(this, "AssociatedField", ex);
				}
			}

			if (!IsAutoRetractable)
			{
				return;
			}

			// The retraction action is added to the parent container as an always-active,
			// explicitly run Boolean value. For an action named "LowBalance" it is named
			// "Retract_LowBalance". It is built right away, so it is ready once this Build
			// returns.
			var retractValue = ParentContainer.Values.AddNew<RetractNotificationActionInfo>();
			retractValue.Name = "Retract_" + Name;
			retractValue.ExecutionModel = ExecutionModel.Explicit;
			retractValue.SourceFireNotificationActionInfo = this;
			retractValue.LogicDependencyRole = LogicDependencyRole.None;
			retractValue.DataType = engine.DataTypes.Boolean;
			retractValue.ActivationSetting = ActivationSetting.AlwaysActive;
			this.RetractionLogic = retractValue;
			engine.BuildInfo(taskFrame, this.RetractionLogic);
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// Unlike the XPath action, no value is passed to the trace event; its result comes
			// from the Message detail callback.
			var traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.FireNotificationAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);

			return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, false, true, EvaluationDetailConfigs);
		}
		/// <summary>
		/// Only the message argument is parsed with the alternative concatenation syntax.
		/// </summary>
		public override bool UsesAlternativeConcatSyntaxInArgument(IEvalInfo info)
		{
			return info == MessageEvalInfo;
		}

		internal class FireNotificationActionDefLoader
		{
			[ColumnLoaderMethod("NotificationMode")]
			public static FireNotificationActionInfo LoadFireNotificationActionDef(LogicDefLoadContext loadContext, FireNotificationActionDef noteDef)
			{
				// The info is added before any checks, so every definition yields an action.
				// Problems surface later, in Build.
				var info = loadContext.AddChildInfo<FireNotificationActionInfo>(noteDef);

				info.NotificationType = noteDef.NotificationType;
				info.IsMultiFire = noteDef.NotificationMode == NotificationMode.Multiple;

				var msgSourceExpr = noteDef.NotificationMessage?.BuildFormattedRuleFormula();
				if (!string.IsNullOrWhiteSpace(msgSourceExpr))
				{
					info.MessageSourceExpression = msgSourceExpr;
				}

				// A blank or missing message formula falls back to the info's own name as a quoted
				// literal, so MessageSourceExpression is never blank after loading.
				if (string.IsNullOrWhiteSpace(info.MessageSourceExpression))
				{
					info.MessageSourceExpression = EvalInfo.QuoteLiteral(info.Name);
				}

				if (!string.IsNullOrWhiteSpace(noteDef.FieldName))
				{
					info.AssociatedFieldSourceExpression = noteDef.FieldName;
				}

				// Each distinct <% %> expression of a tokenized message becomes a value pair named
				// by its text; Build gives it its evaluation.
				if (noteDef.NotificationMessage.FormulaParseFormat == FormulaParseFormat.Token)
				{
					// Distinct works on the captured text, so an expression that appears twice in
					// the message still yields only one pair.
					foreach (var expression in ExpressionParser.TokenizedExpressionPattern.Matches(noteDef.NotificationMessage.FormulaText).Cast<Match>().Select(token => token.Groups[1].Value).Distinct())
						info.UserValuePairs.AddNew().Name = expression;
				}

				// For multifire rules auto-retract is not supported
				info.IsAutoRetractable = loadContext.ChildrenCanAutoRetract && !info.IsMultiFire;

				return info;
			}
		}
		private static class TraceLiterals
		{
			public const string Message = "Message";
			public const string Element = "Element";
			public const string NotificationType = "Notification Type";
			public const string NotificationMode = "Notification Mode";
		}
	}
}
