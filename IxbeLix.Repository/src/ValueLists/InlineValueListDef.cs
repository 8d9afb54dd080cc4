using System;
using System.Linq;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A value list whose items are held in the rule application.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class InlineValueListDef : ValueListDef
	{
		private ValueListItemDefCollection _items;

		public InlineValueListDef()
		{
		}

		public InlineValueListDef(string name)
			: base(name)
		{
		}

		public override DataElementType DataElementType
		{
			get { return DataElementType.InlineValueList; }
		}

		public ValueListItemDefCollection Items
		{
			get { return _items ?? (_items = new ValueListItemDefCollection(this)); }
			set
			{
				_items = value;
				if (_items != null)
					_items._itemParent = this;
			}
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Items };
		}

		protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// An inserted or removed item, which no collection check finds, modifies the list; a
			// changed item is reported on its own.
			var editedList = editedDef as InlineValueListDef;
			return base.CheckForModified(editedDef, forSecurity)
				|| editedList != null && !Items.Select(item => item.Guid).SequenceEqual(editedList.Items.Select(item => item.Guid));
		}
	}
}
