using System;
using System.Linq;

using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents one member of a <see cref="Collection"/>. The member is tied to the member
	/// context of its position, so the same container held at two positions gives two members.
	/// </summary>
	public abstract class CollectionMember : SchemaElement, ISchemaElementContainer, ITestableCollectionMember
	{
		private readonly Collection _parentCollection;
		/// <summary>
		/// Set by Initialize; assigning a new value re-points the member to the new context.
		/// </summary>
		private int _contextId;

		internal CollectionMember(Guid containerId, IInfo valueInfo, Collection parentCollection)
			: base(containerId, valueInfo, parentCollection.Context)
		{
			_parentCollection = parentCollection;
		}

		/// <summary>
		/// Binds the member to the collection member context with the given id.
		/// </summary>
		internal void Initialize(int contextId)
		{
			_contextId = contextId;
		}

		/// <summary>
		/// The state container held at this member's position.
		/// </summary>
		internal StateContainer MemberContainer
		{
			get { return Context.SessionState.GetContainer(_containerId); }
		}

		public abstract Collection<SchemaChildElement> GetSchemaElements();

		public abstract Collection<Field> Fields { get; }

		public abstract Collection<Collection> Collections { get; }

		/// <summary>
		/// Gets or sets the value of this member.
		/// </summary>
		public abstract ElementValue Value { get; set; }

		internal override Guid DefGuid
		{
			get { return ((IContainerInfo)Info).SourceDefGuid; }
		}

		internal override string ContextPropertiesKey
		{
			get { return ContainerId.ToString(); }
		}

		internal override Element GetChildElement(string name)
		{
			return GetSchemaElements().FirstOrDefault(element => element.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets the name of the member: the collection name followed by ".Member".
		/// </summary>
		public override string Name
		{
			get { return Parent.Name + ".Member"; }
		}

		/// <summary>
		/// Gets the collection this member belongs to.
		/// </summary>
		public override Element Parent
		{
			get { return _parentCollection; }
		}

		/// <summary>
		/// Gets the member's one-based index in the collection, or -1 when its context is no
		/// longer among the container's parents, for example after removal.
		/// </summary>
		public int CollectionMemberIndex
		{
			get
			{
				if (!IsConnectedToSession)
					throw new InvalidOperationException("This element is no longer valid in the session.");

				var matchingCtxt = MemberContainer.GetParentContexts().OfType<CollectionMemberContext>()
					.SingleOrDefault(ctxt => ctxt.Id == _contextId);

				return matchingCtxt != null ? matchingCtxt.OneBasedMemberIndex : -1;
			}
		}

		/// <summary>
		/// Gets the fully-qualified Element ID path for this member.
		/// </summary>
		public override string ElementId
		{
			get { return ElementIdentifier.FormatCollectionMemberPath(Parent.ElementId, CollectionMemberIndex); }
		}

		#region ITestableCollectionMember Members

		ITestableCollection ITestableCollectionMember.ParentCollection
		{
			get { return _parentCollection; }
		}

		Guid ITestableCollectionMember.ContainerId
		{
			get { return ContainerId; }
		}

		bool ITestableCollectionMember.SupportsRegressionTester
		{
			get { return true; }
		}

		#endregion
	}
}
