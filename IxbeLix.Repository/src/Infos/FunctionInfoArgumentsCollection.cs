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
    internal class ReadOnlyFunctionEvalInfoArgumentsCollection : ReadOnlyInfoCollection<IEvalInfo>, IFunctionEvalInfoArgumentsCollection
    {
        internal ReadOnlyFunctionEvalInfoArgumentsCollection(List<IEvalInfo> inner)
            : base(inner)
        {
        }

        public IEvalInfo this[int index]
        {
            get { return _innerCollection[index]; }
        }
	}
	
	/// <summary>
	/// Holds a function node's arguments, with indexed access to both the live list and the cached
	/// read-only view.
	/// </summary>
	internal class FunctionEvalInfoArgumentsCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		private ReadOnlyFunctionEvalInfoArgumentsCollection _readOnlyCopy;

        public FunctionEvalInfo FunctionEvalInfo
		{
			get;
			private set;
		}
		
		public FunctionEvalInfoArgumentsCollection(FunctionEvalInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			FunctionEvalInfo = parentInfo;
		}

		public ReadOnlyFunctionEvalInfoArgumentsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					// The cached view is built from a snapshot, so it does not show changes made
					// after it was built until the cache is cleared.
					_readOnlyCopy = new ReadOnlyFunctionEvalInfoArgumentsCollection(ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Any change, removals included, sets Arguments_HasMembers on the parent and drops the
			// cached view.
			this.FunctionEvalInfo.Arguments_HasMembers = true;
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
        }

        /// <summary>
        /// Indexing reads the live member list directly, so an index out of range throws.
        /// </summary>
        public EvalInfo this[int index]
        {
            get { return _membersList[index]; }
        }
    }
}
