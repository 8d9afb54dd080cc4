/*
 * Holds one sort key of a sort action, made of the member expression text and its direction, and
 * compiles that key into a sort value on a SortCollectionEvalInfo. When the info provider is
 * attached, the provider is stored and then Initialize is called. Build is driven by
 * SortCollectionActionInfo.BuildEvalToSortCollection, which passes in the member context of the
 * collection being sorted.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Loaders;

namespace IxbeLix.Repository.Infos
{
    #region Interface

    internal partial interface ISortCollectionSortExpressionInfo : IInfo
    {
        string SourceExpression { get; }
    }

    #endregion Interface

    #region Info Object
    internal class SortCollectionSortExpressionInfo : IRequiresInfoProvider, ISortCollectionSortExpressionInfo
    {
        protected IRuleAppInfoProvider _provider = null;
        #region Info Object members
        protected virtual void Initialize()
        {
        }
        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
        }
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            _provider = provider;
            this.Initialize();
        }
        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }



        public int InfoId { get; set; }
        #endregion Info Object members

        #region Action Info Members
        public string SourceExpression { get; set; }
        public CollectionSortDirection SortDirection { get; set; }
        #endregion Action Info Members

        #region Info Object build members

        /// <summary>
        /// Adds a new sort value to the evaluation, copies the direction and compiles
        /// SourceExpression in the member context. Any BuildException raised here reaches the catch
        /// in SortCollectionActionInfo.Build.
        /// </summary>
        public void Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext memberContext, SortCollectionEvalInfo action)
        {
            var sortValue = action.SortValues.AddNew();
            sortValue.SortDirection = SortDirection;
            sortValue.SortValueEval = engine.BuildEvalInfo(taskFrame, memberContext, SourceExpression);
        }
        #endregion Info Object build members
    }
    #endregion Info Object
}
