using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;

namespace IxbeLix.Common.Xml.Schema
{
	/// <summary>
	/// Writes values as the text of an XML Schema built-in type, and reads such text back into
	/// values. Integral types are read as long (as decimal when out of its range), float and
	/// double as double, decimal as decimal, date and time types as DateTime, duration as
	/// TimeSpan, binary types as byte[], boolean as bool and everything else as string.
	/// </summary>
	public static class XsdDataTypeSerializer
	{
		/// <summary>
		/// The XML Schema name of each XsdDataType, indexed by its value.
		/// </summary>
		private static readonly string[] XsdNames =
		{
			"anyType",
			"anySimpleType",
			"string",
			"boolean",
			"decimal",
			"float",
			"double",
			"duration",
			"dateTime",
			"time",
			"date",
			"gYearMonth",
			"gYear",
			"gMonthDay",
			"gDay",
			"gMonth",
			"hexBinary",
			"base64Binary",
			"anyURI",
			"QName",
			"NOTATION",
			"normalizedString",
			"token",
			"language",
			"NMTOKEN",
			"NMTOKENS",
			"Name",
			"NCName",
			"ID",
			"IDREF",
			"IDREFS",
			"ENTITY",
			"ENTITIES",
			"integer",
			"nonPositiveInteger",
			"negativeInteger",
			"long",
			"int",
			"short",
			"byte",
			"nonNegativeInteger",
			"unsignedLong",
			"unsignedInt",
			"unsignedShort",
			"unsignedByte",
			"positiveInteger"
		};

		private static readonly Dictionary<string, XsdDataType> DataTypesByName = CreateDataTypesByName();

		private static Dictionary<string, XsdDataType> CreateDataTypesByName()
		{
			var result = new Dictionary<string, XsdDataType>(XsdNames.Length, StringComparer.Ordinal);
			for (int i = 0; i < XsdNames.Length; i++)
			{
				result.Add(XsdNames[i], (XsdDataType)i);
			}
			return result;
		}

		/// <summary>
		/// The XML Schema name of the type, e.g. "dateTime".
		/// </summary>
		public static string GetXsdName(XsdDataType xsdDataType)
		{
			return XsdNames[(int)xsdDataType];
		}

		/// <summary>
		/// Finds the type with the given XML Schema name (case-sensitive); xsdDataType is left
		/// unchanged when there is none.
		/// </summary>
		public static bool TryGetXsdDataType(string xsdName, ref XsdDataType xsdDataType)
		{
			XsdDataType found;
			if (xsdName == null || !DataTypesByName.TryGetValue(xsdName, out found))
				return false;
			xsdDataType = found;
			return true;
		}

		#region Writing

		/// <summary>
		/// Writes the value as an attribute; a null value writes no attribute.
		/// </summary>
		public static void SerializeAttribute(XmlWriter writer, XsdDataType xsdDataType, string localName, string ns, object value)
		{
			if (value == null)
				return;
			writer.WriteAttributeString(localName, ns, ToXsdString(xsdDataType, value));
		}

		/// <summary>
		/// Writes the value as an element with text content; a null value writes no element.
		/// </summary>
		public static void SerializeElement(XmlWriter writer, XsdDataType xsdDataType, string localName, string ns, object value)
		{
			if (value == null)
				return;
			writer.WriteStartElement(localName, ns);
			writer.WriteString(ToXsdString(xsdDataType, value));
			writer.WriteEndElement();
		}

		/// <summary>
		/// Writes the value as text content of the current element; a null value writes nothing.
		/// </summary>
		public static void SerializeValue(XmlWriter writer, XsdDataType xsdDataType, object value)
		{
			if (value == null)
				return;
			writer.WriteString(ToXsdString(xsdDataType, value));
		}

		/// <summary>
		/// The value as text of the XML Schema type.
		/// </summary>
		public static string ToXsdString(XsdDataType xsdDataType, object value)
		{
			if (value is string)
				return (string)value;

			if (value is DateTime)
				return DateTimeToXsdString(xsdDataType, (DateTime)value);

			if (value is DateTimeOffset)
				return XmlConvert.ToString((DateTimeOffset)value);

			if (value is TimeSpan)
				return XmlConvert.ToString((TimeSpan)value);

			var bytes = value as byte[];
			if (bytes != null)
			{
				if (xsdDataType == XsdDataType.HexBinary)
					return BitConverter.ToString(bytes).Replace("-", string.Empty);
				return Convert.ToBase64String(bytes);
			}

			switch (Convert.GetTypeCode(value))
			{
				case TypeCode.Boolean:
					return XmlConvert.ToString((bool)value);
				case TypeCode.Single:
					return XmlConvert.ToString((float)value);
				case TypeCode.Double:
					return XmlConvert.ToString((double)value);
				case TypeCode.Decimal:
					return XmlConvert.ToString((decimal)value);
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		private static string DateTimeToXsdString(XsdDataType xsdDataType, DateTime value)
		{
			switch (xsdDataType)
			{
				case XsdDataType.Date:
					return value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case XsdDataType.Time:
					return value.ToString("HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
				case XsdDataType.GYear:
					return value.ToString("yyyy", CultureInfo.InvariantCulture);
				case XsdDataType.GYearMonth:
					return value.ToString("yyyy-MM", CultureInfo.InvariantCulture);
				case XsdDataType.GMonth:
					return value.ToString("--MM", CultureInfo.InvariantCulture);
				case XsdDataType.GMonthDay:
					return value.ToString("--MM-dd", CultureInfo.InvariantCulture);
				case XsdDataType.GDay:
					return value.ToString("---dd", CultureInfo.InvariantCulture);
				default:
					return XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
			}
		}

		#endregion

		#region Reading

		/// <summary>
		/// Reads the value of the attribute the reader is on; the reader stays on the attribute.
		/// </summary>
		public static object DeserializeAttribute(XmlReader reader, XsdDataType xsdDataType)
		{
			return FromXsdString(xsdDataType, reader.Value, reader as IXmlNamespaceResolver);
		}

		/// <summary>
		/// Reads the text content of the element the reader is on and moves past its end tag.
		/// </summary>
		public static object DeserializeElement(XmlReader reader, XsdDataType xsdDataType)
		{
			IXmlNamespaceResolver resolver = reader as IXmlNamespaceResolver;
			string text = reader.ReadElementContentAsString();
			return FromXsdString(xsdDataType, text, resolver);
		}

		/// <summary>
		/// The value of the text of the XML Schema type. Throws a FormatException when the text
		/// is not valid for the type.
		/// </summary>
		public static object FromXsdString(XsdDataType xsdDataType, string text, IXmlNamespaceResolver namespaceResolver)
		{
			switch (xsdDataType)
			{
				case XsdDataType.AnyType:
				case XsdDataType.AnySimpleType:
				case XsdDataType.String:
					return text;
				case XsdDataType.Boolean:
					return XmlConvert.ToBoolean(text);
				case XsdDataType.Decimal:
					return XmlConvert.ToDecimal(text);
				case XsdDataType.Float:
				case XsdDataType.Double:
					return XmlConvert.ToDouble(text);
			}

			XmlSchemaSimpleType schemaType = XmlSchemaType.GetBuiltInSimpleType(new XmlQualifiedName(GetXsdName(xsdDataType), XmlSchema.Namespace));
			object value;
			try
			{
				value = schemaType.Datatype.ParseValue(text, null, namespaceResolver);
			}
			catch (XmlSchemaException e)
			{
				throw new FormatException(string.Format("'{0}' is not a valid {1} value: {2}", text, GetXsdName(xsdDataType), e.Message), e);
			}

			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
					return Convert.ToInt64(value, CultureInfo.InvariantCulture);
				case TypeCode.UInt64:
				case TypeCode.Decimal:
					decimal number = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
					if (number >= long.MinValue && number <= long.MaxValue)
						return (long)number;
					return number;
			}

			// Lists (NMTOKENS, IDREFS, ENTITIES) come back as arrays; they are kept as their text.
			if (value is Array && !(value is byte[]))
				return text;

			var qualifiedName = value as XmlQualifiedName;
			if (qualifiedName != null)
				return qualifiedName.ToString();

			if (value is Uri)
				return text;

			return value;
		}

		#endregion
	}
}
