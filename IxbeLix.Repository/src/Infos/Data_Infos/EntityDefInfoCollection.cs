using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="EntityDefInfo"/> imported schema entities.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class EntityDefInfoCollection : RuleRepositoryDefCollection, IEnumerable<EntityDefInfo>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EntityDefInfoCollection() { }

		internal EntityDefInfoCollection(IParent parent) : base(parent) { }

		public new EntityDefInfo this[int index]
		{
			get { return (EntityDefInfo)base[index]; }
			set { base[index] = value; }
		}

		public new EntityDefInfo this[string name]
		{
			get { return (EntityDefInfo)base[name]; }
			set { base[name] = value; }
		}

		public EntityDefInfo Add(EntityDefInfo value)
		{
			return (EntityDefInfo)base.Add(value);
		}

		/// <summary>
		/// True when an entity of the given name is in the collection.
		/// </summary>
		public bool Contains(string name)
		{
			return this[name] != null;
		}

		IEnumerator<EntityDefInfo> IEnumerable<EntityDefInfo>.GetEnumerator()
		{
			return new GenericEnumerator<EntityDefInfo>(this);
		}
	}
}
