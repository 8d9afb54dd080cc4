using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A typed collection of rule definitions of type <typeparamref name="T"/>.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DefCollection<T> : RuleRepositoryDefCollection, IEnumerable<T>, IAttributeSerializable
		where T : RuleRepositoryDefBase
	{
		/// <summary>
		/// Creates a collection without an owner.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DefCollection() { }

		/// <summary>
		/// Creates a collection owned by <paramref name="parent"/>.
		/// </summary>
		public DefCollection(IParent parent) : base(parent) { }

		public new T this[int index]
		{
			get { return (T)base[index]; }
			set { base[index] = value; }
		}

		public new T this[string name]
		{
			get { return (T)base[name]; }
			set { base[name] = value; }
		}

		public new T this[Guid guid]
		{
			get { return (T)base[guid]; }
			set { base[guid] = value; }
		}

		public T Add(T value)
		{
			return (T)base.Add(value);
		}

		/// <summary>
		/// Reads a collection written by <see cref="IAttributeSerializable.XmlSerialize"/>.
		/// </summary>
		/// <param name="xml">The XML of the collection.</param>
		/// <returns>The collection, without an owner.</returns>
		public static DefCollection<T> Deserialize(string xml)
		{
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				return (DefCollection<T>)XmlSerializationUtility.GetObjectFromXmlString(xml, typeof(DefCollection<T>), true);
			}
		}

		string IAttributeSerializable.XmlSerialize()
		{
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				return XmlSerializationUtility.ObjectToXML(this, true);
			}
		}

		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new GenericEnumerator<T>(this);
		}
	}
}
