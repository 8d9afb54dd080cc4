/*
 * Reads optional attributes from an XElement and converts their text with a caller-supplied
 * parser, returning the type's default when the attribute is missing.
 */
using System;
using System.Xml.Linq;

namespace IxbeLix.Repository.Licensing
{
	internal static class XElementExtensions
	{
		public static string GetAttributeOrDefault(this XElement element, string attributeName)
		{
			// The identity parser returns the raw attribute text, or null when the attribute is
			// absent.
			return element.GetAttributeOrDefault(attributeName, s => s);
		}

		public static T? GetAttributeOrNull<T>(this XElement element, string attributeName, Func<string, T> parse) where T : struct
		{
			var nodeValue = GetNodeValue(attributeName, element.Attribute, att => att.Value, parse);
			// A parsed value equal to default(T), such as 0 or false, is also reported as null, so
			// it cannot be told apart from a missing attribute.
			if (!nodeValue.Equals(default(T)))
			{
				return nodeValue;
			}
			return null;
		}

		public static T GetAttributeOrDefault<T>(this XElement element, string attributeName, Func<string, T> parse)
		{
			return GetNodeValue(attributeName, element.Attribute, att => att.Value, parse);
		}

		private static TValue GetNodeValue<TNode, TValue>(string nodeName, Func<XName, TNode> getNode, Func<TNode, string> getStringValue, Func<string, TValue> parseStringValue)
		{
			var linqNode = getNode(nodeName);
			if (linqNode == null)
			{
				return default(TValue);
			}
			var stringValue = getStringValue(linqNode);
			if (stringValue != null)
			{
				return parseStringValue(stringValue);
			}
			return default(TValue);
		}
	}
}
