using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="CascadedReferenceDef"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CascadedReferenceDefCollection : RuleRepositoryDefCollection, IEnumerable<CascadedReferenceDef>
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor; it is hidden from the editor so
		/// code uses the constructor that takes a parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public CascadedReferenceDefCollection() { }

		internal CascadedReferenceDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// These indexers hide the base ones only to return the typed element. A stored item of
		/// another type makes the getter throw InvalidCastException.
		/// </summary>
		public new CascadedReferenceDef this[int index]
		{
			get { return (CascadedReferenceDef)base[index]; }
			set { base[index] = value; }
		}

		public new CascadedReferenceDef this[string name]
		{
			get { return (CascadedReferenceDef)base[name]; }
			set { base[name] = value; }
		}

		public new CascadedReferenceDef this[Guid guid]
		{
			get { return (CascadedReferenceDef)base[guid]; }
			set { base[guid] = value; }
		}

		public CascadedReferenceDef Add(CascadedReferenceDef value)
		{
			return (CascadedReferenceDef)base.Add(value);
		}

		/// <summary>
		/// Returns the implicit cascade, or null.
		/// </summary>
		public CascadedReferenceDef GetImplicitCascade()
		{
			// The first implicit cascade in collection order wins; a later one is never returned.
			foreach (CascadedReferenceDef cascade in this)
			{
				if (cascade.IsImplicit)
					return cascade;
			}
			return null;
		}

		IEnumerator<CascadedReferenceDef> IEnumerable<CascadedReferenceDef>.GetEnumerator()
		{
			return new GenericEnumerator<CascadedReferenceDef>(this);
		}
	}
}
