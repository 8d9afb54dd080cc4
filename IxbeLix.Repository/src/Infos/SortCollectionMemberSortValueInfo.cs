/*
 * Describes one sort key: a value evaluation, consumed per member, paired with a sort direction
 * and rendered as a SortValue function string.
 */
namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	// ReSharper disable once InconsistentNaming
	internal class SortCollectionMemberSortValueInfo : IRequiresInfoProvider, IInfo, ISortCollectionMemberSortValueInfo {
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize() {
		}
		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SortValueEval);
		}
		/// <summary>
		/// The provider is stored before Initialize runs, so overrides of that hook can rely on
		/// Provider being set.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider) {
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider => _provider;
		public int InfoId { get; set; }

		IEvalInfo ISortCollectionMemberSortValueInfo.SortValueEval => SortValueEval;
		
		public EvalInfo SortValueEval { get; set; }
		public CollectionSortDirection SortDirection { get; set; }
		
		public override string ToString() {
			return FunctionEvalInfo.RenderToFunctionString("SortValue", SortValueEval, SortDirection);
		}
	}
}
