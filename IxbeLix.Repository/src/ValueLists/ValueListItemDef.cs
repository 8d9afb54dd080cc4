using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// An item of an inline value list: a value with its display text, effective from a date.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ValueListItemDef : RuleRepositoryDefBase
	{
		private string _value;
		private string _displayText;
		private DateTime _effectiveDate;
		private DateTime _createdAsOfDate;

		public ValueListItemDef()
		{
		}

		/// <summary>
		/// Creates an item with no display text of its own.
		/// </summary>
		public ValueListItemDef(string value)
			: this(value, null)
		{
		}

		public ValueListItemDef(string value, string displayText)
		{
			_value = value;
			_displayText = displayText;
		}

		[XmlAttribute]
		public string Value
		{
			get { return _value; }
			set
			{
				if (_value == value)
					return;
				_value = value;
				OnPropertyChanged("Value");
			}
		}

		[XmlAttribute]
		public string DisplayText
		{
			get { return _displayText; }
			set
			{
				if (_displayText == value)
					return;
				_displayText = value;
				OnPropertyChanged("DisplayText");
			}
		}

		public DateTime EffectiveDate
		{
			get { return _effectiveDate; }
			set { _effectiveDate = value; }
		}

		public DateTime CreatedAsOfDate
		{
			get { return _createdAsOfDate; }
			set { _createdAsOfDate = value; }
		}
	}
}
