/*
 * Turns a map-data action definition into a buildable action that reads a string source expression
 * and writes the result to a target expression, carrying flags for casting errors, data-shape
 * errors and case-insensitive name matching. The nested loader runs first: it checks the
 * definition, collects every missing-input problem before giving up, then adds the info and copies
 * the settings onto it. Build then compiles the target and the source into evaluations, records
 * authoring errors, and stores each evaluation that gets past its stopping checks.
 * AppendInfoUsages reports the source as consumed and the target as updated, and
 * GenerateTraceEvent emits a map-data trace event.
 */
#region Using Directives

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;

#endregion

namespace IxbeLix.Repository.Infos
{
    internal class MapDataActionInfo : ActionInfo, IMapDataActionInfo
    {
		#region Constructors

		protected override void Initialize()
		{
			base.Initialize();
		}

		#endregion

		#region Info Support Methods

		/// <summary>
		/// Registers the source evaluation as consumed and the target evaluation as updated; either
		/// property is still null when Build returned before assigning it.
		/// </summary>
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceExpressionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetExpressionEval);
		}
		#endregion

		#region IMapDataActionInfo implementation

		IEvalInfo IMapDataActionInfo.SourceExpressionEval => SourceExpressionEval;
		IEvalInfo IMapDataActionInfo.TargetExpressionEval => TargetExpressionEval;

		/// <summary>
		/// Copied from the definition by the loader; Build does not read it and only requires the
		/// source to resolve to a string.
		/// </summary>
		public SourceDocumentDataType SourceType { get; set; }
        public string SourceExpression { get; set; }
        public EvalInfo SourceExpressionEval { get; set; }
        public string TargetExpression { get; set; }
        public EvalInfo TargetExpressionEval { get; set; }
        /// <summary>
        /// These three flags are copied from the definition by the loader and are not checked by
        /// Build.
        /// </summary>
        public bool IgnoreCastingErrors { get; set; }
        public bool IgnoreDataShapeErrors { get; set; }
        public bool UseCaseInsensitiveNameMatch { get; set; }
        #endregion

        #region Info Display Properties

        protected override string GetIconName()
			{ return "ExecuteWebService"; }

		#endregion

		#region Build and Check Support Methods
		/// <summary>
		/// Both expressions are built against one schema context taken from this action, target
		/// first. An error inside either expression returns at once, so a faulty target leaves the
		/// source unbuilt. A missing expression is only recorded, and the other expression is still
		/// checked. A BuildException from any step is caught and recorded against the action.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            try
            {
                base.Build(engine, taskFrame);

                DataType = engine.DataTypes.Boolean;
                FunctionId = FunctionIds.MapDataActionFunction;

                var contextForBuildingExpressions = EvalSchemaContext.NewFromSource(this);

                if (!string.IsNullOrEmpty(TargetExpression))
                {
                    var targetEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "TargetExpression", contextForBuildingExpressions, TargetExpression);
                    if (targetEval.HasAuthoringError)
                        return;
                    // A primitive target cannot receive mapped data, so this returns before
                    // TargetExpressionEval is assigned and before the source is built.
                    if (targetEval.ResultContext.DataTypeInfo.IsPrimitive)
                    {
                        // we need to write to a specific element of this provider, not just anything that that provider can provide at runtime - no attributes
                        engine.RecordAuthoringError(this, "TargetExpression", AuthoringErrorMessages.Factory.TargetExpressionDoesNotSupportAssignment(TargetExpression));
                        return;
                    }
                    var targetValueInfo = targetEval.ResultContext.ToValueInfo();
                    // ToValueInfo can give null here, in which case the primitive-collection check
                    // is skipped.
                    if (targetValueInfo != null && targetValueInfo.DataType.IsCollection)
                    {
                        var collectionInfo = targetValueInfo.DataType.ToCollectionInfo();
                        // This error does not return, so the target evaluation is still stored and
                        // the source is still built.
                        if (collectionInfo.MapsToPrimitiveCollection)
                        {
                            // SetValue does not support assigning to a primitive collection.
                            engine.RecordAuthoringError(this, "TargetExpression", AuthoringErrorMessages.Factory.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue());
                        }
                    }
                    TargetExpressionEval = targetEval;
                }
                else
                {
                    // we need to add a target expression!
                    engine.RecordAuthoringError(this, "TargetExpression", AuthoringErrorMessages.Factory.TargetExpressionIsRequired());
                }

                if (!string.IsNullOrEmpty(SourceExpression))
                {
                    var sourceEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "SourceExpression", contextForBuildingExpressions, SourceExpression);
                    if (sourceEval.HasAuthoringError)
                        return;

                    // the source expression must be a string expression - either XML or JSON, depending on the Source Type chosen.
                    if (!sourceEval.ResultDataType.IsString)
                    {
                        // A non-string source returns without storing SourceExpressionEval, while
                        // the target evaluation assigned above is kept.
                        engine.RecordAuthoringError(this, "SourceExpression", AuthoringErrorMessages.Factory.SourceMustResolveToDataType(IxbeLix.Repository.DataType.String.GetDisplayText()));
                        return;
                    }

                    SourceExpressionEval = sourceEval;
                }
                else
                {
                    // we need to add a source expression!
                    engine.RecordAuthoringError(this, "SourceExpression", AuthoringErrorMessages.Factory.SourceExpressionIsRequired());
                }
            }
            catch (BuildException ex)
            {
                // A null field name attaches the error to the action as a whole rather than to one
                // expression.
                engine.RecordAuthoringError(this, null, ex);
            }
        }

        #endregion

        #region GenerateTraceEvent
        
    	public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver,
			Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// Traced with the MapDataAction activity type; no evaluation detail configs are passed
			// to the helper.
			var mapDataTraceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.MapDataAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(mapDataTraceEvent, frame, infoResolver, languageRuleDefId, true, true);
		}

		#endregion

        internal class MapDataActionDefLoader
        {
            /// <summary>
            /// Each check clears precondition instead of returning, so a single load reports every
            /// problem together. For example, a missing name and a null target field are both
            /// recorded before the method exits. Only when all checks pass is a MapDataActionInfo
            /// added.
            /// </summary>
            public static void LoadMapDataActionDef(LogicDefLoadContext loadContext, MapDataActionDef actionDef)
            {
                var infoLoadEngine = loadContext.InfoLoadEngine;
                var precondition = true;

                if (!infoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
                    precondition = false;

                // A name is required.
                if (string.IsNullOrEmpty(actionDef.Name))
                {
                    infoLoadEngine.RecordAuthoringError(actionDef, "Name", AuthoringErrorMessages.Factory.NameIsRequired());
                    precondition = false;
                }

                // Only a null field is rejected here; the formula text inside a present field is
                // not inspected.
                if (actionDef.SourceField == null)
                {
                    infoLoadEngine.RecordAuthoringError(actionDef, "SourceField", AuthoringErrorMessages.Factory.SourceExpressionIsRequired());
                    precondition = false;
                }

                if (actionDef.TargetField == null)
                {
                    infoLoadEngine.RecordAuthoringError(actionDef, "TargetField", AuthoringErrorMessages.Factory.TargetExpressionIsRequired());
                    precondition = false;
                }

                if (!precondition)
                    return;

                // The info is added only after all checks pass, so a rejected definition leaves no
                // child behind.
                var mapDataActionInfo = loadContext.AddChildInfo<MapDataActionInfo>(actionDef);
                mapDataActionInfo.SourceType = actionDef.SourceDocumentDataType;
                mapDataActionInfo.SourceExpression = actionDef.SourceField.BuildFormattedRuleFormula();
                mapDataActionInfo.TargetExpression = actionDef.TargetField.BuildFormattedRuleFormula();
                mapDataActionInfo.IgnoreCastingErrors = actionDef.IgnoreCastingErrors;
                mapDataActionInfo.IgnoreDataShapeErrors = actionDef.IgnoreDataShapeErrors;
                mapDataActionInfo.UseCaseInsensitiveNameMatch = actionDef.UseCaseInsensitiveNameMatch;
            }
        }
    }
}
