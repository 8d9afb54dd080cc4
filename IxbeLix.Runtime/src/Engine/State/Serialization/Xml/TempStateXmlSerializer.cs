/*
 * Writes an XML snapshot of one state container: the fields marked as temp and the current
 * outcomes of its rules, all read for a given dependency scope, frame id and value stack.
 * WriteTempXml is the entry point. It opens a TempState wrapper, writes fields through
 * WriteTempFieldXml (which recurses into complex fields and collections) and then writes rule sets
 * through WriteRuleSetXml. Rule output passes through the list overload of WriteRuleValueXml,
 * which sends each logic item by type to the exclusive-rule, decision-table and legacy writers;
 * these call back into it for nested logic. Boolean outcomes appear as value attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Serialization.Xml
{
    internal static class TempStateXmlSerializer
    {
        private static void WriteTempFieldXml(XmlWriter writer, StateContainer container, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            // Attribute fields are written in a first pass because XmlWriter accepts attributes on
            // the open element only before any child content. The second loop then writes child
            // elements.
            foreach (var field in container.ContainerInfo.NonSystemFields.Where(field => field.XmlIsAttribute && field.IsMarkedAsTempField))
            {
                var value = container.GetElement(field).GetValue(scope, frameId, stack);
                if (value == null) continue;
                // A temp attribute whose type has no XSD mapping is written as a string holding
                // the type's name instead of its value.
                if (!field.DataType.TryGetXsdDataType(out var xsdDataType))
                {
                    xsdDataType = XsdDataType.String;
                    value = field.DataType.Name;
                }
                // Date values are converted to DateTime before serializing, and all other values
                // pass through unchanged.
                XsdDataTypeSerializer.SerializeAttribute(writer, xsdDataType, field.Name, string.Empty, (value as Date?)?.ToDateTime() ?? value);
            }
            // XSD-typed child fields are written only if marked temp. Complex fields and
            // collections are always descended into, so temp fields nested inside them are
            // reached, and their wrapper elements appear even when nothing inside is temp.
            foreach (var field in container.ContainerInfo.NonSystemFields.Where(field => !field.XmlIsAttribute))
            {
                if (field.DataType.TryGetXsdDataType(out var xsdDataType))
                {
                    if (!field.IsMarkedAsTempField) continue;
                    var value = container.GetElement(field).GetValue(scope, frameId, stack);
                    if (value == null) continue;
                    XsdDataTypeSerializer.SerializeElement(writer, xsdDataType, field.Name, string.Empty, (value as Date?)?.ToDateTime() ?? value);
                }
                else if (field.IsComplexField)
                {
                    var value = (StateContainer)container.GetElement(field).GetValue(scope, frameId, stack);
                    if (value == null) continue;
                    writer.WriteStartElement(field.Name);
                    WriteTempFieldXml(writer, value, scope, frameId, stack);
                    writer.WriteEndElement();
                }
                else if (field.IsComplexCollection)
                {
                    var values = (StateCollection)container.GetElement(field).GetValue(scope, frameId, stack);
                    if (values == null) continue;
                    // Each member gets its own element with the field's name, so a collection of
                    // three members yields three sibling elements.
                    foreach (var member in values.GetMembers())
                    {
                        writer.WriteStartElement(field.Name);
                        WriteTempFieldXml(writer, member.MemberValue, scope, frameId, stack);
                        writer.WriteEndElement();
                    }
                }
                else if (field.IsMarkedAsTempField) 
                {
                    // Entity references are written as element ids rather than recursed into. A
                    // collection gives one Int element per member.
                    if (field.IsEntityCollection)
                    {
                        var values = (StateCollection)container.GetElement(field).GetValue(scope, frameId, stack);
                        if (values == null) continue;
                        foreach (var member in values.GetMembers())
                            XsdDataTypeSerializer.SerializeElement(writer, XsdDataType.Int, field.Name, string.Empty, member.MemberValue.GetElementId());
                    }
                    else if (field.IsEntityField)
                    {
                        var entity = (StateContainer) container.GetElement(field).GetValue(scope, frameId, stack);
                        if (entity == null)
                            continue;
                        XsdDataTypeSerializer.SerializeElement(writer, XsdDataType.Int, field.Name, string.Empty, entity.GetElementId());
                    }
                }
            }
        }

        private static void WriteRuleSetXml(XmlWriter writer, StateContainer container, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            // Each rule set of the container gets one element named after it, holding its child
            // logic.
            foreach (var ruleSet in container.ContainerInfo.Values.OfType<IRuleSetInfo>())
            {
                writer.WriteStartElement(ruleSet.Name);
                WriteRuleValueXml(writer, container, ruleSet.ChildLogic, scope, frameId, stack);
                writer.WriteEndElement();
            }
        }

        private static void WriteOptimizedExclusiveRuleXml(XmlWriter writer, StateContainer container, IOptimizedExclusiveRuleInfo info, string rootName, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            var valueNode = info.InnerLogic.OfType<IOptimizedExclusiveRuleValueInfo>().FirstOrDefault();
            // Without a value node nothing is written, not even the root element.
            if (valueNode == null) return;
            writer.WriteStartElement(rootName);

            IOptimizedRuleInfo matchingRule = null;
            var foundTrue = false;
            // Looks for the first condition whose value parses as true. Null values are skipped. A
            // parsed false leaves matchingRule on that condition with foundTrue false, and an
            // unparseable value sets matchingRule back to null. Example: the values false, null,
            // true end on the third condition with foundTrue true; the values false, null end on
            // the first condition with foundTrue false.
            foreach (var condition in valueNode.Conditions)
            {
                var value = container.GetElement(condition).GetValue(scope, frameId, stack);
                if (value == null) continue;

                matchingRule = condition;
                if (!bool.TryParse(value.ToString(), out var booleanValue))
                {
                    matchingRule = null;
                    continue;
                }

                foundTrue = booleanValue;
                if (foundTrue) break;
            }

            // Every condition is written, whether or not it matched. When matchingRule is set,
            // only the matched condition gets value true if a true was found, and all others get
            // false. When matchingRule is null, no value attributes appear.
            foreach (var condition in valueNode.Conditions)
            {
                writer.WriteStartElement(condition.Name);
                if (matchingRule != null)
                    writer.WriteAttributeString("value", foundTrue ? ReferenceEquals(condition, matchingRule) ? "true" : "false" : "false");
                WriteRuleValueXml(writer, container, condition.ThenLogic, scope, frameId, stack);
                writer.WriteEndElement();
            }

            // Otherwise gets value true exactly when a condition was evaluated but none was true.
            // It is written only when default rules exist.
            if (valueNode.DefaultRules_HasMembers)
            {
                writer.WriteStartElement("Otherwise");
                if (matchingRule != null)
                    writer.WriteAttributeString("value", foundTrue ? "false" : "true");
                WriteRuleValueXml(writer, container, valueNode.DefaultRules, scope, frameId, stack);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteSequentialExclusiveRuleXml(XmlWriter writer, StateContainer container, IExclusiveRuleInfo info, string rootName, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            // Unlike the optimized form, this writes the root element unconditionally. The
            // condition scan and the value attributes follow the same rules as in
            // WriteOptimizedExclusiveRuleXml.
            writer.WriteStartElement(rootName);

            IExclusiveRuleConditionInfo matchingRule = null;
            var foundTrue = false;
            foreach (var condition in info.Conditions)
            {
                var value = container.GetElement(condition).GetValue(scope, frameId, stack);
                if (value == null) continue;

                matchingRule = condition;
                if (!bool.TryParse(value.ToString(), out var booleanValue))
                {
                    matchingRule = null;
                    continue;
                }

                foundTrue = booleanValue;
                if (foundTrue) break;
            }

            foreach (var condition in info.Conditions)
            {
                writer.WriteStartElement(condition.Name);
                if (matchingRule != null)
                    writer.WriteAttributeString("value", foundTrue ? matchingRule == condition ? "true" : "false" : "false");
                WriteRuleValueXml(writer, container, condition.ChildLogic, scope, frameId, stack);
                writer.WriteEndElement();
            }

            // Otherwise is emitted only when it exists and has child logic.
            if (info.OtherwiseLogic != null && info.OtherwiseLogic.ChildLogic.Any())
            {
                writer.WriteStartElement("Otherwise");
                if (matchingRule != null)
                    writer.WriteAttributeString("value", foundTrue ? "false" : "true");
                WriteRuleValueXml(writer, container, info.OtherwiseLogic.ChildLogic, scope, frameId, stack);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteDecisionTableXml(XmlWriter writer, StateContainer container, IDecisionTableInfo decisionTableInfo, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            writer.WriteStartElement(decisionTableInfo.Name);

            // Row outcomes come from the decision table element's stored row results rather than
            // from GetValue.
            var decisionTable = (DecisionTableElement)container.GetElementByIInfo(decisionTableInfo);
            
            foreach (var row in decisionTableInfo.Rows)
            {
                // Rows are named from a one-based index, so RowIndex 0 becomes Row1. A row with no
                // result gets no value attribute.
                writer.WriteStartElement($"Row{row.RowIndex + 1}");
                var result = decisionTable.GetRowResult(row.RowIndex);
                if (result.HasValue)
                {
                    writer.WriteAttributeString("value", result.Value ? "true" : "false");
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        private static void WriteLegacyDecisionTableXml(XmlWriter writer, StateContainer container, ILogicVersionSetInfo info, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            // Only the first default logic item is used, and with none nothing is written. The
            // type tests below choose the writer, and each names its root element after the logic
            // version set.
            var defaultRule = info.DefaultLogic.FirstOrDefault();
            if (defaultRule == null) return;

            if (defaultRule is IOptimizedExclusiveRuleInfo optimizedExclusiveRule)
            {
                WriteOptimizedExclusiveRuleXml(writer, container, optimizedExclusiveRule, info.Name, scope, frameId, stack);
            }

            if (defaultRule is IExclusiveRuleInfo sequenceExclusiveRule)
            {
                WriteSequentialExclusiveRuleXml(writer, container, sequenceExclusiveRule, info.Name, scope, frameId, stack);
                return;
            }

            if (defaultRule is IOptimizedRuleInfo optimizedRule)
            {
                writer.WriteStartElement(info.Name);
                WriteRuleValueXml(writer, container, optimizedRule.ChildLogicElements_ExcludingParameters, scope, frameId, stack);
                writer.WriteEndElement();
                return;
            }

            if (defaultRule is ISimpleRuleInfo simpleRule)
            {
                writer.WriteStartElement(info.Name);
                WriteRuleValueXml(writer, container, simpleRule.ChildLogicElements_ExcludingParameters, scope, frameId, stack);
                writer.WriteEndElement();
            }
        }

        private static void WriteRuleValueXml(XmlWriter writer, StateContainer container, IEnumerable<ILogicInfo> infos, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            // When an item implements several interfaces, branch order decides the writer: the
            // first matching test wins, and items that match none are skipped.
            foreach (var info in infos)
            {
                if (info is IOptimizedExclusiveRuleInfo optimizedExclusiveRule)
                {
                    WriteOptimizedExclusiveRuleXml(writer, container, optimizedExclusiveRule, info.Name, scope, frameId, stack);
                }
                else if (info is IExclusiveRuleInfo sequenceExclusiveRule)
                {
                    WriteSequentialExclusiveRuleXml(writer, container, sequenceExclusiveRule, info.Name, scope, frameId, stack);
                } 
                else if (info is IDecisionTableInfo decisionTable)
                {
                    WriteDecisionTableXml(writer, container, decisionTable, scope, frameId, stack);
                }
                else if (info is ILogicVersionSetInfo legacyDecisionTable && legacyDecisionTable.AssociatedSourceDefInfo is LegacyDecisionTableInfo)
                {
                    // Only version sets whose source is a LegacyDecisionTableInfo go here. Other
                    // version sets fall through to the later tests.
                    WriteLegacyDecisionTableXml(writer, container, legacyDecisionTable, scope, frameId, stack);
                }
                else if (info is ISimpleRuleInfo { IsLegacyDecisionTable: true } legacyDecisionTableRule)
                {
                    // Legacy decision table rules are written with emitRuleValue false, so they
                    // carry no value attribute of their own.
                    WriteRuleValueXml(writer, container, legacyDecisionTableRule, scope, frameId, stack, false);
                }
                else if (info is ILogicElementsContainerInfo ruleInfo)
                {
                    // Ordinary rule containers are written with emitRuleValue true, so their own
                    // boolean outcome is shown.
                    WriteRuleValueXml(writer, container, ruleInfo, scope, frameId, stack, true);
                }
            }
        }

        private static void WriteRuleValueXml(XmlWriter writer, StateContainer container, ILogicElementsContainerInfo ruleInfo, Dependencies.DependencyScope scope, long frameId, IValueStack stack, bool emitRuleValue)
        {
            var value = container.GetElementByIInfo(ruleInfo).GetValue(scope, frameId, stack);
            writer.WriteStartElement(ruleInfo.Name);
            // The attribute is written only when requested and when the value parses as a boolean:
            // "True" gives value="true", while null or non-boolean values leave it off. Child
            // logic then recurses through the list overload, with parameters excluded.
            if (emitRuleValue && value != null && bool.TryParse(value.ToString(), out var boolValue))
            {
                writer.WriteAttributeString("value", boolValue ? "true" : "false");
            }
            WriteRuleValueXml(writer, container, ruleInfo.ChildLogicElements_ExcludingParameters, scope, frameId, stack);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the temp state XML.
        /// </summary>
        public static void WriteTempXml(XmlWriter writer, StateContainer container, Dependencies.DependencyScope scope, long frameId, IValueStack stack)
        {
            writer.WriteStartElement("TempState");
            // The wrapper carries the container's element id. Inside it, one element named after
            // the container type holds the fields and rule sets.
            writer.WriteAttributeString("ElementId", container.GetElementId());

            writer.WriteStartElement(container.ContainerInfo.Name);
            // Fields are written only for authored entities, while rule sets are written for every
            // container.
            if (container.ContainerInfo.IsAuthoredEntity)
                WriteTempFieldXml(writer, container, scope, frameId, stack);
            WriteRuleSetXml(writer, container, scope, frameId, stack);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
    }
}
