using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Binary serialization of object graphs, also as base64 content of XML.
	/// </summary>
	public static class BinaryFormatterUtility
	{
		/// <summary>
		/// Name of the element that holds the base64 text of a binary serialized object.
		/// </summary>
		public const string Base64ElementName = "Base64Binary";

		private const int ReadBufferSize = 4096;

		public static BinaryFormatter GetBinaryFormatter()
		{
			return new BinaryFormatter();
		}

		/// <summary>
		/// Writes the object, binary serialized, as base64 text in a Base64Binary element of the
		/// given namespace.
		/// </summary>
		public static void ObjectToXmlBinaryBase64Writer(object value, XmlWriter writer, string ns)
		{
			byte[] bytes;
			using (var memory = new MemoryStream())
			{
				GetBinaryFormatter().Serialize(memory, value);
				bytes = memory.ToArray();
			}

			writer.WriteStartElement(Base64ElementName, ns);
			writer.WriteBase64(bytes, 0, bytes.Length);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Reads an object written by ObjectToXmlBinaryBase64Writer. The reader is on the
		/// Base64Binary element (or on its base64 text) and is left after it.
		/// </summary>
		public static object GetObjectFromBinaryBase64Reader(XmlReader reader)
		{
			bool onElement = reader.NodeType == XmlNodeType.Element;
			using (var memory = new MemoryStream())
			{
				var buffer = new byte[ReadBufferSize];
				int read;
				while ((read = onElement
					? reader.ReadElementContentAsBase64(buffer, 0, buffer.Length)
					: reader.ReadContentAsBase64(buffer, 0, buffer.Length)) > 0)
				{
					memory.Write(buffer, 0, read);
				}

				memory.Position = 0;
				return GetBinaryFormatter().Deserialize(memory);
			}
		}
	}
}
