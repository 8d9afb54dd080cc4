using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of <see cref="SqlQueryParmDef"/> definitions, the parameters of a SQL query.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlQueryParmDefCollection : RuleRepositoryDefCollection, IEnumerable<SqlQueryParmDef>
	{
		/// <summary>
		/// XmlSerializer requires a public parameterless constructor; this one is hidden from
		/// editor member lists.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlQueryParmDefCollection() { }

		internal SqlQueryParmDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// These indexers hide rather than override the base ones, so access through a base-typed
		/// reference skips them and gets uncast items.
		/// </summary>
		public new SqlQueryParmDef this[int index]
		{
			get { return (SqlQueryParmDef)base[index]; }
			set { base[index] = value; }
		}

		public new SqlQueryParmDef this[string name]
		{
			get { return (SqlQueryParmDef)base[name]; }
			set { base[name] = value; }
		}

		public new SqlQueryParmDef this[Guid guid]
		{
			get { return (SqlQueryParmDef)base[guid]; }
			set { base[guid] = value; }
		}

		public SqlQueryParmDef Add(SqlQueryParmDef value)
		{
			return (SqlQueryParmDef)base.Add(value);
		}

		IEnumerator<SqlQueryParmDef> IEnumerable<SqlQueryParmDef>.GetEnumerator()
		{
			return new GenericEnumerator<SqlQueryParmDef>(this);
		}
	}
}
