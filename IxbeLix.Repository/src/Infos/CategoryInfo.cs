/*
 * A category that gathers info objects as its members. Setting the provider creates the member
 * collection, so Members stays null until SetInfoProvider has run. Member adds go through
 * EnsureMember, which keeps out duplicates. AppendInfoUsages reports every member to a usage
 * table, and callers that go through ICategoryInfo only see a read-only view of the members.
 */
using System;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class CategoryInfo : IRequiresInfoProvider, ICategoryInfo, IDefInfo, IVisualDisplayInfo
	{
		#region Protected Fields and Methods

		protected IRuleAppInfoProvider _provider;

		#endregion // Protected Fields and Methods

		#region Most Nested Partial methods



		protected virtual void Initialize()
		{
			_members = new CategoryInfoMembersCollection(this);
		}

		#endregion

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// Records one HasCategoryMember usage from this category to all of its current
			// members.
			infoUsageTable.AddUsage(this, InfoUsageType.HasCategoryMember, Members.Cast<IInfo>());
		}

		#region IRequiresInfoProvider Members

		/// <summary>
		/// Initialize runs on every call, so setting the provider again replaces the member
		/// collection with an empty one.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		#endregion

		#region ICategoryInfo Members

		ISourceDefInfo ICategoryInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		ICategoryInfoMembersCollection ICategoryInfo.Members
		{
			// Returns the lazily built read-only snapshot of the members, not the editable
			// collection.
			get { return Members.ReadOnly; }
		}

		#endregion

		#region IDefInfo Members

		public Guid SourceDefGuid
		{
			// Guid.Empty stands for "no source definition attached".
			get { return SourceDefInfo == null ? Guid.Empty : SourceDefInfo.SourceDefGuid; }
		}

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			this.SourceDefInfo = sourceDefInfo;
		}
		#endregion

		#region XMLInitialized Fields and Properties

		public SourceDefInfo SourceDefInfo { get; set; }

		public string CategoryName { get; set; }

		private CategoryInfoMembersCollection _members;
		public CategoryInfoMembersCollection Members
		{
			get { return _members; }
		}
		

		//XML-Initialized Flags 
		public bool Members_HasMembers { get; set; }
		#endregion

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail => false;

		string IVisualDisplayInfo.TreeIconName => "Categorize";

		IRuleApplicationInfo ICategoryInfo.RuleApplicationInfo
		{
			get { return _provider.RuleApplicationInfo; }
		}

		#region Public Methods

		/// <summary>
		/// A containment check comes before the add, so adding the same info twice leaves a single
		/// entry.
		/// </summary>
		public void EnsureMember(IInfo elementInfo)
		{
			if (Members.Contains(elementInfo))
			{
				return;
			}
			Members.Add(elementInfo);
		}

		#endregion // Public Methods

		public override string ToString()
		{
			return "Category:" + CategoryName;
		}
	}
}
