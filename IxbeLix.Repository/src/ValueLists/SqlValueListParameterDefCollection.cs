using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A collection of <see cref="SqlValueListParameterDef"/> parameters.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SqlValueListParameterDefCollection : RuleRepositoryDefCollection, IEnumerable<SqlValueListParameterDef>
	{
		/// <summary>
		/// Public only for XML serialization. Code should create the collection through the
		/// parent-taking constructor, so that items know their owner.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SqlValueListParameterDefCollection() { }

		internal SqlValueListParameterDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// The base item is cast on read; a stored item that is not a SqlValueListParameterDef
		/// raises InvalidCastException.
		/// </summary>
		public new SqlValueListParameterDef this[int index]
		{
			get { return (SqlValueListParameterDef)base[index]; }
			set { base[index] = value; }
		}

		public new SqlValueListParameterDef this[string name]
		{
			get { return (SqlValueListParameterDef)base[name]; }
			set { base[name] = value; }
		}

		public new SqlValueListParameterDef this[Guid guid]
		{
			get { return (SqlValueListParameterDef)base[guid]; }
			set { base[guid] = value; }
		}

		public SqlValueListParameterDef Add(SqlValueListParameterDef value)
		{
			return (SqlValueListParameterDef)base.Add(value);
		}

		/// <summary>
		/// Gives foreach typed parameters.
		/// </summary>
		IEnumerator<SqlValueListParameterDef> IEnumerable<SqlValueListParameterDef>.GetEnumerator()
		{
			return new GenericEnumerator<SqlValueListParameterDef>(this);
		}
	}
}
