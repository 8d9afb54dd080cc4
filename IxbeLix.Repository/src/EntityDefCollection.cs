using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="EntityDef"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class EntityDefCollection : RuleRepositoryDefCollection, IEnumerable<EntityDef>
	{
		/// <summary>
		/// This public constructor creates a collection with no parent and is hidden from editor
		/// completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EntityDefCollection() { }

		internal EntityDefCollection(IParent parent) : base(parent) { }

		public new EntityDef this[int index]
		{
			// Each typed indexer casts what the base returns, so a stored item of another type
			// throws here.
			get { return (EntityDef)base[index]; }
			set { base[index] = value; }
		}

		public new EntityDef this[string name]
		{
			get { return (EntityDef)base[name]; }
			set { base[name] = value; }
		}

		public new EntityDef this[Guid guid]
		{
			get { return (EntityDef)base[guid]; }
			set { base[guid] = value; }
		}

		public EntityDef Add(EntityDef value)
		{
			return (EntityDef)base.Add(value);
		}

		IEnumerator<EntityDef> IEnumerable<EntityDef>.GetEnumerator()
		{
			// Enumerates the same items as the base collection, typed as EntityDef.
			return new GenericEnumerator<EntityDef>(this);
		}
	}
}
