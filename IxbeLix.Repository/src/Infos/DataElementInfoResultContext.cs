/*
 * Scope for the result of a data element: it reports the data element's full name, but its data
 * type is supplied separately, and it offers nothing to resolve against. Name, template and method
 * lookups come back empty, and there is no member context, container, authored-entity path or
 * logical parent. Version formulas come from the rule application, and metadata functions fail
 * with a BuildException.
 */
using IxbeLix.Repository.Infos.Builders;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    class DataElementInfoResultContext : ResultContext
    {
        readonly DataInfo _dataInfo;
        /// <summary>
        /// Supplied apart from the DataInfo; DataTypeInfo returns this value, not a type taken from
        /// the data element.
        /// </summary>
        readonly DataTypeInfo _resultDataType;

        public DataElementInfoResultContext(DataInfo dataInfo, DataTypeInfo resultDataType)
        {
            this._dataInfo = dataInfo;
            _resultDataType = resultDataType;
        }

        /// <summary>
        /// Is&lt;T&gt; and To&lt;T&gt; on this context therefore test and cast the DataInfo, not
        /// the result type.
        /// </summary>
        protected override IInfo InnerSchemaObject { get { return _dataInfo; } }

        public override string FullName
        {
            get { return _dataInfo.FullName; }
        }

        public DataInfo DataInfo { get { return _dataInfo; } }

        public override DataTypeInfo DataTypeInfo
        {
            get { return _resultDataType; }
        }

        /// <summary>
        /// Null here makes BeginInnerCollectionMemberContext throw, even when the result type is a
        /// collection.
        /// </summary>
        public override ResultContext GetMemberContext()
        {
            return null;
        }

        public override ContainerInfo ExpectedCurrentContainerInfo { get { return null; } }

        /// <summary>
        /// Yields nothing, so name resolution with this as the active scope finds candidates only
        /// in outer contexts or through the data element fallback.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            yield break;
        }

        public override bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
        {
            path = null;
            return false;
        }

        public override IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
        {
            yield break;
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
        {
            yield break;
        }

        /// <summary>
        /// There is no container to supply formulas, so the rule application's set is used.
        /// </summary>
        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            return engine.RuleAppInfo.VersionSelectionFormulas;
        }

        public override bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
        {
            evalInfo = null;
            return false;
        }

        /// <summary>
        /// Metadata functions need a container to evaluate against, and this context has none.
        /// </summary>
        public override EvalInfo BuildEvalToActiveContextAsMetaDataSource(BuildEngine engine)
        {
            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Context does not support meta data functions"));
        }
    }
}
