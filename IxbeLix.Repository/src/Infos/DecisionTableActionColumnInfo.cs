using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Decisions;
using IxbeLix.Common;
using IxbeLix.Repository.DecisionTables;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// One action column of a decision table: either a set-value column assigning to a target, or a
    /// column of boolean logic actions.
    /// </summary>
    internal class DecisionTableActionColumnInfo : IInfo, Info, IRequiresInfoProvider, IDecisionTableActionColumnInfo
    {
        public static class Loader
        {
            public static DecisionTableActionColumnInfo Load(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, DecisionTableInfo decisionTableInfo, ActionDimensionDef actionDimensionDef, int columnId)
            {
                DecisionTableActionColumnInfo actionColumnInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableActionColumnInfo>();
                actionColumnInfo.ColumnId = columnId;
                actionColumnInfo.ColumnSourceId = actionDimensionDef.DimensionID;
                actionColumnInfo.DecisionTableInfo = decisionTableInfo;
                actionColumnInfo.ColumnName = actionDimensionDef.FieldName;
                actionColumnInfo.ColumnDisplayName = actionDimensionDef.DisplayName;
                // Columns that do not use language rules become set-value actions, and the field
                // name itself is the target expression.
                if (!actionDimensionDef.UseLanguageRules)
                {
                    actionColumnInfo.IsSetValueAction = true;
                    actionColumnInfo.SetValueTargetExpression = actionDimensionDef.FieldName;
                }

                return actionColumnInfo;
            }
        }

        protected IRuleAppInfoProvider _provider;

        protected virtual void Initialize()
        {
            // The actions collection reads Provider in its constructor, so it is created only
            // after the provider has been stored.
            _actions = new DecisionTableActionColumnInfoActionsCollection(this);
        }

        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            Initialize();
        }

        IDecisionTableInfo IDecisionTableActionColumnInfo.DecisionTableInfo
        {
            get { return DecisionTableInfo; }
        }

        IDecisionTableActionColumnInfoActionsCollection IDecisionTableActionColumnInfo.Actions
        {
            // Callers through the interface receive the cached read-only view, not the mutable
            // collection.
            get { return Actions.ReadOnly; }
        }

        IEvalInfo IDecisionTableActionColumnInfo.SetValueActionTargetEval
        {
            get { return SetValueActionTargetEval; }
        }

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        public int InfoId { get; set; }

        // Columns
        public int ColumnId { get; set; }

        public System.Guid ColumnSourceId { get; set; }

        public string ColumnName { get; set; }

        public string ColumnDisplayName { get; set; }

        public bool IsSetValueAction { get; set; }

        // Relationships
        public DecisionTableInfo DecisionTableInfo { get; set; }

        private DecisionTableActionColumnInfoActionsCollection _actions;

        public DecisionTableActionColumnInfoActionsCollection Actions
        {
            get { return _actions; }
        }

        public bool Actions_HasMembers { get; set; }

        // Other Info Set Value cached settings and helpers
        public string SetValueTargetExpression { get; set; }

        public EvalInfo SetValueActionTargetEval { get; set; }

        //If SetValueActionTargetIsConsumed is set to true then the next code block will parse the target and handle building the code.
        public bool SetValueActionTargetIsConsumed { get; set; }

        //The Action Name allows us to differentiate between SetValue Actions and Boolean Actions. When set, the SetValue Action Name parameter
        //will be the result of "SetValue_" + the ColumnName. If it is not a SetValue Action, then we use the plain ColumnName as the action name
        public string ActionName
        {
            get
            {
                // For example, a set-value column named Rate gives the action name SetValue_Rate;
                // a boolean column named Rate gives Rate.
                return IsSetValueAction ? "SetValue_" + ColumnName : ColumnName;
            }
        }

        public void Build(BuildEngine engine, BuildTaskFrame taskFrame, DecisionTableInfo decisionTableInfo, EvalSchemaContext schemaContext)
        {
            //Should only one time during build. This action only needs to be parsed out and compiled one time regardless of the amount of
            //SetValue Actions in each decision table action column, because the target is the same for each action (it is the ColumnSource attribute)
            //We need to build this before the actions are built because we check for building errors as part of building the actions.
            if (SetValueActionTargetIsConsumed)
            {
                // Built once per column, not per action, because every action in the column
                // assigns to the same target.
                this.SetValueActionTargetEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, decisionTableInfo, "Target",
                    schemaContext, this.SetValueTargetExpression);

                // On any target error the method returns before building the actions, so they are
                // left unbuilt with no value evals.
                if (SetValueActionTargetEval.HasAuthoringError) return;

                // The target must resolve to a value to be assignable; a computed result cannot be
                // the target of a set.
                if (!SetValueActionTargetEval.ResultContext.IsValueInfo)
                {
                    engine.RecordAuthoringError(decisionTableInfo, "Target", AuthoringErrorMessages.Factory.TargetExpressionDoesNotSupportAssignment(this.SetValueTargetExpression));
                    return;
                }

                var valueInfo = this.SetValueActionTargetEval.ResultContext.ToValueInfo();

                BuildErrorMessage authoringError;
                if (!valueInfo.SupportsAuthoredValueAssignment(decisionTableInfo, out authoringError))
                {
                    engine.RecordAuthoringError(decisionTableInfo, "Target", authoringError);
                    return;
                }

                // This error is recorded but the method does not return, so the actions are still
                // built.
                if (valueInfo.DataType.IsCollection && valueInfo.DataType.ToCollectionInfo().MapsToPrimitiveCollection)
                    engine.RecordAuthoringError(decisionTableInfo, "Target", 
                        AuthoringErrorMessages.Factory.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue());
            }

            // Actions receive the target eval, which stays null when no action in the column is a
            // set-value action.
            foreach (var action in Actions)
            {
                action.Build(engine, taskFrame, decisionTableInfo, schemaContext, this.SetValueActionTargetEval);
            }
        }

        public void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Actions);
            // The target is recorded as updated, not consumed, because set-value actions write to
            // it.
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, SetValueActionTargetEval);
        }
    }

}
