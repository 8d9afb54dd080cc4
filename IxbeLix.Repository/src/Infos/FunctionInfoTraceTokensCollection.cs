using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// This class exists to override the instantiation of the InfoCollection class to 
	/// simultaneously deal with notifications and trick the compiler into thinking this
	/// is a CLS-style property as opposed to being handled as a regular collection property,
	/// which doesn't have any qualms about 'virtualized' collections being null.
	/// </summary>
	internal class ReadOnlyFunctionEvalInfoTraceTokensCollection : ReadOnlyInfoCollection<ITraceTokenInfo>, IFunctionEvalInfoTraceTokensCollection
	{
		internal ReadOnlyFunctionEvalInfoTraceTokensCollection(List<ITraceTokenInfo> inner)
			: base(inner)
		{
		}
	}
	
	/// <summary>
	/// Holds a function node's trace tokens; every change sets TraceTokens_HasMembers on the parent
	/// and drops the cached read-only view.
	/// </summary>
	internal class FunctionEvalInfoTraceTokensCollection : InfoCollection<TraceTokenInfo, ITraceTokenInfo>
	{
		private ReadOnlyFunctionEvalInfoTraceTokensCollection _readOnlyCopy;

        public FunctionEvalInfo FunctionEvalInfo
		{
			get;
			private set;
		}
		
		public FunctionEvalInfoTraceTokensCollection(FunctionEvalInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			FunctionEvalInfo = parentInfo;
		}

		public ReadOnlyFunctionEvalInfoTraceTokensCollection ReadOnly
		{
			get
			{
				// The snapshot is rebuilt lazily after a change, so a view obtained earlier keeps
				// showing the old contents.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyFunctionEvalInfoTraceTokensCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// The flag is set even by a removal, so it records that a change happened, not whether
			// items are present.
			this.FunctionEvalInfo.TraceTokens_HasMembers = true;
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
