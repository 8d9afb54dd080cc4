/*
 * Scope that wraps a bare data type. When the type is a container, name, template,
 * method-container, authored-entity, version-formula and logical-parent lookups are handed to its
 * ContainerInfo, and metadata functions evaluate against the current container. Otherwise lookups
 * come back empty, null or false, and version formulas fall back to the rule application's. For a
 * collection type, GetMemberContext steps one level down to the member type's own scope.
 */
using System.Collections.Generic;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    class DataTypeResultContext : ResultContext
    {
        readonly DataTypeInfo _dataTypeInfo;

        public DataTypeResultContext(DataTypeInfo dataTypeInfo)
        {
            _dataTypeInfo = dataTypeInfo;
        }

        /// <summary>
        /// Is&lt;T&gt; and To&lt;T&gt; therefore test and cast the data type itself.
        /// </summary>
        protected override IInfo InnerSchemaObject { get { return _dataTypeInfo; } }

        public override string FullName
        {
            get { return _dataTypeInfo.FullName; }
        }

        public override DataTypeInfo DataTypeInfo { get { return _dataTypeInfo; } }

        /// <summary>
        /// Example: a collection whose member type is a container yields that container type's
        /// scope, so BeginInnerCollectionMemberContext can resolve names inside a member. Any
        /// non-collection type yields null.
        /// </summary>
        public override ResultContext GetMemberContext()
        {
            if (_dataTypeInfo.IsCollection)
            {
                return _dataTypeInfo.ToCollectionInfo().MemberDataType.GetDataTypeResultContext();
            }

            return null;
        }

        public override ContainerInfo ExpectedCurrentContainerInfo
        {
            // This is a cast rather than an IsContainer test, so it is null whenever the data type
            // object is not a ContainerInfo.
            get { return this.DataTypeInfo as ContainerInfo; }
        }

        /// <summary>
        /// The iterator is lazy, so the container is asked only when the sequence is enumerated;
        /// checkList and matchingName are passed through unchanged.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            if (this.DataTypeInfo.IsContainer)
            {
                foreach (var resolvableNamePath in this.DataTypeInfo.ToContainerInfo().GetResolvableNames(checkList, localOnly, matchingName))
                    yield return resolvableNamePath;
            }
        }

        /// <summary>
        /// A non-container has no authored entity to reach, so path is null and the result is
        /// false.
        /// </summary>
        public override bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
        {
            if (this.DataTypeInfo.IsContainer)
                return this.DataTypeInfo.ToContainerInfo().TryGetPathToAuthoredEntity(checkList, out path);
            path = null;
            return false;
        }

        public override IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(InfoHashSet checkList)
        {
            if (this.DataTypeInfo.IsContainer)
            {
                foreach (var expressionTemplateInfo in this.DataTypeInfo.ToContainerInfo().GetResolvableExpressionTemplates(checkList))
                    yield return expressionTemplateInfo;
            }
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly)
        {
            if (this.DataTypeInfo.IsContainer)
            {
                foreach (var resolvableNamePath in this.DataTypeInfo.ToContainerInfo().GetResolvableInstanceMethodContainers(checkList, localOnly))
                    yield return resolvableNamePath;
            }
        }

        /// <summary>
        /// Non-container types have no formulas of their own, so the rule application's set is
        /// used.
        /// </summary>
        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            if (this.DataTypeInfo.IsContainer)
                return this.DataTypeInfo.ToContainerInfo().GetVersionSelectionFormulas(engine);
            return engine.RuleAppInfo.VersionSelectionFormulas;
        }

        public override bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
        {
            if (this.DataTypeInfo.IsContainer)
                return this.DataTypeInfo.ToContainerInfo().TryBuildEvalToLogicalParent(engine, out evalInfo);
            evalInfo = null;
            return false;
        }

        /// <summary>
        /// A container serves as its own metadata source; other types throw the same error as a
        /// data element context.
        /// </summary>
        public override EvalInfo BuildEvalToActiveContextAsMetaDataSource(BuildEngine engine)
        {
            if (_dataTypeInfo.IsContainer)
                return engine.BuildEvalToCurrentContainer(_dataTypeInfo.ToContainerInfo());
            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Context does not support meta data functions"));
        }
    }
}
