using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A parameter of a SQL query.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlQueryParmDef : RuleRepositoryDefBase
	{
		/// <summary>
		/// The direction of a SQL query parameter.
		/// </summary>
		public enum ParameterDirection
		{
			Input,
			InputOutput,
			Output,
			ReturnValue
		}

		private DataType _dataType;
		private ParameterDirection _sqlQueryParameterDirection = ParameterDirection.Input;

		public SqlQueryParmDef()
		{
		}

		public SqlQueryParmDef(string name, DataType dataType)
			: base(name)
		{
			_dataType = dataType;
		}

		/// <summary>
		/// Data type of the parameter.
		/// </summary>
		[XmlAttribute]
		public DataType DataType
		{
			get { return _dataType; }
			set { _dataType = value; }
		}

		/// <summary>
		/// Direction of the parameter (Input default).
		/// </summary>
		public ParameterDirection SQLQueryParameterDirection
		{
			get { return _sqlQueryParameterDirection; }
			set { _sqlQueryParameterDirection = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool SQLQueryParameterDirectionSpecified
		{
			get { return _sqlQueryParameterDirection != ParameterDirection.Input; }
			set { }
		}
	}
}
