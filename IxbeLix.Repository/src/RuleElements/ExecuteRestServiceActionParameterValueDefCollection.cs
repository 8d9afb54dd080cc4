using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="ExecuteRestServiceActionParameterValueDef"/> values, the inputs of a REST operation call.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteRestServiceActionParameterValueDefCollection : RuleRepositoryDefCollection, IEnumerable<ExecuteRestServiceActionParameterValueDef>
	{
		/// <summary>
		/// Public only for XmlSerializer; the parent-taking constructor sets ownership.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExecuteRestServiceActionParameterValueDefCollection() { }

		internal ExecuteRestServiceActionParameterValueDefCollection(IParent parent) : base(parent) { }

		public new ExecuteRestServiceActionParameterValueDef this[int index]
		{
			// The base result is cast, so a member of another type stored through the base
			// collection throws here.
			get { return (ExecuteRestServiceActionParameterValueDef)base[index]; }
			set { base[index] = value; }
		}

		public new ExecuteRestServiceActionParameterValueDef this[string name]
		{
			get { return (ExecuteRestServiceActionParameterValueDef)base[name]; }
			set { base[name] = value; }
		}

		public new ExecuteRestServiceActionParameterValueDef this[Guid guid]
		{
			get { return (ExecuteRestServiceActionParameterValueDef)base[guid]; }
			set { base[guid] = value; }
		}

		public ExecuteRestServiceActionParameterValueDef Add(ExecuteRestServiceActionParameterValueDef value)
		{
			return (ExecuteRestServiceActionParameterValueDef)base.Add(value);
		}

		/// <summary>
		/// Typed enumeration, so generic callers get ExecuteRestServiceActionParameterValueDef
		/// members without casts.
		/// </summary>
		IEnumerator<ExecuteRestServiceActionParameterValueDef> IEnumerable<ExecuteRestServiceActionParameterValueDef>.GetEnumerator()
		{
			return new GenericEnumerator<ExecuteRestServiceActionParameterValueDef>(this);
		}
	}
}
