using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A value list whose items are read from a table or SQL query data element.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlValueListDef : ValueListDef
	{
		private string _sourceDataElementName;
		private string _valueColumnName;
		private string _displayNameColumnName;
		private SqlValueListParameterDefCollection _parameters;

		public SqlValueListDef()
		{
		}

		public SqlValueListDef(string name)
			: base(name)
		{
		}

		public override DataElementType DataElementType
		{
			get { return DataElementType.LinkedValueList; }
		}

		/// <summary>
		/// The name of the table or query the items come from.
		/// </summary>
		public string SourceDataElementName
		{
			get { return _sourceDataElementName; }
			set { _sourceDataElementName = value; }
		}

		public string ValueColumnName
		{
			get { return _valueColumnName; }
			set { _valueColumnName = value; }
		}

		public string DisplayNameColumnName
		{
			get { return _displayNameColumnName; }
			set { _displayNameColumnName = value; }
		}

		public SqlValueListParameterDefCollection Parameters
		{
			get { return _parameters ?? (_parameters = new SqlValueListParameterDefCollection(this)); }
			set
			{
				_parameters = value;
				if (_parameters != null)
					_parameters._itemParent = this;
			}
		}

		/// <summary>
		/// Gets whether the source data element exists in the rule application.
		/// </summary>
		[XmlIgnore]
		public bool IsAvailable
		{
			get
			{
				RuleApplicationDef ruleApp = ThisRuleApp;
				return ruleApp != null && !string.IsNullOrEmpty(_sourceDataElementName)
					&& ruleApp.DataElementsRoot.FindDataElement(_sourceDataElementName) != null;
			}
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Parameters };
		}
	}
}
