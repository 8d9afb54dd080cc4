/*
 * Serializes repository definitions to XML in one schema namespace: rule actions, exclusive, while
 * and simple rules, decision tables with their condition and action dimensions, values, nodes and
 * decisions, language rules and rule-flow designer state. Most writers follow one pattern: hand a
 * null object to WriteNullElementIfNull, check the exact runtime type unless needType is set, open
 * the element with a fixed type name, write child parts in a fixed order, and close it.
 * Write_RuleActionDef and Write_SimpleRuleDef pick a subtype writer by exact runtime type and call
 * it with needType true. Lists written inline here become wrapper elements holding one element per
 * entry and are left out when null, optional values are gated by their Specified flags, and enum
 * values are spelled out by switch helpers that throw for values they do not name. The writers
 * call one another, so a decision table is written by recursion from the table down to its
 * dimensions and single values.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using System.Globalization;

namespace IxbeLix.Repository.Serialization
{
	internal sealed partial class RuleXmlWriter
	{
		/// <summary>
		/// Dispatches an action definition to the writer for its exact runtime type; the base type
		/// itself is never written here. When needType is true the method returns before writing
		/// anything, and the || short-circuit means the null helper is not called in that case.
		/// Otherwise a null o goes to WriteNullElementIfNull, and a true result ends the call. Each
		/// branch passes needType true to the subtype writer, and in the writers shown in this file
		/// that value skips their own exact-type check.
		/// </summary>
		private void Write_RuleActionDef(string n, string ns, IxbeLix.Repository.RuleElements.RuleActionDef o, bool isNullable, bool needType)
		{
			if (needType || WriteNullElementIfNull(n, ns, o, isNullable)) return;
			// The runtime type is read once and then compared against each candidate in turn.
			System.Type t = o.GetType();
			// Each test compares with == rather than is, so at most one branch matches and the
			// order of the tests does not change the result. A subclass of a listed type matches
			// none of them and reaches the throw at the end, so a new action type needs its own
			// branch here before it can be written.
			if (t == typeof(IxbeLix.Repository.RuleElements.RuleSetParameterDef)) {
				{
					Write_RuleSetParameterDef(n, ns, (IxbeLix.Repository.RuleElements.RuleSetParameterDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ForEachActionDef)) {
				{
					Write_ForEachActionDef(n, ns, (IxbeLix.Repository.RuleElements.ForEachActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.MapDataActionDef)) {
				{
					Write_MapDataActionDef(n, ns, (IxbeLix.Repository.RuleElements.MapDataActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef)) {
				{
					Write_ExecuteMemberRuleSetActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef)) {
				{
					Write_DeactivateCategoryActionDef(n, ns, (IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ActivateCategoryActionDef)) {
				{
					Write_ActivateCategoryActionDef(n, ns, (IxbeLix.Repository.RuleElements.ActivateCategoryActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef)) {
				{
					Write_DeactivateRuleSetActionDef(n, ns, (IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef)) {
				{
					Write_ActivateRuleSetActionDef(n, ns, (IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.HaltRuleSetActionDef)) {
				{
					Write_HaltRuleSetActionDef(n, ns, (IxbeLix.Repository.RuleElements.HaltRuleSetActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.CopyCollectionActionDef)) {
				{
					Write_CopyCollectionActionDef(n, ns, (IxbeLix.Repository.RuleElements.CopyCollectionActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.SortCollectionActionDef)) {
				{
					Write_SortCollectionActionDef(n, ns, (IxbeLix.Repository.RuleElements.SortCollectionActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.SetValueActionDef)) {
				{
					Write_SetValueActionDef(n, ns, (IxbeLix.Repository.RuleElements.SetValueActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef)) {
				{
					Write_SetFieldInvalidActionDef(n, ns, (IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.SendMailActionDef)) {
				{
					Write_SendMailActionDef(n, ns, (IxbeLix.Repository.RuleElements.SendMailActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef)) {
				{
					Write_RemoveCollectionMemberActionDef(n, ns, (IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.FireNotificationActionDef)) {
				{
					Write_FireNotificationActionDef(n, ns, (IxbeLix.Repository.RuleElements.FireNotificationActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef)) {
				{
					Write_ExecuteJavaScriptFunctionActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteMethodActionDef)) {
				{
					Write_ExecuteMethodActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteMethodActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.RefreshFieldsActionDef)) {
				{
					Write_RefreshFieldsActionDef(n, ns, (IxbeLix.Repository.RuleElements.RefreshFieldsActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.FireEventActionDef)) {
				{
					Write_FireEventActionDef(n, ns, (IxbeLix.Repository.RuleElements.FireEventActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef)) {
				{
					Write_ExecuteWorkflowActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteWorkflowActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef)) {
				{
					Write_ExecuteRestServiceActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteRestServiceActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef)) {
				{
					Write_ExecuteWebServiceOperationActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteWebServiceOperationActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef)) {
				{
					Write_ExecuteXPathQueryActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteXPathQueryActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef)) {
				{
					Write_ExecuteSqlQueryActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteActionDef)) {
				{
					Write_ExecuteActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.DeclareVariableActionDef)) {
				{
					Write_DeclareVariableActionDef(n, ns, (IxbeLix.Repository.RuleElements.DeclareVariableActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.CopyEntityActionDef)) {
				{
					Write_CopyEntityActionDef(n, ns, (IxbeLix.Repository.RuleElements.CopyEntityActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.ClearCollectionActionDef)) {
				{
					Write_ClearCollectionActionDef(n, ns, (IxbeLix.Repository.RuleElements.ClearCollectionActionDef)o, isNullable, true);
				}
				return;
			}
			if (t == typeof(IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef)) {
				{
					Write_AddCollectionMemberActionDef(n, ns, (IxbeLix.Repository.RuleElements.AddCollectionMemberActionDef)o, isNullable, true);
				}
				return;
			}
			// Unlike the other branches, the writer called here is not named after the type it
			// receives.
			if (t == typeof(IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef)) {
				{
					Write_HybridExecuteDecisionActionDef(n, ns, (IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef)o, isNullable, true);
				}
				return;
			}
			// Reached only when the runtime type equals none of the listed types, for example an
			// unlisted subclass of RuleActionDef.
			throw CreateUnknownTypeException(o);
		}

		/// <summary>
		/// Writes an exclusive rule: the shared repository attributes and elements, versions, then
		/// the default root object, the condition rules, the default sub-rules and the context
		/// version settings, in that fixed child order.
		/// </summary>
		private void Write_ExclusiveRuleDef(string n, string ns, IxbeLix.Repository.RuleElements.ExclusiveRuleDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			// With needType false the runtime type must equal ExclusiveRuleDef exactly, so a
			// subclass throws here; a caller passing needType true skips this test entirely.
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExclusiveRuleDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ExclusiveRuleDef", "http://www.ixbelix.com/XmlSchema/Schema");
			// Called directly after the start element and before any element content, the only
			// position in which an XmlWriter accepts attributes on this element.
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			// The root object is passed with isNullable false and needType false, so its runtime
			// type must be exactly ExclusiveRuleDefaultRootDef or the callee throws.
			Write_ExclusiveRuleDefaultRootDef("DefaultSubRulesRoot", "http://www.ixbelix.com/XmlSchema/Schema", o.DefaultSubRulesRoot, false, false);
			// The explicit collection casts throw InvalidCastException if the property holds a
			// different collection type; a null property casts to null without error and is passed
			// on as is.
			Write_SimpleRuleDefCollection("Conditions", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.SimpleRuleDefCollection)(o.Conditions)));
			Write_RuleElementDefCollection("DefaultSubRules", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.RuleElementDefCollection)(o.DefaultSubRules)));
			Write_ContextVersionSettings((o));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes only the shared repository parts and versions, with no content of its own; unlike
		/// ExclusiveRuleDef it writes no context version settings.
		/// </summary>
		private void Write_ExclusiveRuleDefaultRootDef(string n, string ns, IxbeLix.Repository.RuleElements.ExclusiveRuleDefaultRootDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExclusiveRuleDefaultRootDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ExclusiveRuleDefaultRootDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes the same child sequence as Write_SimpleRuleDef below, under its own type name:
		/// Condition, then SubRules only when SubRulesSpecified, then the context version settings.
		/// </summary>
		private void Write_WhileRuleDef(string n, string ns, IxbeLix.Repository.RuleElements.WhileRuleDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.WhileRuleDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "WhileRuleDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			Write_CalcDef("Condition", "http://www.ixbelix.com/XmlSchema/Schema", o.Condition, false, false);
			// When SubRulesSpecified is false the SubRules element is left out entirely, whatever
			// the collection holds.
			if (o.SubRulesSpecified) {
				Write_RuleElementDefCollection("SubRules", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.RuleElementDefCollection)(o.SubRules)));
			}
			Write_ContextVersionSettings((o));
			WriteEndElement(o);
		}

		/// <summary>
		/// With needType false the runtime type decides: an exact SimpleRuleDef is written here, a
		/// WhileRuleDef is handed to its own writer with needType true, and any other type throws.
		/// With needType true no check runs, so the object is written with the SimpleRuleDef type
		/// name and only the SimpleRuleDef parts, whatever its runtime type.
		/// </summary>
		private void Write_SimpleRuleDef(string n, string ns, IxbeLix.Repository.RuleElements.SimpleRuleDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType) {
				System.Type t = o.GetType();
				// An exact SimpleRuleDef matches this empty branch and continues to the common
				// writing code after the if block.
				if (t == typeof(IxbeLix.Repository.RuleElements.SimpleRuleDef)) {
				} else if (t == typeof(IxbeLix.Repository.RuleElements.WhileRuleDef)) {
					{
						Write_WhileRuleDef(n, ns, (IxbeLix.Repository.RuleElements.WhileRuleDef)o, isNullable, true);
					}
					return;
				} else throw CreateUnknownTypeException(o);
			}
			WriteXsiTypeStartElement(n, ns, o, needType, "SimpleRuleDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			Write_CalcDef("Condition", "http://www.ixbelix.com/XmlSchema/Schema", o.Condition, false, false);
			if (o.SubRulesSpecified) {
				Write_RuleElementDefCollection("SubRules", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.RuleElementDefCollection)(o.SubRules)));
			}
			Write_ContextVersionSettings((o));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes one decision: the shared repository parts, its DecisionID and two node lists.
		/// Unlike the rule writers in this file it writes neither element versions nor context
		/// version settings.
		/// </summary>
		private void Write_DecisionDef(string n, string ns, IxbeLix.Repository.DecisionTables.DecisionDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.DecisionDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "DecisionDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			// XmlConvert writes the Guid in the plain form that XmlConvert.ToGuid reads back, so the
			// ID survives a save and load unchanged.
			WriteElementStringRaw("DecisionID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.DecisionID))));
			// A null list writes no ConditionNodes element at all, while an empty list writes an
			// empty wrapper, so the output keeps null and empty apart. Entries are passed with
			// isNullable true, unlike single child objects such as Condition, which use false.
			IxbeLix.Repository.DecisionTables.ConditionNodeDefCollection a_ConditionNodes = o.ConditionNodes;
			if (a_ConditionNodes != null) {
				WriteStartElement("ConditionNodes", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				// Walking by index keeps the element order in the XML equal to the list order.
				for (int ia_ConditionNodes = 0; ia_ConditionNodes < a_ConditionNodes.Count; ia_ConditionNodes++) {
					Write_ConditionNodeDef("ConditionNodeDef", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ConditionNodeDef)(a_ConditionNodes[ia_ConditionNodes])), true, false);
				}
				WriteEndElement();
			}
			IxbeLix.Repository.DecisionTables.ActionNodeDefCollection a_ActionNodes = o.ActionNodes;
			if (a_ActionNodes != null) {
				WriteStartElement("ActionNodes", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_ActionNodes = 0; ia_ActionNodes < a_ActionNodes.Count; ia_ActionNodes++) {
					Write_ActionNodeDef("ActionNodeDef", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ActionNodeDef)(a_ActionNodes[ia_ActionNodes])), true, false);
				}
				WriteEndElement();
			}
			WriteEndElement(o);
		}

		/// <summary>
		/// Both IDs are written on every call, with no Specified gate. Write_ConditionNodeDef below
		/// writes the same two elements in the same order and differs only in the type it checks
		/// and the type name it passes.
		/// </summary>
		private void Write_ActionNodeDef(string n, string ns, IxbeLix.Repository.DecisionTables.ActionNodeDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ActionNodeDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ActionNodeDef", "http://www.ixbelix.com/XmlSchema/Schema");
			WriteElementStringRaw("SourceDimensionID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.SourceDimensionID))));
			WriteElementStringRaw("SourceValueID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.SourceValueID))));
			WriteEndElement(o);
		}

		private void Write_ConditionNodeDef(string n, string ns, IxbeLix.Repository.DecisionTables.ConditionNodeDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ConditionNodeDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ConditionNodeDef", "http://www.ixbelix.com/XmlSchema/Schema");
			WriteElementStringRaw("SourceDimensionID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.SourceDimensionID))));
			WriteElementStringRaw("SourceValueID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.SourceValueID))));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes an action column of a decision table: optional DisplayName, DimensionID,
		/// FieldName, the list of action values, two flags and the value-list reference, in that
		/// order.
		/// </summary>
		private void Write_ActionDimensionDef(string n, string ns, IxbeLix.Repository.DecisionTables.ActionDimensionDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ActionDimensionDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ActionDimensionDef", "http://www.ixbelix.com/XmlSchema/Schema");
			if (o.DisplayNameSpecified) {
				WriteElementString("DisplayName", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ActionDimensionDef)(o)).DisplayName);
			}
			WriteElementStringRaw("DimensionID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.DimensionID))));
			// FieldName has no Specified gate and is written on every call, unlike DisplayName
			// above.
			WriteElementString("FieldName", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ActionDimensionDef)(o)).FieldName);
			// The repeated casts of o to its own declared type change nothing at run time; they
			// only select the property.
			IxbeLix.Repository.DecisionTables.ActionValueDefCollection a_ActionValues = ((IxbeLix.Repository.DecisionTables.ActionDimensionDef)(o)).ActionValues;
			if (a_ActionValues != null) {
				WriteStartElement("ActionValues", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				// Null list means no ActionValues element, empty list means an empty wrapper; each
				// entry is written in index order with isNullable true.
				for (int ia_ActionValues = 0; ia_ActionValues < a_ActionValues.Count; ia_ActionValues++) {
					Write_ActionValueDef("ActionValueDef", "http://www.ixbelix.com/XmlSchema/Schema", ((System.Collections.ObjectModel.Collection<IxbeLix.Repository.DecisionTables.ActionValueDef>)(a_ActionValues))[ia_ActionValues], true, false);
				}
				WriteEndElement();
			}
			// Both flags are written on every call, as the lowercase true or false that XmlConvert
			// produces for a bool.
			WriteElementStringRaw("UseLanguageRules", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.UseLanguageRules))));
			WriteElementStringRaw("UseFieldsValueList", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.UseFieldsValueList))));
			// ValueList follows UseFieldsValueList here, while Write_ConditionDimensionDef writes
			// them the other way round, so the two element orders are not interchangeable.
			Write_ValueListReferenceDef("ValueList", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ActionDimensionDef)(o)).ValueList, false, false);
			WriteEndElement(o);
		}

		/// <summary>
		/// Splits framing from content: this method opens and closes the element and leaves the
		/// children to Write_ActionValueDefContents, which writes no element of its own and so can
		/// fill an element opened by any caller.
		/// </summary>
		private void Write_ActionValueDef(string n, string ns, IxbeLix.Repository.DecisionTables.ActionValueDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ActionValueDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ActionValueDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_ActionValueDefContents(o);
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes ValueID, Tokens, an optional ActionType, an optional IsFromMasterList and the
		/// rule element, all into whatever element is currently open.
		/// </summary>
		public void Write_ActionValueDefContents(IxbeLix.Repository.DecisionTables.ActionValueDef o)
		{
			WriteElementStringRaw("ValueID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.ValueID))));
			// Tokens is cast to IXmlSerializable and written through that interface; a non-null
			// value that does not implement it throws InvalidCastException at the cast, while null
			// passes the cast unchanged.
			WriteSerializable(((System.Xml.Serialization.IXmlSerializable)(o.Tokens)), "Tokens", "http://www.ixbelix.com/XmlSchema/Schema", false, true);
			// ActionType is written only when ActionTypeSpecified is true; the enum goes through
			// GetActionTypes, which throws for any value it does not name.
			if (o.ActionTypeSpecified) {
				WriteElementString("ActionType", "http://www.ixbelix.com/XmlSchema/Schema", GetActionTypes(o.ActionType));
			}
			if (o.IsFromMasterListSpecified) {
				WriteElementStringRaw("IsFromMasterList", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.IsFromMasterList))));
			}
			// The as operator turns a RuleElement that is not a RuleElementDef into null instead
			// of throwing, so such a value is passed on with isNullable false exactly like a
			// missing one. Write_LanguageRuleDefContents uses a direct cast at the same step,
			// which throws instead.
			Write_RuleElementDef("RuleElement", "http://www.ixbelix.com/XmlSchema/Schema", o.RuleElement as IxbeLix.Repository.RuleElements.RuleElementDef, false, false);
		}

		/// <summary>
		/// Maps the two named ActionTypes members to their names. Any other value, such as one cast
		/// from an integer that equals neither member, throws; the value is widened to long and
		/// printed with the invariant culture, so the number in the message does not depend on the
		/// thread's culture.
		/// </summary>
		string GetActionTypes(IxbeLix.Repository.DecisionTables.ActionTypes v)
		{
			switch (v) {
				case IxbeLix.Repository.DecisionTables.ActionTypes.SetValue: return "SetValue";
				case IxbeLix.Repository.DecisionTables.ActionTypes.Notification: return "Notification";
				default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.DecisionTables.ActionTypes");
			}
		}


		/// <summary>
		/// Writes a condition column: optional DisplayName, DimensionID, three optional flags,
		/// Name, TargetExpression, TargetDataType, the list of condition values, the value-list
		/// reference and UseFieldsValueList, in that order.
		/// </summary>
		private void Write_ConditionDimensionDef(string n, string ns, IxbeLix.Repository.DecisionTables.ConditionDimensionDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ConditionDimensionDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ConditionDimensionDef", "http://www.ixbelix.com/XmlSchema/Schema");
			if (o.DisplayNameSpecified) {
				WriteElementString("DisplayName", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).DisplayName);
			}
			WriteElementStringRaw("DimensionID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.DimensionID))));
			// Each of the three flags depends only on its own Specified property; with Specified
			// true a false flag is still written, as false, and with Specified false the element
			// is left out.
			if (o.AllowExpressionSpecified) {
				WriteElementStringRaw("AllowExpression", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.AllowExpression))));
			}
			if (o.LimitToListSpecified) {
				WriteElementStringRaw("LimitToList", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.LimitToList))));
			}
			if (o.AllowNullValuesSpecified) {
				WriteElementStringRaw("AllowNullValues", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.AllowNullValues))));
			}
			WriteElementString("Name", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).Name);
			WriteElementString("TargetExpression", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).TargetExpression);
			// Write_DataType turns TargetDataType into the string written as the element text.
			WriteElementString("TargetDataType", "http://www.ixbelix.com/XmlSchema/Schema", Write_DataType(((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).TargetDataType));
			IxbeLix.Repository.DecisionTables.ConditionValueDefCollection a_ConditionValues = ((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).ConditionValues;
			// Same null versus empty rule as the other inline lists: no wrapper for null, an empty
			// wrapper for an empty list.
			if (a_ConditionValues != null) {
				WriteStartElement("ConditionValues", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_ConditionValues = 0; ia_ConditionValues < a_ConditionValues.Count; ia_ConditionValues++) {
					Write_ConditionValueDef("ConditionValueDef", "http://www.ixbelix.com/XmlSchema/Schema", ((System.Collections.ObjectModel.Collection<IxbeLix.Repository.DecisionTables.ConditionValueDef>)(a_ConditionValues))[ia_ConditionValues], true, false);
				}
				WriteEndElement();
			}
			Write_ValueListReferenceDef("ValueList", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.DecisionTables.ConditionDimensionDef)(o)).ValueList, false, false);
			WriteElementStringRaw("UseFieldsValueList", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.UseFieldsValueList))));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes one condition value: an optional LastAuthoringView attribute, then ValueID,
		/// Tokens, ConditionType and an optional IsFromMasterList.
		/// </summary>
		private void Write_ConditionValueDef(string n, string ns, IxbeLix.Repository.DecisionTables.ConditionValueDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.ConditionValueDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "ConditionValueDef", "http://www.ixbelix.com/XmlSchema/Schema");
			// The attribute is written before ValueID because an XmlWriter accepts attributes only
			// while the start tag is still open; moving it after any child element would fail.
			if (o.LastAuthoringViewSpecified) {
				WriteAttribute("LastAuthoringView", "", Write_AuthoringView(((IxbeLix.Repository.DecisionTables.ConditionValueDef)(o)).LastAuthoringView));
			}
			WriteElementStringRaw("ValueID", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((global::System.Guid)(o.ValueID))));
			WriteSerializable(((System.Xml.Serialization.IXmlSerializable)(o.Tokens)), "Tokens", "http://www.ixbelix.com/XmlSchema/Schema", false, true);
			// ConditionType has no Specified gate, unlike ActionType in
			// Write_ActionValueDefContents, so it is written on every call and an unnamed value
			// throws from GetConditionTypes.
			WriteElementString("ConditionType", "http://www.ixbelix.com/XmlSchema/Schema", GetConditionTypes(o.ConditionType));
			if (o.IsFromMasterListSpecified) {
				WriteElementStringRaw("IsFromMasterList", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.IsFromMasterList))));
			}
			WriteEndElement(o);
		}

		/// <summary>
		/// Maps each of the ten named ConditionTypes members to its own name; any other value
		/// throws in the same way as GetActionTypes, with the number printed in the invariant
		/// culture.
		/// </summary>
		string GetConditionTypes(IxbeLix.Repository.DecisionTables.ConditionTypes v)
		{
			switch (v) {
				case IxbeLix.Repository.DecisionTables.ConditionTypes.EqualTo: return "EqualTo";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.Among: return "Among";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.NotEqualTo: return "NotEqualTo";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.GreaterThan: return "GreaterThan";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.EqualToOrGreaterThan: return "EqualToOrGreaterThan";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.LessThan: return "LessThan";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.EqualToOrLessThan: return "EqualToOrLessThan";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.Between: return "Between";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.Expression: return "Expression";
				case IxbeLix.Repository.DecisionTables.ConditionTypes.None: return "None";
				default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.DecisionTables.ConditionTypes");
			}
		}

		/// <summary>
		/// Writes a whole decision table: shared parts and versions, then the Conditions, Actions
		/// and Decisions lists, two optional flags, the context version settings, the optional
		/// SortOrder list and UseCompatibilityMode. Each list entry goes through the matching
		/// writer above, so a table is written by recursion down to single condition and action
		/// values.
		/// </summary>
		private void Write_DecisionTableDef(string n, string ns, IxbeLix.Repository.DecisionTables.DecisionTableDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.DecisionTables.DecisionTableDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "DecisionTableDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			IxbeLix.Repository.DecisionTables.ConditionDimensionDefCollection a_Conditions = ((IxbeLix.Repository.DecisionTables.DecisionTableDef)(o)).Conditions;
			if (a_Conditions != null) {
				WriteStartElement("Conditions", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_Conditions = 0; ia_Conditions < a_Conditions.Count; ia_Conditions++) {
					Write_ConditionDimensionDef("ConditionDimensionDef", "http://www.ixbelix.com/XmlSchema/Schema", ((System.Collections.ObjectModel.Collection<IxbeLix.Repository.DecisionTables.ConditionDimensionDef>)(a_Conditions))[ia_Conditions], true, false);
				}
				WriteEndElement();
			}
			IxbeLix.Repository.DecisionTables.ActionDimensionDefCollection a_Actions = ((IxbeLix.Repository.DecisionTables.DecisionTableDef)(o)).Actions;
			if (a_Actions != null) {
				WriteStartElement("Actions", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_Actions = 0; ia_Actions < a_Actions.Count; ia_Actions++) {
					Write_ActionDimensionDef("ActionDimensionDef", "http://www.ixbelix.com/XmlSchema/Schema", ((System.Collections.ObjectModel.Collection<IxbeLix.Repository.DecisionTables.ActionDimensionDef>)(a_Actions))[ia_Actions], true, false);
				}
				WriteEndElement();
			}
			IxbeLix.Repository.DecisionTables.DecisionDefCollection a_Decisions = ((IxbeLix.Repository.DecisionTables.DecisionTableDef)(o)).Decisions;
			if (a_Decisions != null) {
				WriteStartElement("Decisions", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_Decisions = 0; ia_Decisions < a_Decisions.Count; ia_Decisions++) {
					Write_DecisionDef("DecisionDef", "http://www.ixbelix.com/XmlSchema/Schema", ((System.Collections.ObjectModel.Collection<IxbeLix.Repository.DecisionTables.DecisionDef>)(a_Decisions))[ia_Decisions], true, false);
				}
				WriteEndElement();
			}
			// Exhaustive and ExitOnFirstTrue are gated by separate Specified flags, so both, one
			// or neither may appear.
			if (o.ExhaustiveSpecified) {
				WriteElementStringRaw("Exhaustive", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.Exhaustive))));
			}
			if (o.ExitOnFirstTrueSpecified) {
				WriteElementStringRaw("ExitOnFirstTrue", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.ExitOnFirstTrue))));
			}
			// Here the context version settings sit between the flags and SortOrder rather than
			// last, so moving this call changes where that element appears in the output.
			Write_ContextVersionSettings((o));
			// SortOrder needs both SortOrderSpecified true and a non-null list; if either fails no
			// SortOrder element is written, while a specified empty list still writes an empty
			// wrapper.
			if (o.SortOrderSpecified) {
				IxbeLix.Repository.NameSortOrderDefCollection a_SortOrder = ((IxbeLix.Repository.DecisionTables.DecisionTableDef)(o)).SortOrder;
				if (a_SortOrder != null) {
					WriteStartElement("SortOrder", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
					for (int ia_SortOrder = 0; ia_SortOrder < a_SortOrder.Count; ia_SortOrder++) {
						Write_NameSortOrderDef("NameSortOrderDef", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.NameSortOrderDef)(a_SortOrder[ia_SortOrder])), true, false);
					}
					WriteEndElement();
				}
			}
			// Written on every call, as the last child element of the table.
			WriteElementStringRaw("UseCompatibilityMode", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.UseCompatibilityMode))));
			WriteEndElement(o);
		}

		/// <summary>
		/// Opens and closes a language rule element and leaves its content to
		/// Write_LanguageRuleDefContents, which writes no start or end element itself.
		/// </summary>
		private void Write_LanguageRuleDef(string n, string ns, IxbeLix.Repository.RuleElements.LanguageRuleDef o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.LanguageRuleDef))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "LanguageRuleDef", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_LanguageRuleDefContents(o);
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes the shared attributes first, so whatever element it fills must still have an open
		/// start tag when this is called; the rule element and the context version settings follow.
		/// </summary>
		public void Write_LanguageRuleDefContents(IxbeLix.Repository.RuleElements.LanguageRuleDef o)
		{
			Write_RuleRepositoryDefBase_XmlAttributes(o);
			Write_RuleRepositoryDefBase_XmlElements(o);
			Write_RuleElementDefVersions((o));
			// The direct cast throws InvalidCastException for a non-null RuleElement that is not a
			// RuleElementDef; a null RuleElement passes the cast and is handed on with isNullable
			// false.
			Write_RuleElementDef("RuleElement", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.RuleElementDef)(((IxbeLix.Repository.RuleElements.LanguageRuleDef)(o)).RuleElement)), false, false);
			Write_ContextVersionSettings((o));
		}

		/// <summary>
		/// Writes one designer item: its Layout, the rule element it holds as Value, and
		/// OutcastStatus as the text returned by GetOutcastStatus, in that order.
		/// </summary>
		private void Write_RuleFlowDesignerItemState(string n, string ns, IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "RuleFlowDesignerItemState", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_RuleFlowDesignerItemLayout("Layout", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemLayout)(o.Layout)), false, false);
			Write_RuleElementDef("Value", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleElements.RuleElementDef)(o.Value)), false, false);
			WriteElementString("OutcastStatus", "http://www.ixbelix.com/XmlSchema/Schema", GetOutcastStatus(o.OutcastStatus));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes the Items list, then the Connections list, then IsSelection; each list is left
		/// out when null and written as an empty wrapper when empty, and each entry goes through
		/// its own writer with isNullable true.
		/// </summary>
		private void Write_RuleFlowDesignerState(string n, string ns, IxbeLix.Repository.RuleFlow.RuleFlowDesignerState o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleFlow.RuleFlowDesignerState))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "RuleFlowDesignerState", "http://www.ixbelix.com/XmlSchema/Schema");
			System.Collections.Generic.List<IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState> a_Items = ((IxbeLix.Repository.RuleFlow.RuleFlowDesignerState)(o)).Items;
			if (a_Items != null) {
				WriteStartElement("Items", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_Items = 0; ia_Items < a_Items.Count; ia_Items++) {
					Write_RuleFlowDesignerItemState("RuleFlowDesignerItemState", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleFlow.RuleFlowDesignerItemState)(a_Items[ia_Items])), true, false);
				}
				WriteEndElement();
			}
			System.Collections.Generic.List<IxbeLix.Repository.RuleFlow.RuleFlowConnectionState> a_Connections = ((IxbeLix.Repository.RuleFlow.RuleFlowDesignerState)(o)).Connections;
			if (a_Connections != null) {
				WriteStartElement("Connections", "http://www.ixbelix.com/XmlSchema/Schema", null, false);
				for (int ia_Connections = 0; ia_Connections < a_Connections.Count; ia_Connections++) {
					Write_RuleFlowConnectionState("RuleFlowConnectionState", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.RuleFlow.RuleFlowConnectionState)(a_Connections[ia_Connections])), true, false);
				}
				WriteEndElement();
			}
			WriteElementStringRaw("IsSelection", "http://www.ixbelix.com/XmlSchema/Schema", System.Xml.XmlConvert.ToString(((bool)(o.IsSelection))));
			WriteEndElement(o);
		}

		/// <summary>
		/// Writes only the connection's Layout inside its element; the explicit cast throws if
		/// Layout holds a non-null object that is not a ConnectionLayout.
		/// </summary>
		private void Write_RuleFlowConnectionState(string n, string ns, IxbeLix.Repository.RuleFlow.RuleFlowConnectionState o, bool isNullable, bool needType)
		{
			if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
			if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleFlow.RuleFlowConnectionState))) throw CreateUnknownTypeException(o);
			WriteXsiTypeStartElement(n, ns, o, needType, "RuleFlowConnectionState", "http://www.ixbelix.com/XmlSchema/Schema");
			Write_ConnectionLayout("Layout", "http://www.ixbelix.com/XmlSchema/Schema", ((IxbeLix.Repository.Designer.ConnectionLayout)(o.Layout)), false, false);
			WriteEndElement(o);
		}

		/// <summary>
		/// Maps the three named RuleFlowShapeTextSource members to their names and throws, with the
		/// invariant-culture number, for any other value.
		/// </summary>
		string GetRuleFlowShapeTextSource(IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource v)
		{
			switch (v) {
				case IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Value: return "Value";
				case IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Alias: return "Alias";
				case IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource.Name: return "Name";
				default: throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.RuleFlow.RuleFlowShapeTextSource");
			}
		}

	}
}
