/*
 * Abstract base for infos that stand for a transformed source definition, holding its name, source
 * def link and optional parent so that derived types only supply an icon name. By default it adds
 * no build work and no usages. It reports itself as build-error owner through SourceDefGuid,
 * FullName and Name. It resolves version selection formulas by walking up its parent chain.
 */
using System;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime;

namespace IxbeLix.Repository.Infos
{
    internal abstract class TransformedSourceDefInfo : IRequiresInfoProvider, IInfo, Info, ITransformedSourceDefInfo, IDefInfo, IBuildableInfo, IBuildErrorOwner, IVisualDisplayInfo
    {
        protected IRuleAppInfoProvider _provider;
        protected abstract string GetVisualIconName();

        protected virtual void Initialize()
        {
        }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }

        /// <summary>
        /// Provider is stored before Initialize runs, so overrides can rely on it.
        /// </summary>
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            Initialize();
        }

        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }

        public int InfoId { get; set; }

        ISourceDefInfo ITransformedSourceDefInfo.SourceDefInfo
        {
            get { return SourceDefInfo; }
        }

        ITransformedSourceDefInfo ITransformedSourceDefInfo.ParentAssociatedSourceDefInfo
        {
            get { return ParentAssociatedSourceDefInfo; }
        }

        /// <summary>
        /// Guid.Empty when no SourceDefInfo has been set, and that is also what
        /// GetBuildErrorOwnerDefGuid reports.
        /// </summary>
        public Guid SourceDefGuid
        {
            get { return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty; }
        }

        void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
        {
            SourceDefInfo = sourceDefInfo;
        }

        public SourceDefInfo SourceDefInfo { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        public TransformedSourceDefInfo ParentAssociatedSourceDefInfo { get; set; }

        bool IVisualDisplayInfo.SupportsTraceEvaluationDetail { get { return false; } }

        string IVisualDisplayInfo.TreeIconName { get { return GetVisualIconName(); } }

        void IBuildableInfo.Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
        }

        Guid IBuildErrorOwner.GetBuildErrorOwnerDefGuid()
        {
            return SourceDefGuid;
        }

        string IBuildErrorOwner.GetBuildErrorOwnerFullName()
        {
            return FullName;
        }

        string IBuildErrorOwner.GetBuildErrorOwnerLocalName()
        {
            return Name;
        }

        /// <summary>
        /// Returns this info's override if set, otherwise asks each ParentAssociatedSourceDefInfo
        /// in turn, and returns null when no info in the chain has one. For example, with no
        /// override here but one on the parent, the parent's is returned.
        /// </summary>
        internal VersionSelectionFormulasInfo GetVersionSelectionFormulas()
        {
            if (OverriddenVersionDateExpressions != null) return OverriddenVersionDateExpressions;
            if (ParentAssociatedSourceDefInfo != null) return ParentAssociatedSourceDefInfo.GetVersionSelectionFormulas();
            return null;
        }
    }
}
