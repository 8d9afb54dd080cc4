using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A string to string dictionary that keeps the order of its entries and writes itself to XML
	/// as a list of <c>anyType</c> elements of type <see cref="XmlSerializableStringDictionaryItem"/>,
	/// each holding a Key and a Value attribute.
	/// </summary>
	[Serializable]
	public class XmlSerializableStringDictionary : IEnumerable<XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem>, IXmlSerializable
	{
		private const string ItemElementName = "anyType";
		private const string XsiNamespace = "http://www.w3.org/2001/XMLSchema-instance";

		/// <summary>
		/// One entry of the dictionary.
		/// </summary>
		[Serializable]
		[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
		public class XmlSerializableStringDictionaryItem
		{
			[XmlAttribute]
			public string Key;

			[XmlAttribute]
			public string Value;

			public XmlSerializableStringDictionaryItem()
			{
			}

			public XmlSerializableStringDictionaryItem(string key, string value)
			{
				Key = key;
				Value = value;
			}
		}

		private readonly List<XmlSerializableStringDictionaryItem> _items = new List<XmlSerializableStringDictionaryItem>();

		/// <summary>
		/// Gets the value for the key, or null when the key is not present; setting adds the key
		/// or replaces its value.
		/// </summary>
		public string this[string key]
		{
			get
			{
				int index = IndexOfKey(key);
				return index < 0 ? null : _items[index].Value;
			}
			set
			{
				int index = IndexOfKey(key);
				if (index < 0)
				{
					_items.Add(new XmlSerializableStringDictionaryItem(key, value));
				}
				else
				{
					_items[index].Value = value;
				}
			}
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public IEnumerable<string> Keys
		{
			get
			{
				foreach (XmlSerializableStringDictionaryItem item in _items)
					yield return item.Key;
			}
		}

		public void Add(string key, string value)
		{
			if (IndexOfKey(key) >= 0)
				throw new ArgumentException("An item with the key '" + key + "' has already been added.", nameof(key));
			_items.Add(new XmlSerializableStringDictionaryItem(key, value));
		}

		public void Add(XmlSerializableStringDictionaryItem item)
		{
			Add(item.Key, item.Value);
		}

		public bool Contains(string key)
		{
			return IndexOfKey(key) >= 0;
		}

		public bool ContainsKey(string key)
		{
			return IndexOfKey(key) >= 0;
		}

		public bool Remove(string key)
		{
			int index = IndexOfKey(key);
			if (index < 0)
				return false;
			_items.RemoveAt(index);
			return true;
		}

		public void Clear()
		{
			_items.Clear();
		}

		public XmlSerializableStringDictionary Copy()
		{
			var copy = new XmlSerializableStringDictionary();
			foreach (XmlSerializableStringDictionaryItem item in _items)
				copy._items.Add(new XmlSerializableStringDictionaryItem(item.Key, item.Value));
			return copy;
		}

		private int IndexOfKey(string key)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (string.Equals(_items[i].Key, key, StringComparison.Ordinal))
					return i;
			}
			return -1;
		}

		public IEnumerator<XmlSerializableStringDictionaryItem> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region XML

		/// <summary>
		/// Writes the dictionary inside an element of the given name.
		/// </summary>
		/// <param name="writer">The writer.</param>
		/// <param name="elementName">The name of the enclosing element.</param>
		/// <param name="ns">The namespace of the enclosing element; null for the namespace in scope.</param>
		public void WriteXml(XmlWriter writer, string elementName, string ns)
		{
			writer.WriteStartElement(elementName, ns);
			WriteXml(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads the dictionary from an element of the given name at the position of the reader;
		/// reads nothing when the reader is at another element.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="elementName">The name of the enclosing element.</param>
		/// <param name="ns">The namespace of the enclosing element; null for any namespace.</param>
		public void ReadXml(XmlReader reader, string elementName, string ns)
		{
			reader.MoveToContent();
			if (reader.NodeType != XmlNodeType.Element || reader.LocalName != elementName)
				return;
			if (ns != null && reader.NamespaceURI != ns)
				return;

			ReadXml(reader);
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (XmlSerializableStringDictionaryItem item in _items)
			{
				writer.WriteStartElement(ItemElementName);
				writer.WriteAttributeString("type", XsiNamespace, typeof(XmlSerializableStringDictionaryItem).Name);
				if (item.Key != null)
					writer.WriteAttributeString("Key", item.Key);
				if (item.Value != null)
					writer.WriteAttributeString("Value", item.Value);
				writer.WriteEndElement();
			}
		}

		public void ReadXml(XmlReader reader)
		{
			reader.MoveToContent();
			// The rule XML reader has read the wrapper's start tag already (wrappedAny) and reads its end tag.
			bool atWrapper = reader.NodeType == XmlNodeType.Element && reader.LocalName != ItemElementName;
			if (atWrapper && reader.IsEmptyElement)
			{
				reader.Read();
				return;
			}

			if (atWrapper)
				reader.ReadStartElement();
			reader.MoveToContent();
			while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					string key = reader.GetAttribute("Key");
					string value = reader.GetAttribute("Value");
					if (key != null)
						this[key] = value ?? string.Empty;
					reader.Skip();
				}
				else
				{
					reader.Read();
				}
				reader.MoveToContent();
			}
			if (atWrapper)
				reader.ReadEndElement();
		}

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		#endregion XML
	}
}
