using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IxbeLix.Common.DataStructures.Dictionary
{
	/// <summary>
	/// Dictionary that can be written and read by the XmlSerializer (as a list of item elements,
	/// each with a key and a value element) as well as by the binary formatter.
	/// </summary>
	[Serializable]
	[XmlRoot("dictionary")]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
	{
		private const string ItemElementName = "item";
		private const string KeyElementName = "key";
		private const string ValueElementName = "value";

		public SerializableDictionary()
		{
		}

		/// <summary>
		/// Needed by the binary formatter to rebuild the dictionary; the entries are restored by
		/// the base Dictionary.
		/// </summary>
		protected SerializableDictionary(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// No schema is supplied; IXmlSerializable allows null here.
		/// </summary>
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			var keySerializer = new XmlSerializer(typeof(TKey));
			var valueSerializer = new XmlSerializer(typeof(TValue));

			// IsEmptyElement has to be read before Read(). An empty dictionary element has no end
			// tag, so returning right after Read() keeps the reader from consuming the next
			// sibling.
			bool wasEmpty = reader.IsEmptyElement;
			reader.Read();
			if (wasEmpty)
				return;

			reader.MoveToContent();
			// Stops at the wrapper's end tag; the None test stops the loop at the end of the
			// input.
			while (reader.NodeType != XmlNodeType.EndElement && reader.NodeType != XmlNodeType.None)
			{
				reader.ReadStartElement(ItemElementName);

				reader.ReadStartElement(KeyElementName);
				var key = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();

				reader.ReadStartElement(ValueElementName);
				var value = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();

				// Add throws on a duplicate key, so a repeated key in the XML fails
				// deserialization.
				this.Add(key, value);

				reader.ReadEndElement();
				reader.MoveToContent();
			}
			// Consumes the wrapper's end tag, leaving the reader after this dictionary.
			reader.ReadEndElement();
		}

		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			var keySerializer = new XmlSerializer(typeof(TKey));
			var valueSerializer = new XmlSerializer(typeof(TValue));

			// Writes only item elements; the XmlSerializer writes the wrapper element itself. For
			// example, int key 1 and string value "a" become item, key, int 1, value, string a,
			// plus namespace attributes.
			foreach (var pair in this)
			{
				writer.WriteStartElement(ItemElementName);

				writer.WriteStartElement(KeyElementName);
				keySerializer.Serialize(writer, pair.Key);
				writer.WriteEndElement();

				writer.WriteStartElement(ValueElementName);
				valueSerializer.Serialize(writer, pair.Value);
				writer.WriteEndElement();

				writer.WriteEndElement();
			}
		}
	}
}
