using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The inputs of a REST operation.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RestOperationInputParameterDefCollection : RuleRepositoryDefCollection, IEnumerable<RestOperationInputParameterDef>
	{
		/// <summary>
		/// Needed by XmlSerializer, which creates the collection before filling it; code should use
		/// the constructor taking a parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public RestOperationInputParameterDefCollection() { }

		internal RestOperationInputParameterDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// These indexers only narrow the base indexers by a cast; lookup by index, name or Guid is
		/// done by the base.
		/// </summary>
		public new RestOperationInputParameterDef this[int index]
		{
			get { return (RestOperationInputParameterDef)base[index]; }
			set { base[index] = value; }
		}

		public new RestOperationInputParameterDef this[string name]
		{
			get { return (RestOperationInputParameterDef)base[name]; }
			set { base[name] = value; }
		}

		public new RestOperationInputParameterDef this[Guid guid]
		{
			get { return (RestOperationInputParameterDef)base[guid]; }
			set { base[guid] = value; }
		}

		public RestOperationInputParameterDef Add(RestOperationInputParameterDef value)
		{
			return (RestOperationInputParameterDef)base.Add(value);
		}

		/// <summary>
		/// Typed enumeration for generic callers; each member is returned as
		/// RestOperationInputParameterDef.
		/// </summary>
		IEnumerator<RestOperationInputParameterDef> IEnumerable<RestOperationInputParameterDef>.GetEnumerator()
		{
			return new GenericEnumerator<RestOperationInputParameterDef>(this);
		}
	}
}
