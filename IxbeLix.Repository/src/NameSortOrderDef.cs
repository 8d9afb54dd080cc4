using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A name to sort by, with the order to sort in.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class NameSortOrderDef : RuleRepositoryDefBase
	{
		private const SortOrder SortOrderDefault = SortOrder.Ascending;

		private SortOrder _sortOrder = SortOrderDefault;

		public NameSortOrderDef()
		{
		}

		public NameSortOrderDef(string name, SortOrder sortOrder)
			: base(name)
		{
			_sortOrder = sortOrder;
		}

		public SortOrder SortOrder
		{
			get { return _sortOrder; }
			set
			{
				if (_sortOrder == value)
					return;
				_sortOrder = value;
				OnPropertyChanged("SortOrder");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool SortOrderSpecified
		{
			get { return _sortOrder != SortOrderDefault; }
			set { }
		}

		/// <summary>
		/// Used to compare sort fields during change detection.
		/// </summary>
		internal string ToText()
		{
			return string.Format("Name: {0}, SortOrder: {1}", Name, SortOrder);
		}
	}
}
