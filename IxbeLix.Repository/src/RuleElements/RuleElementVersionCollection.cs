/*
 * Holds the versions of a rule element as a typed collection over the repository base collection.
 * The indexer and Add cast to and from RuleElementVersion, and Copy builds a separate collection
 * of copies that keep their guids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="RuleElementVersion"/> definitions.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleElementVersionCollection : RuleRepositoryDefCollection, IEnumerable<RuleElementVersion>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RuleElementVersionCollection() { }

		/// <summary>
		/// RuleElementDef.Versions calls this with the element itself when it first creates the
		/// collection on read.
		/// </summary>
		internal RuleElementVersionCollection(IParent parent) : base(parent) { }

		public new RuleElementVersion this[int index]
		{
			get { return (RuleElementVersion)base[index]; }
			set { base[index] = value; }
		}

		public RuleElementVersion Add(RuleElementVersion value)
		{
			return (RuleElementVersion)base.Add(value);
		}

		/// <summary>
		/// Returns a collection without an owner holding copies (with the same guids) of the versions.
		/// </summary>
		public RuleElementVersionCollection Copy()
		{
			var copy = new RuleElementVersionCollection();
			// Each version is copied with CopyWithSameGuids, so each copy keeps the guids of its
			// original.
			foreach (RuleElementVersion version in this)
				copy.Add((RuleElementVersion)version.CopyWithSameGuids());
			return copy;
		}

		IEnumerator<RuleElementVersion> IEnumerable<RuleElementVersion>.GetEnumerator()
		{
			return new GenericEnumerator<RuleElementVersion>(this);
		}
	}
}
