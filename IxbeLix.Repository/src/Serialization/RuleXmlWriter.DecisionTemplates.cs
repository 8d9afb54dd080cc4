/*
 * Writes execute-decision template definitions as XML inside the partial RuleXmlWriter. The hybrid
 * writer first renders the template's own contents into a string with a second RuleXmlWriter. It
 * stores that string in the object's reserved attribute group, then emits the object as a
 * notification template with fixed error settings. Write_ExecuteDecisionTemplateDefContents writes
 * the target decision name and the input and output lists, and each list item goes through
 * Write_ExecuteDecisionFieldValueTemplateDef.
 */
using System.IO;
using System.Security;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Serialization
{
	/// <summary>
	/// This class implements XML Serialization.
	/// </summary>
	internal sealed partial class RuleXmlWriter
	{
		/// <summary>
		/// When needType is false, only the exact ExecuteDecisionTemplateDef type is accepted, and
		/// a subclass throws the unknown-type exception.
		/// </summary>
		private void Write_HybridExecuteDecisionTemplateDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable))
				return;
			if (!needType)
			{
				if (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef))
					throw CreateUnknownTypeException(o);
			}

			// The element is named n, but the type name passed in is NotificationTemplateDef, not
			// ExecuteDecisionTemplateDef.
			WriteXsiTypeStartElement(n, ns, o, needType, "NotificationTemplateDef", RuleXmlWriter.Ns);

			// This code overrides the serialization of the existing template def contents and writes the old ExecuteDecisionTemplateDef
			// so that the Halt actions call out the template.

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			// With no XML declaration and no indentation, the nested output stays a compact
			// fragment that fits in a single attribute value.
			using (System.Xml.XmlWriter xw = System.Xml.XmlWriter.Create(sb, new System.Xml.XmlWriterSettings()
			{
				OmitXmlDeclaration = true,
				Indent = false

			}))
			{
				RuleXmlWriter writer = new RuleXmlWriter(xw);
				writer.WriteStartElement("ExecuteDecisionTemplateDef", RuleXmlWriter.Ns, (object)null, false, (XmlSerializerNamespaces)null);
				// Passing false writes BusinessLanguagePrototype and the placeholders instead of
				// the full TemplateDef elements.
				Write_ExecuteDecisionTemplateDefContents(o, writer, false);
				writer.WriteEndElement();
			}

			// This changes the caller's object, overwriting any earlier value under that key. It
			// runs before the base attribute and element writers below, so they receive the object
			// with the entry already set.
			o.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["ExecuteDecisionTemplateDef"] = sb.ToString();

			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			
			WriteElementString("DisplayName", RuleXmlWriter.Ns, o.DisplayName);
			WriteElementString("MenuGroup", RuleXmlWriter.Ns, o.MenuGroup);
			// The original prototype survives only in the stored fragment; the written element
			// carries the resource string instead.
			WriteElementString("BusinessLanguagePrototype", RuleXmlWriter.Ns, Strings.HaltUnsupportedExecuteDecisionTemplate);
			WriteElementString("TemplateScope", RuleXmlWriter.Ns, GetTemplateScope(o.TemplateScope));
			WriteElementString("NotificationType", RuleXmlWriter.Ns, Write_NotificationType(global::IxbeLix.Repository.NotificationType.Error));
			WriteElementStringRaw("AllowMultipleNotifications", RuleXmlWriter.Ns, System.Xml.XmlConvert.ToString(false));
			// Wraps the same resource string in a ToInt expression between <% and %> markers.
			WriteElementString("MessagePrototype", RuleXmlWriter.Ns, "<%ToInt(\"" + Strings.HaltUnsupportedExecuteDecisionTemplate + "\")%>");
			WriteEndElement(o);
		}
		#region ExecuteDecisionTemplateDef
		/// <summary>
		/// Static, with the writer passed in, so the hybrid writer can aim it at its nested writer.
		/// </summary>
		public static void Write_ExecuteDecisionTemplateDefContents(global::IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef o, RuleXmlWriter ruleWriter, bool includeTemplateDefProperties)
		{
			if (includeTemplateDefProperties)
			{
				ruleWriter.Write_TemplateDef_XmlElements(o);
			}
			else
			{
				ruleWriter.WriteElementString("BusinessLanguagePrototype", Ns, o.BusinessLanguagePrototype);
				ruleWriter.Write_TemplateDefPlaceholders(o);
			}
			ruleWriter.WriteElementString("TargetDecisionName", RuleXmlWriter.Ns, o.TargetDecisionName);
			// A null list writes no element at all, while an empty list still writes an empty
			// Inputs element.
			if (o.Inputs != null)
			{
				ruleWriter.WriteStartElement("Inputs", Ns, null, false);
				for (int ix = 0; ix < o.Inputs.Count; ix++)
				{
					ruleWriter.Write_ExecuteDecisionFieldValueTemplateDef("ExecuteDecisionFieldValueTemplateDef", Ns, o.Inputs[ix], false, false);
				}
				ruleWriter.WriteEndElement();
			}
			if (o.Outputs != null)
			{
				ruleWriter.WriteStartElement("Outputs", Ns, null, false);
				for (int ix = 0; ix < o.Outputs.Count; ix++)
				{
					ruleWriter.Write_ExecuteDecisionFieldValueTemplateDef("ExecuteDecisionFieldValueTemplateDef", Ns, o.Outputs[ix], false, false);
				}
				ruleWriter.WriteEndElement();
			}
		}

		/// <summary>
		/// Follows the same null and exact-type checks as the hybrid writer, then writes FieldName
		/// and Value after the base parts.
		/// </summary>
		public void Write_ExecuteDecisionFieldValueTemplateDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.ExecuteDecisionFieldValueTemplateDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable))
				return;
			if (!needType)
			{
				if (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.ExecuteDecisionFieldValueTemplateDef))
					throw CreateUnknownTypeException(o);
			}

			WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteDecisionFieldValueTemplateDef", RuleXmlWriter.Ns);

			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);

			WriteElementString("FieldName", RuleXmlWriter.Ns, o.FieldName);
			WriteElementString("Value", RuleXmlWriter.Ns, o.Value);

			WriteEndElement(o);
		}
		#endregion
	}
}
