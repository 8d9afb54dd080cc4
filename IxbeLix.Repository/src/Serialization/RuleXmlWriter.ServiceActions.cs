/*
 * Turns rule-set, rule-flow and service-action definition objects into XML elements, one writer
 * method per type, plus helpers that map enum values to their element text. Each writer checks for
 * null and the object's exact runtime type, opens the element, writes the shared base attributes
 * and then the shared base elements, writes its own fields in a fixed order, and closes the
 * element. Nested objects and collections go through the other writers, so the XML nesting follows
 * the object graph. The order of calls inside each method is the order of the child elements in
 * the output.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Specialized;

using IxbeLix.Common;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.RuleFlow;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Serialization
{
	internal sealed partial class RuleXmlWriter
		{
			#pragma warning disable 162		// unreachable code
			#pragma warning disable 219		// variable assigned but never used

			/// <summary>
			/// Dispatches a RuleSetDefBase to the writer for its concrete type. Only the needType
			/// false path reaches the dispatch; the derived writer is then called with needType
			/// true, so it is the derived writer that opens and types the element.
			/// </summary>
			private void Write_RuleSetDefBase(string n, string ns, RuleSetDefBase o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (needType) return;	// Why? Because it is necessary for dervied types to also be specified and this is a base so no type written


				// Matching is by exact runtime type, not by assignability. A RuleFlowDef instance
				// goes to Write_RuleFlowDef, while a class derived from one of these three types
				// matches no branch and throws.
				Type t = o.GetType();
				if (t == typeof(RuleSetFolderDef)) {
					Write_RuleSetFolderDef(n,ns,(RuleSetFolderDef)o,isNullable,true);
				}
				else if (t == typeof(RuleFlowDef)) {
					Write_RuleFlowDef(n,ns,(RuleFlowDef)o,isNullable,true);
				}
				else if (t == typeof(RuleSetDef)) {
					Write_RuleSetDef(n,ns,(RuleSetDef)o,isNullable,true);
				}
				else
					throw CreateUnknownTypeException(o);

			}

			private void Write_RuleFlowDef(string n, string ns, RuleFlowDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				// With needType false, only an exact RuleFlowDef is accepted and a derived
				// instance throws. With needType true, as from the base dispatch above, the check
				// is skipped.
				if (!needType && o.GetType() != typeof(RuleFlowDef))
					throw CreateUnknownTypeException(o);

				// Opens the element that WriteEndElement(o) closes at the end, and passes needType
				// and the type name on for the start tag.
				WriteXsiTypeStartElement(n,ns,o,needType,"RuleFlowDef",Ns);
				// Attributes have to be written while the start tag is still open, so the base
				// attributes come before the base elements and before every child element below.
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				// A false Specified flag leaves the element out entirely, which is a different
				// case from writing it empty.
				if (o.ParametersSpecified) {
					Write_RuleSetParameterDefCollection("Parameters",Ns,o.Parameters);
				}
				if (o.DefaultActivationSpecified) {
					// XmlConvert.ToString gives the XML Schema form of the value, independent of
					// the current culture.
					WriteElementStringRaw("DefaultActivation",Ns,XmlConvert.ToString(o.DefaultActivation));
				}
				// FireMode and RunMode are written every time; unlike the optional fields around
				// them, they have no Specified flag.
				WriteElementString("FireMode",Ns,GetRuleSetFireMode(o.FireMode));
				WriteElementString("RunMode",Ns,GetRuleSetRunMode(o.RunMode));
				Write_RuleElementDefCollection("Rules",Ns,o.Rules);
				Write_ContextVersionSettings(o);
				if (o.VocabularySpecified) {
					Write_VocabularyDef("Vocabulary",Ns,o.Vocabulary,false,false);
				}
				// DesignerLayout is always passed with isNullable false, so how a null layout is
				// handled is left to Write_RuleFlowDesignerLayout.
				Write_RuleFlowDesignerLayout("DesignerLayout",Ns,o.DesignerLayout,false,false);
				if (o.AuthoringStateSpecified) {
					Write_RuleFlowDesignerState("AuthoringState",Ns,o.AuthoringState,false,false);
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Returns the enum member's name as element text, so OutcastStatus.Recluse becomes
			/// "Recluse". A value outside the four listed members, such as one cast from an
			/// integer, throws with the number formatted in the invariant culture.
			/// </summary>
			private string GetOutcastStatus(OutcastStatus v) {
				switch (v) {
					case OutcastStatus.Outcast: return "Outcast";
					case OutcastStatus.Mercenary: return "Mercenary";
					case OutcastStatus.Recluse: return "Recluse";
					case OutcastStatus.Citizen: return "Citizen";
					default: throw CreateInvalidEnumValueException(((Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture),"IxbeLix.Repository.RuleFlow.OutcastStatus");
				}
			}
			/// <summary>
			/// Writes a TypeMapping: the base parts, its DataType, and a FieldMappings wrapper
			/// holding one FieldMapping element per entry.
			/// </summary>
			private void Write_TypeMapping(string n, string ns, TypeMapping o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(TypeMapping))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"TypeMapping",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("DataType",Ns,o.DataType);
				{
					FieldMappingCollection tmp = o.FieldMappings;
					// A null collection writes no wrapper at all, while an empty one writes an
					// empty FieldMappings element. Readers can therefore tell the two cases apart.
					if (tmp != null) {
						WriteStartElement("FieldMappings",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							// Entries are written with isNullable true, so a null entry goes
							// through the null-handling path rather than being skipped or failing
							// the type check.
							Write_FieldMapping("FieldMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes one field mapping; its own nested FieldMappings recurse into this method, so
			/// each level of nesting in the objects becomes one more level of FieldMappings
			/// elements.
			/// </summary>
			private void Write_FieldMapping(string n, string ns, FieldMapping o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(FieldMapping))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"FieldMapping",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("FieldPath",Ns,o.FieldPath);
				WriteElementString("MappedPath",Ns,o.MappedPath);
				WriteElementString("DataType",Ns,o.DataType);
				if (o.IsCollectionSpecified) {
					// Booleans are written as "true" or "false" by XmlConvert, and only when the
					// matching Specified flag is set.
					WriteElementStringRaw("IsCollection",Ns,XmlConvert.ToString(o.IsCollection));
				}
				if (o.IsComplexSpecified) {
					WriteElementStringRaw("IsComplex",Ns,XmlConvert.ToString(o.IsComplex));
				}
				if (o.IsSubclassSpecified) {
					WriteElementStringRaw("IsSubclass",Ns,XmlConvert.ToString(o.IsSubclass));
				}
				{
					FieldMappingCollection tmp = o.FieldMappings;
					if (tmp != null) {
						WriteStartElement("FieldMappings",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_FieldMapping("FieldMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a parameter definition as its two string fields after the shared base parts.
			/// </summary>
			private void Write_ExecuteRulesetParameterDef(string n, string ns, ExecuteRulesetParameterDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteRulesetParameterDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteRulesetParameterDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("FieldName",Ns,o.FieldName);
				WriteElementString("FieldValuePrototype",Ns,o.FieldValuePrototype);
				WriteEndElement(o);
			}

			/// <summary>
			/// Maps CopyMode to element text, for example CopyMode.DeepCopy to "DeepCopy". An
			/// undefined numeric value throws instead of writing a number.
			/// </summary>
			private string GetCopyMode(CopyMode v) {
				switch (v) {
					case CopyMode.None: return "None";
					case CopyMode.ByReference: return "ByReference";
					case CopyMode.ShallowCopy: return "ShallowCopy";
					case CopyMode.DeepCopy: return "DeepCopy";
					default: throw CreateInvalidEnumValueException(((Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture),"IxbeLix.Repository.RuleElements.CopyMode");
				}
			}
			/// <summary>
			/// Despite its Write_ prefix, this returns a string and writes nothing: it only maps
			/// the three notification levels to their names and throws on any other value.
			/// </summary>
			private string Write_NotificationType(NotificationType v) {
				switch (v) {
					case NotificationType.Informational: return "Informational";
					case NotificationType.Warning: return "Warning";
					case NotificationType.Error: return "Error";
					default: throw CreateInvalidEnumValueException(((Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture),"IxbeLix.Repository.NotificationType");
				}
			}
			/// <summary>
			/// Writes one REST input argument: its name, its InputType converted to text by
			/// Write_DataType, and its value expression as an ArgValue element.
			/// </summary>
			private void Write_ExecuteRestServiceActionParameterValueDef(string n, string ns, ExecuteRestServiceActionParameterValueDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteRestServiceActionParameterValueDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteRestServiceActionParameterValueDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("ArgName",Ns,o.ArgName);
				// Write_DataType returns text here that WriteElementString places in the element;
				// it does not write the element itself.
				WriteElementString("InputType",Ns,Write_DataType(o.InputType));
				Write_CalcDef("ArgValue",Ns,o.ArgValue,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes one method-call argument with its type and assembly names, its out flag and
			/// its value expression.
			/// </summary>
			private void Write_ExecuteMethodActionParamDef(string n, string ns, ExecuteMethodActionParamDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteMethodActionParamDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteMethodActionParamDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("ArgName",Ns,o.ArgName);
				WriteElementString("FullTypeName",Ns,o.FullTypeName);
				// FullDisplayTypeName is optional, but FullTypeName and AssemblyName next to it
				// are written every time.
				if (o.FullDisplayTypeNameSpecified) {
					WriteElementString("FullDisplayTypeName",Ns,o.FullDisplayTypeName);
				}
				WriteElementString("AssemblyName",Ns,o.AssemblyName);
				// IsOut has no Specified flag, so a false value is still written, as "false".
				WriteElementStringRaw("IsOut",Ns,XmlConvert.ToString(o.IsOut));
				Write_CalcDef("ArgValue",Ns,o.ArgValue,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes one SQL query parameter: its name, its data type and direction as text, and
			/// its value expression.
			/// </summary>
			private void Write_ExecuteSqlQueryActionParameterValueDef(string n, string ns, ExecuteSqlQueryActionParameterValueDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteSqlQueryActionParameterValueDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteSqlQueryActionParameterValueDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("ArgName",Ns,o.ArgName);
				WriteElementString("ParamType",Ns,Write_DataType(o.ParamType));
				WriteElementString("ParameterDirection",Ns,GetParameterDirection(o.ParameterDirection));
				Write_CalcDef("ArgValue",Ns,o.ArgValue,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes only the base parts and the Expression. Whatever name the pair carries must
			/// come from the base parts, because no separate name element is written here.
			/// </summary>
			private void Write_NameExpressionPairDef(string n, string ns, NameExpressionPairDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(NameExpressionPairDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"NameExpressionPairDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_CalcDef("Expression",Ns,o.Expression,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Maps SortOrder to element text, for example SortOrder.ByIndex to "ByIndex". Any
			/// other value throws.
			/// </summary>
			private string GetSortOrder(SortOrder v) {
				switch (v) {
					case SortOrder.Ascending: return "Ascending";
					case SortOrder.Descending: return "Descending";
					case SortOrder.ByIndex: return "ByIndex";
					default: throw CreateInvalidEnumValueException(((Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture),"IxbeLix.Repository.SortOrder");
				}
			}
			private void Write_NameSortOrderDef(string n, string ns, NameSortOrderDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(NameSortOrderDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"NameSortOrderDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				// When SortOrderSpecified is false, the element holds only the base parts and has
				// no SortOrder child.
				if (o.SortOrderSpecified) {
					WriteElementString("SortOrder",Ns,GetSortOrder(o.SortOrder));
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes an add-to-collection action: optional member values, an optional source field
			/// expression, the target collection expression and the copy mode.
			/// </summary>
			private void Write_AddCollectionMemberActionDef(string n, string ns, AddCollectionMemberActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(AddCollectionMemberActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"AddCollectionMemberActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				// MemberValues needs both the Specified flag and a non-null collection; if either
				// is missing, no wrapper element is written.
				if (o.MemberValuesSpecified) {
					NameExpressionPairDefCollection tmp = o.MemberValues;
					if (tmp != null) {
						WriteStartElement("MemberValues",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_NameExpressionPairDef("NameExpressionPairDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				if (o.FromEntityFieldNameSpecified) {
					Write_CalcDef("FromEntityFieldName",Ns,o.FromEntityFieldName,false,false);
				}
				Write_CalcDef("Collection",Ns,o.Collection,false,false);
				// CopyMode is written every time, so an undefined value makes GetCopyMode throw
				// partway through the element.
				WriteElementString("CopyMode",Ns,GetCopyMode(o.CopyMode));
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a clear-collection action, which carries only the base parts, versions and
			/// the Collection expression.
			/// </summary>
			private void Write_ClearCollectionActionDef(string n, string ns, ClearCollectionActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ClearCollectionActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ClearCollectionActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				Write_CalcDef("Collection",Ns,o.Collection,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a copy action as a source field expression, a destination field expression
			/// and the copy mode, in that order.
			/// </summary>
			private void Write_CopyEntityActionDef(string n, string ns, CopyEntityActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(CopyEntityActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"CopyEntityActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				Write_CalcDef("CopyFromField",Ns,o.CopyFromField,false,false);
				Write_CalcDef("CopyToField",Ns,o.CopyToField,false,false);
				WriteElementString("CopyMode",Ns,GetCopyMode(o.CopyMode));
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a generic execute action: the Target expression, then one
			/// ExecuteActionParamDef element per parameter value.
			/// </summary>
			private void Write_ExecuteActionDef(string n, string ns, ExecuteActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				Write_CalcDef("Target",Ns,o.Target,false,false);
				{
					ExecuteActionParamDefCollection tmp = o.ParameterValues;
					if (tmp != null) {
						WriteStartElement("ParameterValues",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_ExecuteActionParamDef("ExecuteActionParamDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a SQL query action. Its fixed element order is: column mappings,
			/// output-parameter mappings, query text, default return, assignment target, parameter
			/// values, and then the two optional flags.
			/// </summary>
			private void Write_ExecuteSqlQueryActionDef(string n, string ns, ExecuteSqlQueryActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteSqlQueryActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteSqlQueryActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				if (o.ColumnMappingsSpecified) {
					NameExpressionPairDefCollection tmp = o.ColumnMappings;
					if (tmp != null) {
						WriteStartElement("ColumnMappings",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_NameExpressionPairDef("NameExpressionPairDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				{
					// Unlike ColumnMappings just above, this collection has no Specified flag;
					// only null leaves it out, and an empty collection still writes an empty
					// wrapper.
					NameExpressionPairDefCollection tmp = o.OutputParameterColumnMappings;
					if (tmp != null) {
						WriteStartElement("OutputParameterColumnMappings",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_NameExpressionPairDef("NameExpressionPairDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteElementString("SqlQuery",Ns,o.SqlQuery);
				WriteElementString("DefaultReturnValue",Ns,o.DefaultReturnValue);
				WriteElementString("QueryReturnAssignTo",Ns,o.QueryReturnAssignTo);
				{
					ExecuteSqlQueryActionParameterValueDefCollection tmp = o.ParameterValues;
					if (tmp != null) {
						WriteStartElement("ParameterValues",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							// Each parameter goes through the SQL parameter writer, so its
							// ParamType and ParameterDirection are converted to text there.
							Write_ExecuteSqlQueryActionParameterValueDef("ExecuteSqlQueryActionParameterValueDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				if (o.AppendToTargetCollectionSpecified) {
					WriteElementStringRaw("AppendToTargetCollection",Ns,XmlConvert.ToString(o.AppendToTargetCollection));
				}
				if (o.ReturnFirstRowSpecified) {
					WriteElementStringRaw("ReturnFirstRow",Ns,XmlConvert.ToString(o.ReturnFirstRow));
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes an XPath query action. Its layout mirrors the SQL action, but its parameters
			/// are name/expression pairs.
			/// </summary>
			private void Write_ExecuteXPathQueryActionDef(string n, string ns, ExecuteXPathQueryActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteXPathQueryActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteXPathQueryActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				if (o.ColumnMappingsSpecified) {
					NameExpressionPairDefCollection tmp = o.ColumnMappings;
					if (tmp != null) {
						WriteStartElement("ColumnMappings",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_NameExpressionPairDef("NameExpressionPairDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteElementString("XPathQuery",Ns,o.XPathQuery);
				WriteElementString("DefaultReturnValue",Ns,o.DefaultReturnValue);
				WriteElementString("QueryReturnAssignTo",Ns,o.QueryReturnAssignTo);
				{
					NameExpressionPairDefCollection tmp = o.ParameterValues;
					if (tmp != null) {
						WriteStartElement("ParameterValues",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_NameExpressionPairDef("NameExpressionPairDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				// Here ReturnFirstRow comes before AppendToTargetCollection, the opposite of the
				// SQL action. Since the order of calls is the order of the elements, swapping
				// these lines changes the output.
				if (o.ReturnFirstRowSpecified) {
					WriteElementStringRaw("ReturnFirstRow",Ns,XmlConvert.ToString(o.ReturnFirstRow));
				}
				if (o.AppendToTargetCollectionSpecified) {
					WriteElementStringRaw("AppendToTargetCollection",Ns,XmlConvert.ToString(o.AppendToTargetCollection));
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a web service operation action: timeout and retry, endpoint and operation
			/// names, and then four TypeMapping collections.
			/// </summary>
			private void Write_ExecuteWebServiceOperationActionDef(string n, string ns, ExecuteWebServiceOperationActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteWebServiceOperationActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteWebServiceOperationActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				// TimeoutMs and Retry are written every time, in XmlConvert's invariant number
				// form, for example 30000 becomes "30000".
				WriteElementStringRaw("TimeoutMs",Ns,XmlConvert.ToString(o.TimeoutMs));
				WriteElementStringRaw("Retry",Ns,XmlConvert.ToString(o.Retry));
				WriteElementString("WebServiceEndPointName",Ns,o.WebServiceEndPointName);
				WriteElementString("OperationName",Ns,o.OperationName);
				{
					// Inputs, Outputs, ResponseHeaders and RequestHeaders are each written the
					// same way: a wrapper element only when the collection is not null, holding
					// one TypeMapping element per entry.
					TypeMappingCollection tmp = o.Inputs;
					if (tmp != null) {
						WriteStartElement("Inputs",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_TypeMapping("TypeMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				{
					TypeMappingCollection tmp = o.Outputs;
					if (tmp != null) {
						WriteStartElement("Outputs",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_TypeMapping("TypeMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				{
					TypeMappingCollection tmp = o.ResponseHeaders;
					if (tmp != null) {
						WriteStartElement("ResponseHeaders",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_TypeMapping("TypeMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				{
					TypeMappingCollection tmp = o.RequestHeaders;
					if (tmp != null) {
						WriteStartElement("RequestHeaders",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_TypeMapping("TypeMapping",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a REST service action: an Operation attribute, the expression that receives
			/// the return value, and the input values.
			/// </summary>
			private void Write_ExecuteRestServiceActionDef(string n, string ns, ExecuteRestServiceActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteRestServiceActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteRestServiceActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				// Operation is written as an attribute in no namespace. It comes after the base
				// attributes but before any element, because attributes can no longer be added
				// once child content has started.
				WriteAttribute("Operation","",o.Operation);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				Write_CalcDef("AssignReturnValueToField",Ns,o.AssignReturnValueToField,false,false);
				{
					ExecuteRestServiceActionParameterValueDefCollection tmp = o.InputValues;
					if (tmp != null) {
						WriteStartElement("InputValues",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_ExecuteRestServiceActionParameterValueDef("ExecuteRestServiceActionParameterValueDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a workflow action, whose own data is two optional attributes; after them it
			/// has only the base elements and versions.
			/// </summary>
			private void Write_ExecuteWorkflowActionDef(string n, string ns, ExecuteWorkflowActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(ExecuteWorkflowActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"ExecuteWorkflowActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				// Both attributes are written before Write_RuleRepositoryDefBase_XmlElements,
				// because the start tag has to be open when attributes are added.
				if (o.WorkflowEndPointNameSpecified) {
					WriteAttribute("WorkflowEndPointName","",o.WorkflowEndPointName);
				}
				if (o.WorkflowTimeoutSpecified) {
					WriteAttribute("WorkflowTimeout","",o.WorkflowTimeout);
				}
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a fire-event action: the event name, then one FireEventActionArgDef element
			/// per argument.
			/// </summary>
			private void Write_FireEventActionDef(string n, string ns, FireEventActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(FireEventActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"FireEventActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				WriteElementString("EventName",Ns,o.EventName);
				{
					FireEventActionArgDefCollection tmp = o.Arguments;
					if (tmp != null) {
						WriteStartElement("Arguments",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							Write_FireEventActionArgDef("FireEventActionArgDef",Ns,tmp[i],true,false);
						}
						WriteEndElement();
					}
				}
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes one event argument as a name and a value expression.
			/// </summary>
			private void Write_FireEventActionArgDef(string n, string ns, FireEventActionArgDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(FireEventActionArgDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"FireEventActionArgDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				WriteElementString("ArgName",Ns,o.ArgName);
				Write_CalcDef("ArgValue",Ns,o.ArgValue,false,false);
				WriteEndElement(o);
			}

			/// <summary>
			/// Writes a refresh-fields action: a list of field names and the IncludeChildren flag.
			/// </summary>
			private void Write_RefreshFieldsActionDef(string n, string ns, RefreshFieldsActionDef o, bool isNullable, bool needType) {
				if (WriteNullElementIfNull(n,ns,o,isNullable)) return;
				if (!needType && o.GetType() != typeof(RefreshFieldsActionDef))
					throw CreateUnknownTypeException(o);

				WriteXsiTypeStartElement(n,ns,o,needType,"RefreshFieldsActionDef",Ns);
				Write_RuleRepositoryDefBase_XmlAttributes(o);
				Write_RuleRepositoryDefBase_XmlElements(o);
				Write_RuleElementDefVersions(o);
				{
					StringCollection tmp = o.FieldNames;
					if (tmp != null) {
						WriteStartElement("FieldNames",Ns,null,false);
						for (int i = 0; i < tmp.Count; i++) {
							// Each name becomes a "string" element, and a null entry is handed to
							// the nullable-string writer rather than being dropped from the list.
							WriteNullableStringLiteral("string",Ns,tmp[i]);
						}
						WriteEndElement();
					}
				}
				// IncludeChildren is written every time, so a false value still appears in the
				// output as "false".
				WriteElementStringRaw("IncludeChildren",Ns,XmlConvert.ToString(o.IncludeChildren));
				WriteEndElement(o);
			}
		}
}
