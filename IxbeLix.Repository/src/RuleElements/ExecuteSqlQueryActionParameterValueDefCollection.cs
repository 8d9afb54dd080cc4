using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="ExecuteSqlQueryActionParameterValueDef"/> values, the arguments of an executed SQL query.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteSqlQueryActionParameterValueDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteSqlQueryActionParameterValueDef>
	{
		/// <summary>
		/// Public only for the XML serializer. Code uses the constructor that takes the parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExecuteSqlQueryActionParameterValueDefCollection() { }

		internal ExecuteSqlQueryActionParameterValueDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// A direct cast throws InvalidCastException if the base collection holds another item
		/// type. A null item comes back as null.
		/// </summary>
		public new ExecuteSqlQueryActionParameterValueDef this[int index]
		{
			get { return (ExecuteSqlQueryActionParameterValueDef)base[index]; }
			set { base[index] = value; }
		}

		public new ExecuteSqlQueryActionParameterValueDef this[string name]
		{
			get { return (ExecuteSqlQueryActionParameterValueDef)base[name]; }
			set { base[name] = value; }
		}

		public new ExecuteSqlQueryActionParameterValueDef this[Guid guid]
		{
			get { return (ExecuteSqlQueryActionParameterValueDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ExecuteSqlQueryActionParameterValueDef Add(ExecuteSqlQueryActionParameterValueDef value)
		{
			return (ExecuteSqlQueryActionParameterValueDef)base.Add(value);
		}

		/// <summary>
		/// The explicit IEnumerable implementation lets LINQ and typed loops get
		/// ExecuteSqlQueryActionParameterValueDef items without a cast.
		/// </summary>
		IEnumerator<ExecuteSqlQueryActionParameterValueDef> IEnumerable<ExecuteSqlQueryActionParameterValueDef>.GetEnumerator()
		{
			return new GenericEnumerator<ExecuteSqlQueryActionParameterValueDef>(this);
		}
	}
}
