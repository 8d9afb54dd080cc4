using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Linq;
using IxbeLix.Repository.Serialization.XmlSerializerApi;

namespace IxbeLix.Repository.Regression
{
	/// <summary>
	/// Implements a collection of <see cref="FolderDef"/> objects.
	/// Note that colletion classes don't have freestanding representations inside of reg xml, so no XmlElementAttribute usages are necessary.  The collection is composed of the XmlElementAttribute usages for the containing (parent) Defs.
	/// </summary>
	[DebuggerDisplay("{GetType().Name}: Count = {Count}")]
	[XmlTypeAttribute(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public sealed class FolderDefCollection : DefCollectionBase<FolderDef>
	{
		protected override FolderDef GetNullReturnValue() { return null; }

		public FolderDefCollection()
			: base() { }
		public FolderDefCollection(FolderDef[] members)
			: base(members) { }

		internal FolderDefCollection Clone()
		{
			// Each member is cloned rather than shared, so the copy can be changed without
			// touching this collection.
			FolderDefCollection clone = new FolderDefCollection();
			foreach (FolderDef item in this.Items)
				clone.Items.Add(item.Clone());
			return clone;
		}
		/// <summary>
		/// Equivalence is order-sensitive: the same folders in a different order compare as not
		/// equivalent.
		/// </summary>
		internal Boolean IsEquivalentTo(FolderDefCollection def)
		{
			// Unequal counts fail early; after this both arrays are known to have the same length.
			if (this.Items.Count != def.Items.Count)
				return false;

			FolderDef[] thisFolders = this.Items.ToArray();
			Int32 count = this.Items.Count;
			FolderDef[] otherFolders = def.Items.ToArray();

			for (Int32 i = 0; i < count; i++)
				if (thisFolders[i].IsEquivalentTo(otherFolders[i]) == false)
					return false;

			return true;
		}
	}
}
