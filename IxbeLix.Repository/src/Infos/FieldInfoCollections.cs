using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Exceptions;
using IxbeLix.Repository.Data;
namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only view of the expressions run when a member is added to a collection field.
	/// </summary>
	internal class ReadOnlyFieldInfoOnCollectionMemberAddedCollection : ReadOnlyInfoCollection<IEvalInfo>, IFieldInfoOnCollectionMemberAddedCollection
	{
		internal ReadOnlyFieldInfoOnCollectionMemberAddedCollection(List<IEvalInfo> inner)
		 : base(inner)
		{
		}
	}
	/// <summary>
	/// Expressions run when a member is added to this collection field. Any change sets the field's
	/// flag and drops the cached view.
	/// </summary>
	internal class FieldInfoOnCollectionMemberAddedCollection : InfoCollection<EvalInfo, IEvalInfo>
	{
		public FieldInfo FieldInfo { get; private set; }

		public FieldInfoOnCollectionMemberAddedCollection(FieldInfo parentInfo)
		 : base(parentInfo.Provider)
		{
			this.FieldInfo = parentInfo;
		}

		private ReadOnlyFieldInfoOnCollectionMemberAddedCollection _readOnlyCopy = null;

		public ReadOnlyFieldInfoOnCollectionMemberAddedCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					// Snapshot of the current contents; it is cleared on every change so the next
					// read rebuilds it.
					_readOnlyCopy = new ReadOnlyFieldInfoOnCollectionMemberAddedCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			this.FieldInfo.OnCollectionMemberAdded_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Read-only view of a field's constraints.
	/// </summary>
	internal class ReadOnlyFieldInfoFieldConstraintsCollection : ReadOnlyInfoCollection<IFieldConstraintInfo>, IFieldInfoFieldConstraintsCollection
	{
		internal ReadOnlyFieldInfoFieldConstraintsCollection(List<IFieldConstraintInfo> inner)
		 : base(inner)
		{
		}
	}
	/// <summary>
	/// Constraints on this field. Any change sets FieldConstraints_HasMembers and drops the cached
	/// read-only view.
	/// </summary>
	internal class FieldInfoFieldConstraintsCollection : InfoCollection<FieldConstraintInfo, IFieldConstraintInfo>
	{
		public FieldInfo FieldInfo { get; private set; }

		public FieldInfoFieldConstraintsCollection(FieldInfo parentInfo)
		 : base(parentInfo.Provider)
		{
			this.FieldInfo = parentInfo;
		}

		private ReadOnlyFieldInfoFieldConstraintsCollection _readOnlyCopy = null;

		public ReadOnlyFieldInfoFieldConstraintsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyFieldInfoFieldConstraintsCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Set on any change, removals included, so it stays true even when the list has been
			// emptied.
			this.FieldInfo.FieldConstraints_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
