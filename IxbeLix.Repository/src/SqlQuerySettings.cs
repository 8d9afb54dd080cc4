using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The settings of a SQL query: where it runs, its text, its parameters and what it returns.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlQuerySettings : RuleExceptionValue
	{
		internal const int CacheDurationDefaultSec = 300;

		private SqlQueryParmDefCollection _parameters;
		private CommandType _commandType = CommandType.Select;
		private CommandReturnType _commandReturnType = CommandReturnType.Rows;
		private string _databaseEndPointName = "";
		private SqlQuerySource _sqlQuerySource = SqlQuerySource.DatabaseEndPoint;
		private string _queryText = "";
		private int _cacheDuration = CacheDurationDefaultSec;
		private DataType _returnDataType = DataType.String;

		///<summary>
		///Class constructor.
		///</summary>
		public SqlQuerySettings()
		{
		}

		/// <summary>
		/// Parameters of the query.
		/// </summary>
		public SqlQueryParmDefCollection Parameters
		{
			get { return _parameters ?? (_parameters = new SqlQueryParmDefCollection(this)); }
			set
			{
				_parameters = value;
				if (_parameters != null)
					_parameters._itemParent = this;
			}
		}

		public CommandType CommandType
		{
			get { return _commandType; }
			set { _commandType = value; }
		}

		public CommandReturnType CommandReturnType
		{
			get { return _commandReturnType; }
			set { _commandReturnType = value; }
		}

		/// <summary>
		/// Name of the database end point the query runs against.
		/// </summary>
		public string DatabaseEndPointName
		{
			get { return _databaseEndPointName; }
			set { _databaseEndPointName = value; }
		}

		public SqlQuerySource SqlQuerySource
		{
			get { return _sqlQuerySource; }
			set { _sqlQuerySource = value; }
		}

		/// <summary>
		/// The SQL text of the query.
		/// </summary>
		public string QueryText
		{
			get { return _queryText; }
			set { _queryText = value; }
		}

		/// <summary>
		/// Cache duration in seconds (300 default).
		/// </summary>
		public int CacheDuration
		{
			get { return _cacheDuration; }
			set { _cacheDuration = value; }
		}

		/// <summary>
		/// Data type of the value a "select value" query returns.
		/// </summary>
		public DataType ReturnDataType
		{
			get { return _returnDataType; }
			set { _returnDataType = value; }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Versions, Overrides, Parameters };
		}
	}
}
