using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// An item of a value list: a value with a display name and a sort key.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ListItemDef : RuleRepositoryDefBase
	{
		private string _value = "";
		private string _displayName = "";
		private string _sortKey = "";

		public ListItemDef()
		{
		}

		/// <summary>
		/// Creates an item whose display name is its value.
		/// </summary>
		public ListItemDef(string value)
			: this(value, value)
		{
		}

		public ListItemDef(string value, string displayName)
		{
			_value = value;
			_displayName = displayName;
		}

		[XmlAttribute]
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}

		[XmlAttribute]
		public string DisplayName
		{
			get { return _displayName; }
			set { _displayName = value; }
		}

		[XmlAttribute]
		public string SortKey
		{
			get { return _sortKey; }
			set { _sortKey = value; }
		}
	}
}
