using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Small helpers for embedded resources, strings, arrays and XML.
	/// </summary>
	public static class Utility
	{
		/// <summary>
		/// Opens the embedded resource of the calling assembly (else of this one) whose manifest name is the given name or
		/// ends with "." and the given name (e.g. "Resources.GuidSimpleType.xsd").
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Stream GetResourceStreamByName(string name)
		{
			Assembly assembly = Assembly.GetCallingAssembly();
			string suffix = "." + name;
			string manifestName = assembly.GetManifestResourceNames()
				.FirstOrDefault(n => n == name || n.EndsWith(suffix, StringComparison.Ordinal));
			if (manifestName == null && assembly != typeof(Utility).Assembly)
			{
				assembly = typeof(Utility).Assembly;
				manifestName = assembly.GetManifestResourceNames()
					.FirstOrDefault(n => n == name || n.EndsWith(suffix, StringComparison.Ordinal));
			}
			if (manifestName == null)
				throw new RuleException("Embedded resource '" + name + "' not found in " + assembly.GetName().Name + ".");
			return assembly.GetManifestResourceStream(manifestName);
		}

		/// <summary>
		/// The descendant elements with the given local name that are either in the given
		/// namespace or in no namespace. A null container gives no elements.
		/// </summary>
		public static IEnumerable<XElement> DescendantsWithOrWithoutNamespace(XContainer container, string localName, string namespaceUri)
		{
			if (container == null)
				return Enumerable.Empty<XElement>();
			XNamespace ns = namespaceUri ?? string.Empty;
			return container.Descendants().Where(e => e.Name.LocalName == localName
				&& (e.Name.Namespace == ns || e.Name.Namespace == XNamespace.None));
		}

		/// <summary>
		/// The strings joined with new lines; null gives an empty string.
		/// </summary>
		public static string StringArrayToNewlineDelimitedString(string[] strings)
		{
			if (strings == null)
				return string.Empty;
			return string.Join(Environment.NewLine, strings);
		}

		/// <summary>
		/// The items of a string collection joined with new lines; null gives an empty string.
		/// </summary>
		public static string StringCollectionToNewlineDelimitedString(IEnumerable strings)
		{
			if (strings == null)
				return string.Empty;
			var sb = new StringBuilder();
			foreach (object item in strings)
			{
				if (sb.Length > 0)
					sb.Append(Environment.NewLine);
				sb.Append(item);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Splits the text at each match of the pattern. With includeMatches the matched text
		/// is kept as its own part between the surrounding parts; empty parts are dropped.
		/// </summary>
		public static string[] SplitStringOnRegex(string text, Regex pattern, bool includeMatches)
		{
			var parts = new List<string>();
			if (string.IsNullOrEmpty(text))
				return parts.ToArray();

			int position = 0;
			foreach (Match match in pattern.Matches(text))
			{
				if (match.Index > position)
					parts.Add(text.Substring(position, match.Index - position));
				if (includeMatches && match.Length > 0)
					parts.Add(match.Value);
				position = match.Index + match.Length;
			}
			if (position < text.Length)
				parts.Add(text.Substring(position));
			return parts.ToArray();
		}

		/// <summary>
		/// A shallow copy of the array; null gives null.
		/// </summary>
		public static T[] CloneArray<T>(T[] array)
		{
			if (array == null)
				return null;
			return (T[])array.Clone();
		}

		/// <summary>
		/// The message of the inner exception if there is one, else the exception's own message.
		/// </summary>
		public static string GetInnerOrThisExMsg(Exception ex)
		{
			return ex.InnerException != null ? ex.InnerException.Message : ex.Message;
		}

		/// <summary>
		/// True if both arrays are null, or hold the same bytes in the same order.
		/// </summary>
		public static bool AreByteArraysSame(byte[] a, byte[] b)
		{
			if (a == null || b == null)
				return a == b;
			if (a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
	}
}
