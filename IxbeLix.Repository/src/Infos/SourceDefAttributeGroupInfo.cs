/*
 * Stores a named group of name/value attribute infos for a source def. The group receives its
 * provider through SetInfoProvider, which then builds the attribute collection. That collection
 * takes its provider from the group, so the provider must be set first. Interface callers see the
 * attributes only through a cached read-only wrapper, which the collection drops whenever its
 * contents change and rebuilds on the next read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlySourceDefAttributeGroupInfoAttributesCollection : ReadOnlyInfoCollection<ISourceDefAttributeInfo>, ISourceDefAttributeGroupInfoAttributesCollection
	{
		internal ReadOnlySourceDefAttributeGroupInfoAttributesCollection(List<ISourceDefAttributeInfo> inner) : base(inner) {}
	}

	internal class SourceDefAttributeGroupInfoAttributesCollection : InfoCollection<SourceDefAttributeInfo, ISourceDefAttributeInfo>
	{
		private ReadOnlySourceDefAttributeGroupInfoAttributesCollection _readOnlyCopy;

		public SourceDefAttributeGroupInfo SourceDefAttributeGroupInfo { get; private set; }

		public SourceDefAttributeGroupInfoAttributesCollection(SourceDefAttributeGroupInfo parentInfo) : base(parentInfo.Provider, null)
		{
			SourceDefAttributeGroupInfo = parentInfo;
		}

		public ReadOnlySourceDefAttributeGroupInfoAttributesCollection ReadOnly { 
			get
			{
			    // The wrapper is built on the first read after a change and reused until the next
			    // change, so repeated reads of an unchanged collection return one instance.
			    return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlySourceDefAttributeGroupInfoAttributesCollection(ToReadOnlyList()));
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Update collection existence flags, for performience
			SourceDefAttributeGroupInfo.Attributes_HasMembers = true;
			// Clearing the cache makes the next ReadOnly read reflect this change. The flag above
			// is set on every change, and nothing shown here clears it.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	/// <summary>
	/// Allows for the saving and retieving of "Attribute" meta data for all authored aspects in a RuleRepositoryDef.
	/// </summary>
	[Info(typeof(ISourceDefAttributeGroupInfo))]
	internal class SourceDefAttributeGroupInfo : IRequiresInfoProvider, ISourceDefAttributeGroupInfo
	{
		protected IRuleAppInfoProvider _provider;
		private SourceDefAttributeGroupInfoAttributesCollection _attributes;
		
		protected virtual void Initialize()
		{
			// This runs only from SetInfoProvider, after _provider is assigned, because the
			// collection constructor reads Provider from this group. Until then, Attributes is
			// null.
			_attributes = new SourceDefAttributeGroupInfoAttributesCollection(this);
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		#region IRequiresInfoProvider Members
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}
		#endregion

		/// <summary>
		/// Gets the info provider.
		/// </summary>
		/// <value>The provider.</value>
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		/// <summary>
		/// Gets the id.
		/// </summary>
		/// <value>The id.</value>
		public int InfoId { get; set; }

		#region ISourceDefAttributeGroupInfo Members

		ISourceDefAttributeGroupInfoAttributesCollection ISourceDefAttributeGroupInfo.Attributes
		{
			get { return Attributes.ReadOnly; }
		}

		public string GroupName { get; set; }

		public SourceDefAttributeGroupInfoAttributesCollection Attributes
		{
			get { return _attributes; }
		}

		public bool Attributes_HasMembers { get; set; }

		#endregion
	}
}
