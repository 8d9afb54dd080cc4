/*
 * Extension helpers for SourceSpan. They build a zero-width span from a parser location, write a
 * span to an XML element and read it back, and test whether a line and column fall inside a span.
 */
using System;
using System.Xml.Linq;
using Microsoft.Scripting;


namespace IxbeLix.Runtime.Scripting
{
	internal static class SourceSpanUtils
	{
		// Convert an ANTLR parser location type to an Microsoft.Scripting.SourceSpan
		public static SourceSpan ToSpan(this RSParser.ParserSourceLocation location)
		{
			return new SourceSpan(
				new SourceLocation(location.TokenIndex, location.Line, location.Column),
				new SourceLocation(location.TokenIndex, location.Line, location.Column));
		}

		// Create XML representation of this SourceSpan
		public static XElement ToXml(this SourceSpan span)
		{
			return new XElement("SourceSpan",
				new XElement("Start",
					new XAttribute("Line", span.Start.Line),
					new XAttribute("Column", span.Start.Column),
					new XAttribute("Index", span.Start.Index)),
				new XElement("End",
					new XAttribute("Line", span.End.Line),
					new XAttribute("Column", span.End.Column),
					new XAttribute("Index", span.End.Index)));
		}

		// Create a SourceSpan based on a previously created XML document
		public static SourceSpan ToSourceSpan(this XElement xml)
		{
			// A wrong element name yields None. A missing Start or End element or attribute
			// throws, as does a non-numeric value passed to int.Parse.
			if (xml.Name != "SourceSpan")
				return SourceSpan.None;

			var startLine = int.Parse(xml.Element("Start").Attribute("Line").Value);
			var startCol = int.Parse(xml.Element("Start").Attribute("Column").Value);
			var startIndex = int.Parse(xml.Element("Start").Attribute("Index").Value);

			var endLine = int.Parse(xml.Element("End").Attribute("Line").Value);
			var endCol = int.Parse(xml.Element("End").Attribute("Column").Value);
			var endIndex = int.Parse(xml.Element("End").Attribute("Index").Value);

			// A zero in any line or column also yields None instead of a span.
			if (startLine == 0 || startCol == 0 || endLine == 0 || endCol == 0)
				return SourceSpan.None;

			return new SourceSpan(
				new SourceLocation(startIndex, startLine, startCol),
				new SourceLocation(endIndex, endLine, endCol));
		}

		// Determine if a span contains a location (by line and column, comparison)
		internal static bool SpanContainsLocation(SourceSpan span, SourceLocation location)
		{
			if (!span.IsValid) return false;
			if (location.Line < span.Start.Line || location.Line > span.End.Line) return false;
			if (span.Start.Line == location.Line)
			{
				if (location.Column < span.Start.Column) return false;
			}
			if (span.End.Line == location.Line)
			{
				if (location.Column > span.End.Column) return false;
			}

			return true;
		}
	}
}
