/*
 * Loads, builds and traces one action value of a decision table action column. The Loader turns an
 * ActionValueDef into one of two kinds of action. A set-value action has its value text classified
 * and formatted into an expression. A rule-element action hands a renamed copy of its rule element
 * back through the caller's dictionaries for child logic loading. The column's Build drives Build
 * and passes in the compiled target eval. GenerateTraceEvent emits a SetValueAction event only for
 * set-value columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class DecisionTableActionInfo : IInfo, Info, IRequiresInfoProvider, IDecisionTableActionInfo, ITraceEventInfo
    {
        protected IRuleAppInfoProvider _provider;

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Provider is stored before Initialize runs, so overrides of Initialize can read it.
        /// </summary>
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            Initialize();
        }

        IDecisionTableActionColumnInfo IDecisionTableActionInfo.ColumnInfo
        {
            get { return ColumnInfo; }
        }

        IEvalInfo IDecisionTableActionInfo.SetValueActionValueEval
        {
            get { return SetValueActionValueEval; }
        }

        ILogicInfo IDecisionTableActionInfo.BLAction
        {
            get { return BLAction; }
        }

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        public int InfoId { get; set; }

        //Action
        public int ActionOrdinal { get; set; }

        //The ID from action value Def
        public Guid ActionSourceId { get; set; }

        //Column Relationship
        public DecisionTableActionColumnInfo ColumnInfo { get; set; }

        /// <summary>
        /// The Loader builds this from the column's ActionName, an underscore and the value's
        /// index, and also gives it to the copied rule element.
        /// </summary>
        public string Name { get; set; }

        public string DisplayName { get; set; }

        //SetValue Values
        public string SetValueSourceValueExpression { get; set; }

        //Cached Eval Info for the source value if it is a set value action
        public EvalInfo SetValueActionValueEval { get; set; }

        //BLAction if it is a boolean column
        public LogicInfo BLAction { get; set; }

        /// <summary>
        /// Called for each action from the column's Build, after the column has compiled its
        /// target, which arrives as targetEvalInfo. A rule-element action takes precedence: when
        /// BLAction is set, only it is built and the value expression is ignored.
        /// </summary>
        public void Build(BuildEngine engine, BuildTaskFrame taskFrame, DecisionTableInfo decisionTableInfo, EvalSchemaContext schemaContext, EvalInfo targetEvalInfo)
        {
            if (this.BLAction != null)
            {
                engine.BuildInfo(taskFrame, this.BLAction);
                return;
            }

            if (this.SetValueSourceValueExpression != null)
            {
                this.SetValueActionValueEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, decisionTableInfo, "Value",
                    schemaContext, this.SetValueSourceValueExpression);

                try
                {
                    // A target/value type mismatch arrives as a BuildException and is recorded as
                    // an authoring error on the decision table, so the build carries on.
                    engine.EnsureEvalTypesForSetValue(targetEvalInfo, SetValueActionValueEval);
                }
                catch (BuildException ex)
                {
                    engine.RecordAuthoringError(decisionTableInfo, null, ex);
                }
            }
        }

        /// <summary>
        /// Build fills SetValueActionValueEval only when BLAction is null, but both are passed here
        /// whichever is set.
        /// </summary>
        public void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, BLAction);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SetValueActionValueEval);
        }

        /// <summary>
        /// Shared by every set-value trace event. Target and Value each get an evaluation detail,
        /// and the Value callback copies its frame's result onto the parent event, so the event
        /// shows the assigned value.
        /// </summary>
        private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
        {
            new EvaluationDetailConfig(LogicInfoArgument.Target, EvaluationDetailType.Evaluation, "Target"),
            new EvaluationDetailConfig(LogicInfoArgument.Value, EvaluationDetailType.Evaluation, "Value",
                (parentTraceEvent, valueFrame) =>
                {
                    parentTraceEvent.Result = valueFrame.Result;
                })
        };

        /// <summary>
        /// Non-set-value columns produce no event of their own; their frame is returned as a
        /// passthrough set.
        /// </summary>
        public IEnumerable<TraceEventFrameSet> GenerateTraceEvent(
            int parentEventId,
            ITraceFrame frame,
            IInfoResolver infoResolver,
            Guid languageRuleDefId,
            Guid legacyDecisionTableDefId)
        {
            if (!this.ColumnInfo.IsSetValueAction)
            {
                return new[] { TraceEventFrameSet.Passthrough(frame) };
            }

            // StateIdentifier joins the state container key, the table's right-hand element id, a
            // slash and Name. For example, key K, element R and name SetValue_Discount_2 give
            // KR/SetValue_Discount_2.
            var traceEvent = new TraceEvent(parentEventId, frame, TraceActivityType.SetValueAction, false, null)
            {
                DisplayName = this.DisplayName,
                Context = infoResolver.ResolveAuthoringContext(this.ColumnInfo.DecisionTableInfo.LogicalParentContainer),
                StateIdentifier = frame.StateContainerKey + this.ColumnInfo.DecisionTableInfo.RightHandElementId + "/" + this.Name
            };

            return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, false, true, EvaluationDetailConfigs);
        }

        public static class Loader
        {
            /// <summary>
            /// Indexed by ExpressionNodeType value; only the integer and decimal literal entries
            /// are true.
            /// </summary>
            private static readonly bool[] _formulaExpressionNodeTypes;
            static Loader()
            {
                var expressionNodeTypeValues = System.Enum.GetValues(typeof(ExpressionNodeType));
                // Sized to the value at the last enum position plus one, relying on that value
                // being the largest so that every node type indexes inside the array.
                _formulaExpressionNodeTypes = new bool[(int)expressionNodeTypeValues.GetValue(expressionNodeTypeValues.Length - 1) + 1];//value at last index is the max
                _formulaExpressionNodeTypes[(int)ExpressionNodeType.LiteralInteger] = true;
                _formulaExpressionNodeTypes[(int)ExpressionNodeType.LiteralDecimal] = true;
            }

            /// <summary>
            /// True when the parsed root node is an integer or decimal literal. Nothing here
            /// catches parse exceptions; CreateSetValueSourceValueCalcDef handles them.
            /// </summary>
            private static bool IsIntegralExpression(CalcDef formula)
            {
                var expression = new Expression(formula.FormulaText);
                return _formulaExpressionNodeTypes[(int)expression.RootNode.NodeType];
            }
            public static DecisionTableActionInfo Load(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext,
                DecisionTableInfo.Loader.ActionColumn actionColumn,
                ActionValueDef actionValueDef, Dictionary<DecisionTableActionInfo, RuleElementDef> childLogicDefs,
                Dictionary<System.Guid, DecisionTableActionInfo> childLogicDefGuidToInfoLookup,
                int actionOrdinal)
            {
                DecisionTableActionInfo actionInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableActionInfo>();

                actionInfo.ActionOrdinal = actionOrdinal;
                actionInfo.ActionSourceId = actionValueDef.ValueID;
                actionInfo.ColumnInfo = actionColumn.ActionColumnInfo;

                // For example, a set-value column Discount with value index 2 gives
                // SetValue_Discount_2, and a column Approve that is not set-value gives Approve_2.
                actionInfo.Name = string.Format("{0}_{1}", actionColumn.ActionColumnInfo.ActionName, actionColumn.ActionValueIndex[actionValueDef.ValueID]);

                if (actionInfo.ColumnInfo.IsSetValueAction)
                {
                    // The raw token text is converted from invariant-culture form for the
                    // expression, and kept raw for the display name.
                    string value = actionValueDef.Tokens[Literals.Value];

                    var calcDef = CreateSetValueSourceValueCalcDef(DecisionTableDef.GetExpressionStringFromInvariantCulture(value));
                    actionInfo.SetValueSourceValueExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(calcDef);

                    actionInfo.DisplayName = SetValueActionDef.GetAuthoringContextName(actionColumn.ActionColumnInfo.ColumnName, value);

                    // Makes the column compile its target in Build; without this flag the column
                    // leaves SetValueActionTargetEval unset for its actions.
                    actionColumn.ActionColumnInfo.SetValueActionTargetIsConsumed = true;
                }
                else
                {
                    actionInfo.DisplayName = actionValueDef.DisplayText;

                    RuleElementDef ruleDef = actionValueDef.RuleElement;

                    if (ruleDef != null)
                    {
                        // Only the object returned by Copy is renamed; this method does not touch
                        // ruleDef.
                        var copyOfRuleElement = (RuleElementDef)ruleDef.Copy();
                        copyOfRuleElement.Name = actionInfo.Name;
                        // Indexer assignment, so a repeated key overwrites the earlier entry
                        // instead of throwing.
                        childLogicDefs[actionInfo] = copyOfRuleElement;
                        childLogicDefGuidToInfoLookup[copyOfRuleElement.Guid] = actionInfo;
                    }

                }
                return actionInfo;
            }

            /// <summary>
            /// Picks the parse format in this order. Text containing &lt;% uses Token. Otherwise,
            /// text with no space after trimming uses Formula when its root is an integer or
            /// decimal literal and Literal when it is not. Text with inner spaces, or whose parse
            /// throws, uses Token. For example, 42 gives Formula, a single non-numeric word gives
            /// Literal and Gold Member gives Token.
            /// </summary>
            internal static CalcDef CreateSetValueSourceValueCalcDef(string value)
            {
                CalcDef sourceValueCalcDef = new CalcDef
                {
                    FormulaText = value
                };

                //Determine if the text is formula or literal text
                if (value.IndexOf("<%", System.StringComparison.Ordinal) != -1)
                {
                    sourceValueCalcDef.FormulaParseFormat = FormulaParseFormat.Token;
                }
                else
                {
                    try
                    {
                        //We need to treat expressions differently because they need to be treated like ValueElement expressions,
                        //otherwise the evaluator will not determine the value correctly when there are multiple matching rows and the
                        //actions are not in the first column.
                        if (sourceValueCalcDef.FormulaText.Trim().IndexOf(' ') == -1)
                        {
                            // A single word is parsed as a formula when it is a numeric literal,
                            // otherwise it is taken as literal text.
                            sourceValueCalcDef.FormulaParseFormat = IsIntegralExpression(sourceValueCalcDef)
                                ? FormulaParseFormat.Formula
                                : FormulaParseFormat.Literal;
                        }
                        else
                        {
                            //If the formula has spaces it is likely literal text or a reference and needs to be evaluated as <%stuff%>
                            sourceValueCalcDef.FormulaParseFormat = FormulaParseFormat.Token;
                        }
                    }
                    catch
                    {
                        //Will throw an exception if the string cannot be converted to a <% %> expression.
                        //This may throw an exception in the Repository. Everything will work correctly on the server.
                        sourceValueCalcDef.FormulaParseFormat = FormulaParseFormat.Token;
                    }
                }
                return sourceValueCalcDef;
            }
        }
    }
}
