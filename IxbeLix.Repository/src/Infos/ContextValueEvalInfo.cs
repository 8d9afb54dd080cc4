/*
 * Models an expression that evaluates ValueArg within the context produced by ContextArg and
 * renders it as "context.value". It reports both sides as usages and unions the values they read.
 * GetEvalToTailContainerContext rebuilds the expression through the BuildEngine so that it ends at
 * the container holding the final value. CreateEvaluationDetailPairs turns the trace frames of one
 * evaluation into a detail tree: a single value node for classifications, otherwise a "." operator
 * node with one child per side.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    internal class ContextValueEvalInfo : EvalInfo, IContextValueEvalInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }


        /// <summary>
        /// After the base usages, the context side is recorded with the distinct ConsumesContext
        /// kind and the value side as an ordinary Consumes.
        /// </summary>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.ConsumesContext, ContextArg);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ValueArg);
        }

        #region Interface Properties

        IEvalInfo IContextValueEvalInfo.ContextArg
        {
            get { return this.ContextArg; }
        }

        IEvalInfo IContextValueEvalInfo.ValueArg
        {
            get { return this.ValueArg; }
        }
        #endregion

        #region Properties
        [EditorVisible(EditorVisibleType.Hidden)]
        public EvalInfo ContextArg { get; set; }

        [EditorVisible(EditorVisibleType.Hidden)]
        public EvalInfo ValueArg { get; set; }

        /// <summary>
        /// Stack values, and value references to a FieldInfo flagged IsSystemField, count as system
        /// fields; CreateEvaluationDetailPairs skips the child-frame lookup for them. A null info
        /// is neither kind, so it returns false.
        /// </summary>
        private static bool IsSystemField(EvalInfo info)
        {
            if (info is StackValueEvalInfo)
                return true;

            var vei = info as ValueEvalInfo;
            if ((vei != null) && (vei.ValueInfo is FieldInfo) && ((FieldInfo)vei.ValueInfo).IsSystemField)
            {
                // StackValueEvalInfo and FieldInfo reference from context value are how RepoModelProvider currently represents System Fields
                return true;
            }
            return false;
        }

        #endregion Propertes

        /// <summary>
        /// An unset side prints as "?", so an expression with only a context A reads
        /// "Context(A,?)".
        /// </summary>
        public override string DebugString
        {
            get { return String.Format("Context({0},{1})", this.ContextArg == null ? "?" : this.ContextArg.DebugString, this.ValueArg == null ? "?" : this.ValueArg.DebugString); }
        }

        public override IEnumerable<ValueInfo> GetValuesRead()
        {
            return EvalInfo.Union_EvalInfo_GetValuesRead(this.ContextArg, this.ValueArg);
        }

        #region Expression Syntax
        /// <summary>
        /// A context rendered as "Customer" and a value rendered as "Name" give "Customer.Name"; a
        /// missing side prints "?".
        /// </summary>
        public override string ExpressionSyntax
        {
            get { return String.Format("{0}.{1}", this.ContextArg == null ? "?" : this.ContextArg.ExpressionSyntax, this.ValueArg == null ? "?" : this.ValueArg.ExpressionSyntax); }
        }

        #endregion Expression Syntax
        /// <summary>
        /// When ValueArg is a plain value reference, the container is the context itself. Otherwise
        /// the tail is taken from the value side and wrapped in a new context over the same
        /// ContextArg. For A.(B.C), where B and C are values, the inner B.C yields B, so the result
        /// is A.B.
        /// </summary>
        public override EvalInfo GetEvalToTailContainerContext(BuildEngine engine)
        {
            if (this.ValueArg is ValueEvalInfo)
                return this.ContextArg;
            return engine.BuildEvalToContextValueEvalInfo(this.ContextArg, this.ValueArg.GetEvalToTailContainerContext(engine));
        }

        protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
        {
            // A classification value short-circuits: it yields a single Value node named by the
            // classification and carrying the argument frame's result, with no operator node or
            // children.
            if (ValueArg is ValueEvalInfo && ((ValueEvalInfo)ValueArg).ValueInfo.IsClassification)
            {
                return EvalDetailArg.Create(((ClassificationInfo)((ValueEvalInfo)ValueArg).ValueInfo).ClassificationName,
                    evalFunctionArgFrame.Result, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Value);
            }

            TraceEventEvaluationDetail result = EvalDetailArg.Create(".", ".", evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.ContextOperator);

            // The context child is found by matching a child frame's StateValueId to the context's
            // InfoId. If no child matches, the whole detail is Empty, whereas a missing value
            // child is only left out.
            if (!IsSystemField(this.ContextArg))
            {
                var contextArg = evalFunctionFrame.GetEvalFuncChildPairs().FirstOrDefault(pair => pair.EvaluateFunctionFrame.StateValueId == 
                    this.ContextArg.InfoId);
                if (contextArg == null)
                    return TraceEventEvaluationDetail.Empty;

                result.Add(GetEvaluationDetailPairs(infoResolver, contextArg.EvaluateFunctionArgumentFrame, sourceKey));
            }

            if (!IsSystemField(this.ValueArg))
            {
                var valueArg = evalFunctionFrame.GetEvalFuncChildPairs().FirstOrDefault(pair => pair.EvaluateFunctionFrame.StateValueId == 
                    this.ValueArg.InfoId);
                if (valueArg != null)
                {
                    result.Add(GetEvaluationDetailPairs(infoResolver, valueArg.EvaluateFunctionArgumentFrame, sourceKey));
                }
            }

            // If both sides were skipped, or the value was not found after a skipped context, a
            // lone operator node would be meaningless, so Empty is returned.
            if (result.ChildPairs.Count() == 0)
                return TraceEventEvaluationDetail.Empty;
            return result;
        }
    }
}
