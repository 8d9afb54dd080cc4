using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	// ReSharper disable once InconsistentNaming
	internal partial class UpdateCollectionEvalInfo : EvalInfo {
	}

	internal class ReadOnlyUpdateCollectionEvalInfoActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IUpdateCollectionEvalInfoActionsCollection {
		internal ReadOnlyUpdateCollectionEvalInfoActionsCollection(List<IEvalInfo> inner) : base(inner) {
		}
	}

	internal class UpdateCollectionEvalInfoActionsCollection : InfoCollection<EvalInfo, IEvalInfo> {
		private ReadOnlyUpdateCollectionEvalInfoActionsCollection _readOnlyCopy;

		/// <summary>
		/// The parent must already have a provider, since the collection takes it from the parent.
		/// </summary>
		public UpdateCollectionEvalInfoActionsCollection(UpdateCollectionEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			UpdateCollectionEvalInfo = parentInfo;
		}

		public UpdateCollectionEvalInfo UpdateCollectionEvalInfo { get; private set; }

		/// <summary>
		/// Lazily cached read-only view, rebuilt after any change.
		/// </summary>
		public ReadOnlyUpdateCollectionEvalInfoActionsCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyUpdateCollectionEvalInfoActionsCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// Any change sets the parent's flag to true; nothing here resets it.
			UpdateCollectionEvalInfo.Actions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
