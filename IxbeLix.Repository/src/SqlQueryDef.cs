using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A SQL query data element; its settings, versions and overrides are held by <see cref="SqlQuerySettings"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlQueryDef : DataElementDef
	{
		private SqlQuerySettings _sqlQuerySettings = new SqlQuerySettings();

		/// <summary>
		/// SqlQueryDef must have parameterless constructor for xml repository serialization.
		/// </summary>
		public SqlQueryDef()
		{
			SqlQuerySettings.SetParent(this);
		}

		/// <summary>
		/// Creates a new instance of <see cref="SqlQueryDef"/> with the specified name.
		/// </summary>
		public SqlQueryDef(string name) : base(name)
		{
			SqlQuerySettings.SetParent(this);
		}

		/// <summary>
		/// Data element type.
		/// </summary>
		public override DataElementType DataElementType
		{
			get { return DataElementType.SqlQuery; }
		}

		/// <summary>
		/// Indicates whether this data element's source requires version dates to resolve properly under the event model.
		/// </summary>
		public override bool NeedsVersionDatesToResolve
		{
			get { return SqlQuerySettings.Versions.Count > 0; }
		}

		public SqlQuerySettings SqlQuerySettings
		{
			get { return _sqlQuerySettings; }
			set
			{
				_sqlQuerySettings = value;
				if (_sqlQuerySettings != null)
					_sqlQuerySettings.SetParent(this);
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return _sqlQuerySettings == null ? base.GetAllRootItems() : new RuleRepositoryDefBase[] { _sqlQuerySettings };
		}
	}
}
