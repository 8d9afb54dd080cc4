/*
 * Describes sorting a target collection by a list of sort values, each pairing a value evaluation
 * with a direction. Its usages mark the target as updated and each sort value as consumed. The
 * owned sort value collection sets SortValues_HasMembers and drops its cached read-only snapshot
 * on every change. That snapshot is what the interface exposes. No trace evaluation is provided
 * for this step.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	// ReSharper disable once InconsistentNaming
	internal class SortCollectionEvalInfo : EvalInfo, ISortCollectionEvalInfo {
		private SortCollectionEvalInfoSortValuesCollection _sortValues;
		
		protected override void Initialize() {
			base.Initialize();
			// The collection is built with this info's Provider, and SortValues is null until
			// Initialize has run.
			_sortValues = new SortCollectionEvalInfoSortValuesCollection(this);
		}
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SortValues.Cast<IInfo>());
		}
		
		IEvalInfo ISortCollectionEvalInfo.TargetCollectionEval => TargetCollectionEval;
		ISortCollectionEvalInfoSortValuesCollection ISortCollectionEvalInfo.SortValues => SortValues.ReadOnly;

		public EvalInfo TargetCollectionEval { get; set; }
		public SortCollectionEvalInfoSortValuesCollection SortValues => _sortValues;
		public bool SortValues_HasMembers { get; set; }

		public override string ExpressionSyntax {
			get {
				// A missing target still renders the prefix, as "Target:" with nothing after it.
				var target = "Target:" + TargetCollectionEval?.ToString();
				var sortValues = FunctionEvalInfo.RenderToFunctionString("SortValues", SortValues);
				return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, target, sortValues);
			}
		}
	}

	internal class ReadOnlySortCollectionEvalInfoSortValuesCollection : ReadOnlyInfoCollection<ISortCollectionMemberSortValueInfo>, ISortCollectionEvalInfoSortValuesCollection {
		internal ReadOnlySortCollectionEvalInfoSortValuesCollection(List<ISortCollectionMemberSortValueInfo> inner) : base(inner) {
		}
	}

	internal class SortCollectionEvalInfoSortValuesCollection : InfoCollection<SortCollectionMemberSortValueInfo, ISortCollectionMemberSortValueInfo> {
		private ReadOnlySortCollectionEvalInfoSortValuesCollection _readOnlyCopy;

		public SortCollectionEvalInfoSortValuesCollection(SortCollectionEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			SortCollectionEvalInfo = parentInfo;
		}

		public SortCollectionEvalInfo SortCollectionEvalInfo { get; private set; }

		public ReadOnlySortCollectionEvalInfoSortValuesCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlySortCollectionEvalInfoSortValuesCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// The flag is only ever set to true here, even when the change empties the collection.
			SortCollectionEvalInfo.SortValues_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
