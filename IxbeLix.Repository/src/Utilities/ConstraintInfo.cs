/*
 * Pairs an XSD identity constraint with the table name it applies to, and turns constraint XPaths
 * into table and column names by keeping only the last path step.
 */
using System;
using System.ComponentModel;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Utilities
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ConstraintInfo
	{
		public ConstraintInfo(XmlSchemaObject constraint, string elementName)
		{
			Constraint = constraint;
			ElementName = elementName;
		}

		public XmlSchemaObject Constraint;
		public string ElementName;

		/// <summary>
		/// './po:Order/po:Item' gives 'po:Item', and a selector of '.' gives elementName. Prefixes
		/// are left for the caller to strip.
		/// </summary>
		public static string ConvertSelectorToTblName(XmlSchemaXPath xPath, string elementName)
		{
			string tblName = xPath.XPath;
			int slashPos = tblName.LastIndexOf("/");
			if (slashPos >= 0)
			{
				tblName = tblName.Substring(slashPos + 1);
			}
			if (tblName == ".")
			{
				return elementName;
			}
			return tblName;
		}

		public static string ConvertXPathFieldName(XmlSchemaXPath xPath)
		{
			string fldName = xPath.XPath;
			int slashPos = fldName.LastIndexOf("/");
			if (slashPos >= 0)
			{
				fldName = fldName.Substring(slashPos + 1);
			}
			return fldName;
		}
	}
}
