using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A parameter of a value list taken from a query: either a fixed value, or passed through
	/// from the referencing field.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlValueListParameterDef : RuleRepositoryDefBase
	{
		private string _value;
		private bool _passthru;

		public SqlValueListParameterDef()
		{
		}

		public SqlValueListParameterDef(string name, string value)
			: base(name)
		{
			_value = value;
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

		/// <summary>
		/// Gets or sets whether the value is passed through from the value list reference.
		/// </summary>
		[XmlAttribute]
		public bool Passthru
		{
			get { return _passthru; }
			set
			{
				if (_passthru == value)
					return;
				_passthru = value;
				OnPropertyChanged("Passthru");
			}
		}
	}
}
