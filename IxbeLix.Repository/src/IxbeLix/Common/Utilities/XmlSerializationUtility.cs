using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Reads and writes objects as XML with the XmlSerializer, and copies objects through an
	/// XML round trip. Objects are always written with their runtime type, so a derived object
	/// passed as its base type keeps its own members. The "Ex" methods report failures as a
	/// RuleException holding the top two exception messages, since the XmlSerializer puts the
	/// real cause in the inner exception.
	/// </summary>
	public static class XmlSerializationUtility
	{
		/// <summary>
		/// Matches a path that is an http or https url.
		/// </summary>
		public static readonly Regex HttpPath = new Regex(@"^\s*https?://", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		#region Writing

		/// <summary>
		/// The object as an XML string, without formatting.
		/// </summary>
		public static string ObjectToXML(object o)
		{
			return ObjectToXML(o, false);
		}

		/// <summary>
		/// The object as an XML string; with useFormatting the elements are indented on separate
		/// lines.
		/// </summary>
		public static string ObjectToXML(object o, bool useFormatting)
		{
			var settings = new XmlWriterSettings
			{
				Indent = useFormatting,
				OmitXmlDeclaration = false,
				Encoding = new UnicodeEncoding(false, false)
			};
			var sb = new StringBuilder();
			using (var stringWriter = new StringWriter(sb, CultureInfo.InvariantCulture))
			using (var xmlWriter = XmlWriter.Create(stringWriter, settings))
			{
				GetSerializer(o).Serialize(xmlWriter, o);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Same as ObjectToXML, with failures reported as a RuleException.
		/// </summary>
		public static string ObjectToXMLEx(object o)
		{
			try
			{
				return ObjectToXML(o);
			}
			catch (Exception ex)
			{
				throw Get2TopExMessages(string.Format("Error serializing type '{0}': {1}", o == null ? "null" : o.GetType().Name, ex.Message), ex);
			}
		}

		/// <summary>
		/// Writes the object as indented UTF-8 XML to the file, replacing any existing file.
		/// </summary>
		public static void SaveObjectToFile(string fileName, object o)
		{
			using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				SaveObjectToStream(stream, o);
			}
		}

		/// <summary>
		/// Writes the object as indented UTF-8 XML to the stream; the stream stays open.
		/// </summary>
		public static void SaveObjectToStream(Stream stream, object o)
		{
			PersistObjectAsXml(o, stream, Encoding.UTF8, false, true, false, null);
		}

		/// <summary>
		/// Writes the XML text to the file as UTF-8, replacing any existing file; the declaration names
		/// UTF-8 too, whatever encoding the text's own declaration names.
		/// </summary>
		public static void SaveXmlStringToFile(string fileName, string xml)
		{
			using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Encoding = Encoding.UTF8 }))
				XDocument.Parse(xml, LoadOptions.PreserveWhitespace).Save(writer);
		}

		/// <summary>
		/// Writes the object as XML to the stream, which stays open. With useInvariantCulture the
		/// thread culture is the invariant culture while writing. Null namespaces write the
		/// serializer's default xsi and xsd declarations.
		/// </summary>
		public static void PersistObjectAsXml(object o, Stream destination, Encoding encoding, bool omitXmlDeclaration, bool indent, bool useInvariantCulture, XmlSerializerNamespaces namespaces)
		{
			var settings = new XmlWriterSettings
			{
				Encoding = encoding,
				OmitXmlDeclaration = omitXmlDeclaration,
				Indent = indent,
				CloseOutput = false
			};

			CultureInfo currentCulture = Thread.CurrentThread.CurrentCulture;
			try
			{
				if (useInvariantCulture)
					Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

				using (var xmlWriter = XmlWriter.Create(destination, settings))
				{
					if (namespaces == null)
						GetSerializer(o).Serialize(xmlWriter, o);
					else
						GetSerializer(o).Serialize(xmlWriter, o, namespaces);
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
		}

		/// <summary>
		/// Reformats the XML text; with indent each element goes on its own indented line,
		/// without it the insignificant whitespace is removed.
		/// </summary>
		public static string FormatXmlString(string xml, bool indent)
		{
			var document = new XmlDocument { PreserveWhitespace = false };
			document.LoadXml(xml);

			var settings = new XmlWriterSettings
			{
				Indent = indent,
				OmitXmlDeclaration = document.FirstChild == null || document.FirstChild.NodeType != XmlNodeType.XmlDeclaration
			};
			var sb = new StringBuilder();
			using (var xmlWriter = XmlWriter.Create(sb, settings))
			{
				document.Save(xmlWriter);
			}
			return sb.ToString();
		}

		#endregion

		#region Reading

		/// <summary>
		/// Reads an object of the given type from the XML text; failures are reported as a
		/// RuleException.
		/// </summary>
		public static object GetObjectFromXmlString(string xml, Type type)
		{
			return GetObjectFromXmlString(xml, type, true);
		}

		/// <summary>
		/// Reads an object of the given type from the XML text. With detailedException a failure
		/// is reported as a RuleException holding the top two messages; without it the
		/// serializer's own exception is thrown.
		/// </summary>
		public static object GetObjectFromXmlString(string xml, Type type, bool detailedException)
		{
			try
			{
				var serializer = new XmlSerializer(type);
				using (var reader = new StringReader(xml))
				{
					return serializer.Deserialize(reader);
				}
			}
			catch (Exception ex) when (detailedException)
			{
				throw Get2TopExMessages(string.Format("Error deserializing type '{0}': {1}", type.Name, ex.Message), ex);
			}
		}

		/// <summary>
		/// Same as GetObjectFromXmlString, with failures reported as a RuleException.
		/// </summary>
		public static object GetObjectFromXmlStringEx(string xml, Type type)
		{
			return GetObjectFromXmlString(xml, type, true);
		}

		#endregion

		#region Copying

		/// <summary>
		/// A deep copy of the object made by an XML round trip; members the XmlSerializer skips
		/// are not copied.
		/// </summary>
		public static T Copy<T>(T o)
		{
			return (T)CopyObject(o);
		}

		/// <summary>
		/// A deep copy of the object made by an XML round trip; null gives null.
		/// </summary>
		public static object CopyObject(object o)
		{
			if (o == null)
				return null;

			XmlSerializer serializer = GetSerializer(o);
			using (var stream = new MemoryStream())
			{
				serializer.Serialize(stream, o);
				stream.Position = 0;
				return serializer.Deserialize(stream);
			}
		}

		/// <summary>
		/// Same as CopyObject, with failures reported as a RuleException.
		/// </summary>
		public static object CopyObjectEx(object o)
		{
			try
			{
				return CopyObject(o);
			}
			catch (Exception ex)
			{
				throw Get2TopExMessages(string.Format("Error copying type '{0}': {1}", o.GetType().Name, ex.Message), ex);
			}
		}

		#endregion

		/// <summary>
		/// A RuleException whose message is the given text followed by the message of the
		/// exception's inner exception, if there is one; the exception is kept as the inner
		/// exception.
		/// </summary>
		public static RuleException Get2TopExMessages(string message, Exception ex)
		{
			if (ex != null && ex.InnerException != null)
				message = message + " " + ex.InnerException.Message;
			return new RuleException(message, ex);
		}

		private static XmlSerializer GetSerializer(object o)
		{
			if (o == null)
				throw new ArgumentNullException("o");
			return new XmlSerializer(o.GetType());
		}
	}
}
