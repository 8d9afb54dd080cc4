using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A collection of data elements, see <see cref="DataElementDef"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DataElementDefCollection : RuleRepositoryDefCollection, IEnumerable<DataElementDef>
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DataElementDefCollection() { }

		internal DataElementDefCollection(IParent parent) : base(parent) { }

		public new DataElementDef this[int index]
		{
			get { return (DataElementDef)base[index]; }
			set { base[index] = value; }
		}

		public new DataElementDef this[string name]
		{
			get { return (DataElementDef)base[name]; }
			set { base[name] = value; }
		}

		public new DataElementDef this[Guid guid]
		{
			get { return (DataElementDef)base[guid]; }
			set { base[guid] = value; }
		}

		public DataElementDef Add(DataElementDef value)
		{
			return (DataElementDef)base.Add(value);
		}

		/// <summary>
		/// Tells whether a data element directly in this collection has the given name.
		/// </summary>
		public bool Contains(string elementName)
		{
			foreach (DataElementDef current in this)
			{
				if (current.Name == elementName)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Finds the data element with the given name in this collection or, depth first, in its
		/// data folders; null when there is none.
		/// </summary>
		public DataElementDef FindElement(string elementName)
		{
			foreach (DataElementDef current in this)
			{
				if (current.Name == elementName)
					return current;
			}
			foreach (DataElementDef current in this)
			{
				var folder = current as DataFolderDef;
				DataElementDef found = folder?.DataElements.FindElement(elementName);
				if (found != null)
					return found;
			}
			return null;
		}

		IEnumerator<DataElementDef> IEnumerable<DataElementDef>.GetEnumerator()
		{
			return new GenericEnumerator<DataElementDef>(this);
		}
	}
}
