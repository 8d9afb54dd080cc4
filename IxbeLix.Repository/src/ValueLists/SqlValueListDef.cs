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
		[NonSerialized]
		private bool _sourceUnavailable;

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
		/// Gets whether the list can be read: its source data element exists in the rule
		/// application and reading it has not failed. Setting false marks the source as down
		/// (for example when its connection could not be opened); setting true clears that mark.
		/// </summary>
		[XmlIgnore]
		public bool IsAvailable
		{
			get
			{
				if (_sourceUnavailable)
					return false;
				RuleApplicationDef ruleApp = ThisRuleApp;
				return ruleApp != null && !string.IsNullOrEmpty(_sourceDataElementName)
					&& ruleApp.DataElementsRoot.FindDataElement(_sourceDataElementName) != null;
			}
			set { _sourceUnavailable = !value; }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Parameters };
		}
	}
}
