/*
 * Holds a test's assertions, with a deep copy, an order-sensitive equivalence check against
 * another collection, and a lookup by Guid.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using System.Linq;

namespace IxbeLix.Repository.Regression
{
	[DebuggerDisplay("{GetType().Name}: Count = {Count}")]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public sealed class AssertionDefCollection
	: DefCollectionBase<AssertionDef>
	{
		protected override AssertionDef GetNullReturnValue()
		{
			return null;
		}

		public AssertionDefCollection()
		{
		}

		public AssertionDefCollection(AssertionDef[] members) : base(members)
		{

		}

		/// <summary>
		/// Each item is copied through AssertionDef.Clone, so the copies do not take the originals'
		/// Guids.
		/// </summary>
		internal AssertionDefCollection Clone()
		{
			var def = new AssertionDefCollection();

			foreach (AssertionDef item in this.Items)
				def.Items.Add(item.Clone());

			return def;
		}

		internal bool IsEquivalentTo(AssertionDefCollection def)
		{
			// Items are compared pairwise by position, so the same assertions in a different order
			// are not equivalent. Collections of different lengths are never equivalent.
			if (this.Items.Count == def.Items.Count)
			{
				var first = this.Items.ToArray();
				var count = this.Items.Count;
				var second = def.Items.ToArray();

				for (var i = 0; i < count; i++)
				{
					if (first[i].IsEquivalentTo(second[i]) == false)
						return false;
				}

				return true;
			}
			return false;
		}

		public bool TryGetAssertion(Guid assertionId, out AssertionDef assertion)
		{
			// Linear scan: the first item with the matching Guid is returned. On a miss, assertion
			// is set to null and false is returned.
			for (var i = 0; i < this.Count; i++)
			{
				if (this.Items[i].Guid == assertionId)
				{
					assertion = this.Items[i];
					return true;
				}
			}

			assertion = null;
			return false;
		}
	}
}
