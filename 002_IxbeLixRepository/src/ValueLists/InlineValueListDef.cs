using System;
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
	}
}
