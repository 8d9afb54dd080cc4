using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The settings of a list: its inline items, or the SQL query and columns it takes its items
	/// from.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ListSettings : RuleExceptionValue
	{
		private ListItemDefCollection _inlineListItems;
		private ListSourceType _listSourceType = ListSourceType.Inline;
		private string _sqlQueryName = "";
		private string _sqlQueryValueColumnName = "";
		private string _sqlQueryDisplayNameColumnName = "";
		private Guid _sourceListGuid;

		///<summary>
		///Class constructor.
		///</summary>
		public ListSettings()
		{
		}

		/// <summary>
		/// The items of an inline list.
		/// </summary>
		public ListItemDefCollection InlineListItems
		{
			get { return _inlineListItems ?? (_inlineListItems = new ListItemDefCollection(this)); }
			set
			{
				_inlineListItems = value;
				if (_inlineListItems != null)
					_inlineListItems._itemParent = this;
			}
		}

		public ListSourceType ListSourceType
		{
			get { return _listSourceType; }
			set { _listSourceType = value; }
		}

		public string SqlQueryName
		{
			get { return _sqlQueryName; }
			set { _sqlQueryName = value; }
		}

		public string SqlQueryValueColumnName
		{
			get { return _sqlQueryValueColumnName; }
			set { _sqlQueryValueColumnName = value; }
		}

		public string SqlQueryDisplayNameColumnName
		{
			get { return _sqlQueryDisplayNameColumnName; }
			set { _sqlQueryDisplayNameColumnName = value; }
		}

		/// <summary>
		/// Guid of the list this list was made from.
		/// </summary>
		public Guid SourceListGuid
		{
			get { return _sourceListGuid; }
			set { _sourceListGuid = value; }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Versions, Overrides, InlineListItems };
		}
	}
}
