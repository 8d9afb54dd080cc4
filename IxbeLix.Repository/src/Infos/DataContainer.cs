/*
 * Describes an expression that fetches a data container. The source is given either as a DataInfo
 * or as an expression naming it, with optional effective-date and created-date expressions for
 * version selection and a list of named pass-through parameters. The parameter collection keeps a
 * back-reference to its owner: any change marks the owner as having members and discards a cached
 * read-only snapshot, which the interface view rebuilds on the next read.
 * SetVersionDateEvalsFromContext fills in the date expressions from the version selection formulas
 * of the active schema context.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using IxbeLix.Repository.Infos.Builders;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the pass-through parameters, handed out through IDataContainerEvalInfo so
    /// callers cannot change the list.
    /// </summary>
    internal class ReadOnlyDataContainerEvalInfoPassThroughParametersCollection: ReadOnlyInfoCollection<INamedEvalValuePairInfo>, IDataContainerEvalInfoPassThroughParametersCollection
    {
        internal ReadOnlyDataContainerEvalInfoPassThroughParametersCollection(List<INamedEvalValuePairInfo> inner) : base(inner)
        {
        }
    }

    internal class DataContainerEvalInfoPassThroughParametersCollection : InfoCollection<NamedEvalValuePairInfo, INamedEvalValuePairInfo>
    {
        /// <summary>
        /// Cached snapshot for ReadOnly; null means it must be rebuilt on the next read.
        /// </summary>
        private ReadOnlyDataContainerEvalInfoPassThroughParametersCollection _readOnlyCopy;

        public DataContainerEvalInfo DataContainerEvalInfo { get; private set; }

        public DataContainerEvalInfoPassThroughParametersCollection(DataContainerEvalInfo parentInfo)
                    : base(parentInfo.Provider)
        {
            this.DataContainerEvalInfo = parentInfo;
        }

        /// <summary>
        /// Built lazily and reused until the next collection change resets the cache, so repeated
        /// reads without changes return the same instance.
        /// </summary>
        public ReadOnlyDataContainerEvalInfoPassThroughParametersCollection ReadOnly
        {
            get
            {
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDataContainerEvalInfoPassThroughParametersCollection(this.ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        /// <summary>
        /// Every change kind, including removal, sets the owner's flag to true; this handler never
        /// sets it back to false. The snapshot is dropped before listeners run, so a listener
        /// reading ReadOnly sees the new contents.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            this.DataContainerEvalInfo.PassThroughParameters_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }

    }

    internal class DataContainerEvalInfo : EvalInfo, IDataContainerEvalInfo
    {
        private DataContainerEvalInfoPassThroughParametersCollection _passThroughParameters;

        protected override void Initialize()
        {
            base.Initialize();
            // The collection exists only once Initialize has run, and its constructor reads this
            // info's Provider, so Provider must already be set at that point.
            _passThroughParameters = new DataContainerEvalInfoPassThroughParametersCollection(this);
        }

        /// <summary>
        /// Records as consumed the source, the source-name expression, both date expressions and
        /// every pass-through parameter.
        /// </summary>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.EffectiveDateEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.CreatedDateEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceNameEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, PassThroughParameters.Cast<IInfo>());
        }

        #region Interface Properites

        IDataInfo IDataContainerEvalInfo.SourceInfo
        {
            get { return this.SourceInfo; }
        }

        IEvalInfo IDataContainerEvalInfo.SourceNameEval
        {
            get { return this.SourceNameEval; }
        }

        IEvalInfo IDataContainerEvalInfo.EffectiveDateEval
        {
            get { return this.EffectiveDateEval; }
        }

        IEvalInfo IDataContainerEvalInfo.CreatedDateEval
        {
            get { return this.CreatedDateEval; }
        }

        IDataContainerEvalInfoPassThroughParametersCollection IDataContainerEvalInfo.PassThroughParameters
        {
            // Exposes the cached read-only snapshot rather than the mutable collection.
            get { return this.PassThroughParameters.ReadOnly; }
        }
        #endregion

        #region Properties

        [EditorVisible(EditorVisibleType.Hidden)]
        public DataInfo SourceInfo { get; set; }

        [EditorVisible(EditorVisibleType.Hidden)]
        public EvalInfo SourceNameEval { get; set; }

        public EvalInfo EffectiveDateEval { get; set; }

        public EvalInfo CreatedDateEval { get; set; }

        [EditorVisible(EditorVisibleType.Hidden)]
        public DataContainerEvalInfoPassThroughParametersCollection PassThroughParameters { get { return _passThroughParameters; } }

        public bool PassThroughParameters_HasMembers { get; set; }

        #endregion Propertes

        /// <summary>
        /// Returns early only when a known source reports that it needs no version dates; a source
        /// given by name alone always goes on to the formulas. Mode None leaves both dates as they
        /// were, UseEffectiveDates sets only EffectiveDateEval, and UseCreatedAndEffectiveDates
        /// sets both. Values set earlier are never cleared.
        /// </summary>
        internal void SetVersionDateEvalsFromContext(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext)
        {
            // Only include version date keys if there are multiple versions to consider.
            if (this.SourceInfo != null && this.SourceInfo.RequiresVersionDatesToResolve == false)
                return;
            VersionSelectionFormulasInfo formulas = schemaContext.ActiveContext.GetVersionSelectionFormulas(engine);
            switch(formulas.VersionSelectionMode)
            {
                case VersionSelectionMode.None:
                    break;
                case VersionSelectionMode.UseEffectiveDates:
                    this.EffectiveDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, formulas.EffectiveDateExpression);
                    break;
                case VersionSelectionMode.UseCreatedAndEffectiveDates:
                    this.EffectiveDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, formulas.EffectiveDateExpression);
                    this.CreatedDateEval = engine.BuildEvalInfo(taskFrame, schemaContext, formulas.CreatedDateExpression);
                    break;
            }
        }

        #region Expression Syntax

        /// <summary>
        /// Prefers the source's name, then the syntax of the name expression, and falls back to
        /// "?Data?" when neither is set.
        /// </summary>
        public override string ExpressionSyntax
        {
            get
            {
                if (this.SourceInfo != null)
                    return this.SourceInfo.Name;
                if (this.SourceNameEval != null)
                    return this.SourceNameEval.ExpressionSyntax;
                return "?Data?";
            }
        }

        /// <summary>
        /// A source S with effective date E prints "GetDataContainer(S,E)". When both a source and
        /// a name expression are set, their texts are joined with no separator.
        /// </summary>
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("GetDataContainer(");
            if (this.SourceInfo != null)
                result.Append(this.SourceInfo.ToString());
            if (this.SourceNameEval != null)
                result.Append(this.SourceNameEval.ToString());
            if (this.EffectiveDateEval != null)
                result.Append("," + this.EffectiveDateEval.ToString());
            if (this.CreatedDateEval != null)
                result.Append("," + this.CreatedDateEval.ToString());
            result.Append(")");
            return result.ToString();
        }

        #endregion Expression Syntax

        /// <summary>
        /// Emits a single Value node showing the container's syntax and the frame's result, with no
        /// child details.
        /// </summary>
        protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey)
        {
            return EvalDetailArg.Create(this.ExpressionSyntax, evalFunctionArgFrame.Result, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Value);
        }
    }
}
