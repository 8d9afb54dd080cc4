using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlySourceDefInfoLinkedInfosCollection : ReadOnlyInfoCollection<IInfo>, ISourceDefInfoLinkedInfosCollection
	{
		internal	ReadOnlySourceDefInfoLinkedInfosCollection(List<IInfo> inner) : base(inner) {}
	}

	internal class SourceDefInfoLinkedInfosCollection : InfoCollection<IInfo, IInfo>
	{
		private ReadOnlySourceDefInfoLinkedInfosCollection _readOnlyCopy;

		public SourceDefInfo SourceDefInfo { get; private set; }

		public SourceDefInfoLinkedInfosCollection(SourceDefInfo parentInfo) : base(parentInfo.Provider, null)
		{
			SourceDefInfo = parentInfo;
		}

		public ReadOnlySourceDefInfoLinkedInfosCollection ReadOnly { 
			get
			{
			    // Lazily built and cached; the change handler clears it so it is rebuilt after
			    // edits.
			    return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlySourceDefInfoLinkedInfosCollection(ToReadOnlyList()));
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Update collection existence flags, for performience
			SourceDefInfo.LinkedInfos_HasMembers = true;
			// Clearing the cache keeps the read-only view in step with the live collection.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ReadOnlySourceDefInfoAttributeGroupsCollection : ReadOnlyInfoCollection<ISourceDefAttributeGroupInfo>, ISourceDefInfoAttributeGroupsCollection
	{
		internal ReadOnlySourceDefInfoAttributeGroupsCollection(List<ISourceDefAttributeGroupInfo> inner) : base(inner) {}
	}

	internal class SourceDefInfoAttributeGroupsCollection : InfoCollection<SourceDefAttributeGroupInfo, ISourceDefAttributeGroupInfo>
	{
		private ReadOnlySourceDefInfoAttributeGroupsCollection _readOnlyCopy;

		public SourceDefInfo SourceDefInfo { get; private set; }

		public SourceDefInfoAttributeGroupsCollection(SourceDefInfo parentInfo) : base(parentInfo.Provider, null)
		{
			SourceDefInfo = parentInfo;
		}

		public ReadOnlySourceDefInfoAttributeGroupsCollection ReadOnly { 
			get
			{
			    return _readOnlyCopy ?? (_readOnlyCopy = new ReadOnlySourceDefInfoAttributeGroupsCollection(ToReadOnlyList()));
			}
		}
		
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			// Update collection existence flags, for performience
			SourceDefInfo.AttributeGroups_HasMembers = true;
			// Clearing the cache keeps the read-only view in step with the live collection.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	/// <summary>
	/// Represents metadata about a <see cref="RuleRepositoryDefBase"/>.  
	/// </summary>
	/// <remarks>The metadata is not the actual document, it is merely the metadata itself.</remarks>
	[Info(typeof(ISourceDefInfo))]
	internal class SourceDefInfo : IRequiresInfoProvider, ISourceDefInfo
	{
		protected IRuleAppInfoProvider _provider;
		private SourceDefInfoLinkedInfosCollection _linkedInfos;
		private SourceDefInfoAttributeGroupsCollection _attributeGroups;
		
		protected virtual void Initialize()
		{
			// Both collections read the provider, so they are created only after SetInfoProvider
			// assigns it.
			_linkedInfos = new SourceDefInfoLinkedInfosCollection(this);
			_attributeGroups = new SourceDefInfoAttributeGroupsCollection(this);
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		#region IRequiresInfoProvider Members
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			// Initialize must run after the provider is set, since the collections take it from
			// this info.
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

		#region ISourceDefInfo Members

		ISourceDefInfoAttributeGroupsCollection ISourceDefInfo.AttributeGroups
		{
			get { return AttributeGroups.ReadOnly; }
		}

		/// <summary>
		/// Gets or sets the GUID.
		/// </summary>
		/// <value>The GUID.</value>
		public Guid SourceDefGuid { get; set; }

		/// <summary>
		/// Gets the linked infos.
		/// </summary>
		/// <value>The linked infos.</value>
		public SourceDefInfoLinkedInfosCollection LinkedInfos
		{
			get { return _linkedInfos; }
		}

		public bool LinkedInfos_HasMembers { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }
		/// <summary>
		/// Gets or sets the full name.
		/// </summary>
		/// <value>The full name.</value>
		public string FullName { get; set; }
		/// <summary>
		/// Gets or sets the public revision.
		/// </summary>
		/// <value>The public revision.</value>
		public int PublicRevision { get; set; }
		/// <summary>
		/// Gets or sets the comments.
		/// </summary>
		/// <value>The comments.</value>
		public string Comments { get; set; }
		/// <summary>
		/// Gets or sets the name of the tree.
		/// </summary>
		/// <value>The name of the tree.</value>
		public string TreeName { get; set; }
		/// <summary>
		/// Gets or sets the icon name.
		/// </summary>
		/// <value>The name of the icon.</value>
		public string IconName { get; set; }
		/// <summary>
		/// Gets or sets the name of the authoring element.
		/// </summary>
		/// <value>The name of the authoring element.</value>
		public string AuthoringElementTypeName { get; set; }
		/// <summary>
		/// Gets or sets the categories.
		/// </summary>
		/// <value>The categories.</value>
		public string Categories { get; set; }

		public SourceDefInfoAttributeGroupsCollection AttributeGroups
		{
			get { return _attributeGroups; }
		}

		#endregion

		/// <summary>
		/// Set true on any change and never reset here, so it records that groups were changed, not
		/// that any remain.
		/// </summary>
		public bool AttributeGroups_HasMembers { get; set; }

		/// <summary>
		/// Gets the linked info.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public T GetLinkedInfo<T>() where T : Info
		{
			// Returns the first linked info of type T, or null when none matches; the cast is safe
			// because the predicate checks the type.
			return (T)LinkedInfos.FirstOrDefault(linkedInfo => linkedInfo is T);
		}

		/// <summary>
		/// Returns a <see cref="System.String" /> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return $"Def=>{FullName}";
		}
		
		public static class SourceDefLoader
		{
			public static SourceDefInfo CreateSourceDefInfo(InfoLoadEngine engine, RuleRepositoryDefBase def)
			{
				var sourceInfo = engine.RuleAppInfo.CreateSourceDefInfo(def.Guid);
				sourceInfo.Name = def.Name;
				RuleRepositoryDefBase containingDef;
				string result;
				// Uses the authoring element path when available, otherwise falls back to the
				// plain name, so FullName is always assigned.
				if (def.TryGetAuthoringElementPath(out result, out containingDef))
					sourceInfo.FullName = result;
				else
					sourceInfo.FullName = def.Name;
				sourceInfo.Comments = def.Comments;
				sourceInfo.AuthoringElementTypeName = def.AuthoringElementTypeName;
				// Without a containing rule app the tree name properties are not consulted and the
				// name is used.
				if (def.ThisRuleApp == null)
				{
					sourceInfo.TreeName = def.Name;
				}
				else
				{
					try
					{
						if (def.AuthoringUseNameForElementTreeName)
							sourceInfo.TreeName = def.Name;
						else
							sourceInfo.TreeName = def.AuthoringElementTreeName;
					}
					catch (Exception)
					{
						// Can happen when def has been deleted.
						sourceInfo.TreeName = def.Name;
					}
				}
				// Public revision is copied only when the def does not omit revisions; otherwise
				// it stays at its default of zero.
				if ((def.RevisionsAndGuidOmissionOmitted & RuleRepositoryDefBase.RevisionsAndGuidOmission.RevisionAndPublicRevision) == 0) 
					sourceInfo.PublicRevision = def.PublicRevision;

				LoadAssignedAttributes(sourceInfo, def);

				return sourceInfo;
			}

			private static void LoadAssignedAttributes(SourceDefInfo sourceInfo, RuleRepositoryDefBase def)
			{
				// Each attribute group becomes one new group info, and each key and value pair
				// inside it one attribute info; nothing is merged, so the info mirrors the def's
				// grouping.
				foreach (var kvp in def.Attributes)
				{
					var attributeGroupInfo = sourceInfo.AttributeGroups.AddNew();
					attributeGroupInfo.GroupName = kvp.Key.Name;
					foreach (var item in kvp.Collection)
					{
						var attributeInfo = attributeGroupInfo.Attributes.AddNew();
						attributeInfo.Name = item.Key;
						attributeInfo.Value = item.Value;
					}
				}
			}
		}

	}
}
