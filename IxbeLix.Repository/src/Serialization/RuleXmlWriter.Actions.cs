/*
 * Turns rule action definitions, and the parameter, attachment and variable objects that belong to
 * them, into XML elements for a rule repository writer. Every Write_ method follows the same
 * order. It lets WriteNullElementIfNull handle a null object and rejects a runtime subtype when no
 * type marker is wanted. It then opens the element with the literal type name, writes the shared
 * base attributes and elements, writes its own fields in a fixed order, and closes with
 * WriteEndElement(o). Child lists become a wrapper element that holds one element per item, and
 * enum fields become text through small switch helpers that throw on unnamed values. Children are
 * written in the namespace held by Ns, not the ns argument, which only reaches the helpers that
 * handle the element itself.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    using System;
    using System.Xml.Serialization;
    using System.ComponentModel;
    using System.Xml;
    using System.Globalization;
    using IxbeLix.Repository;
    using IxbeLix.Repository.RuleElements;
    
    
    /// <remarks/>
    internal sealed partial class RuleXmlWriter {
        
        /// <summary>
        /// Writes one ExecuteMethodActionDef as an element named n. The order of the calls below is
        /// the order of the child elements in the output: base attributes, base elements, versions,
        /// three plain strings, then the optional ParameterValues list, so moving a call moves its
        /// element.
        /// </summary>
        private void Write_ExecuteMethodActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ExecuteMethodActionDef o, bool isNullable, bool needType) {
            // A true result ends the method before any other part of o is read; the type check
            // below calls o.GetType(), so it has to stay after this step.
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            // With needType false, only an object of exactly this type is accepted; an instance of
            // a derived type throws here instead of being written under the base type's name.
            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExecuteMethodActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            // Opens the element n in ns, handing over needType together with the literal type
            // name; from here on every child element is written in Ns whatever ns was passed in.
            WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteMethodActionDef", Ns);
            // Base attributes come first because they must be written while the start tag is still
            // open; once Write_RuleRepositoryDefBase_XmlElements has written a child, no attribute
            // can be added to this element.
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("AliasName", Ns, o.AliasName);
            WriteElementString("MethodName", Ns, o.MethodName);
            WriteElementString("MethodReturnAssignTo", Ns, o.MethodReturnAssignTo);
            {
                // The whole block is skipped when the collection is null, while a non-null empty
                // collection still yields an empty ParameterValues wrapper, so null and empty give
                // different XML.
                IxbeLix.Repository.RuleElements.ExecuteMethodActionParamDefCollection a = (o.ParameterValues);
                if ((a != null)) {
                    WriteStartElement("ParameterValues", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        // Each item becomes an ExecuteMethodActionParamDef element with isNullable
                        // true, so a null entry goes to WriteNullElementIfNull instead of being
                        // skipped, and with needType false, so an entry of a derived type throws;
                        // for a two-item list the loop runs with ia equal to 0 and then 1.
                        Write_ExecuteMethodActionParamDef("ExecuteMethodActionParamDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteMethodActionParamDef)(a[ia])), true, false);
                    }
                    // This parameterless call closes only the ParameterValues wrapper; the
                    // object's own element is closed by WriteEndElement(o) at the end of the
                    // method.
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Follows the same sequence as the method action, with a function name and a return target
        /// in place of the alias, method and return names, and with one extra IsAsync element after
        /// the parameter list.
        /// </summary>
        private void Write_ExecuteJavaScriptFunctionActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteJavaScriptFunctionActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("FunctionName", Ns, o.FunctionName);
            WriteElementString("FunctionReturnAssignTo", Ns, o.FunctionReturnAssignTo);
            {
                IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionParamDefCollection a = (o.ParameterValues);
                if ((a != null)) {
                    WriteStartElement("ParameterValues", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        // The element name passed here, ExecuteJavaScriptFunctionActionParamDef,
                        // is what appears in the XML, not the name of the method that writes it.
                        Write_ExecuteJavaScriptFunctionActionParameterDef("ExecuteJavaScriptFunctionActionParamDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionParamDef)(a[ia])), true, false);
                    }
                    WriteEndElement();
                }
            }
            // IsAsync is written on every call, false included; XmlConvert.ToString gives the
            // lowercase text true or false, which needs no escaping and can go through the raw
            // writer as is.
            WriteElementStringRaw("IsAsync", Ns, System.Xml.XmlConvert.ToString(((bool)(o.IsAsync))));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one JavaScript function argument: the shared base parts and a single ArgValue
        /// calc element. Unlike the action writers, it writes no versions block.
        /// </summary>
        private void Write_ExecuteJavaScriptFunctionActionParameterDef(string n, string ns, IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionParamDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExecuteJavaScriptFunctionActionParamDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteJavaScriptFunctionActionParamDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // The argument value is a calc definition written under the name ArgValue with
            // isNullable and needType both false.
            Write_CalcDef("ArgValue", Ns, o.ArgValue, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a notification action: NotificationType and NotificationMessage on every call,
        /// while NotificationMode and FieldName depend on their Specified flags.
        /// </summary>
        private void Write_FireNotificationActionDef(string n, string ns, IxbeLix.Repository.RuleElements.FireNotificationActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.FireNotificationActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "FireNotificationActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            // The enum is turned into element text by Write_NotificationType before it reaches
            // WriteElementString; the cast matches that helper's parameter type.
            WriteElementString("NotificationType", Ns, Write_NotificationType(((IxbeLix.Repository.NotificationType)(o.NotificationType))));
            // NotificationMode appears only when NotificationModeSpecified is true; with the flag
            // false the element is left out whatever the mode holds.
            if ((o.NotificationModeSpecified == true)) {
                WriteElementString("NotificationMode", Ns, GetNotificationMode(o.NotificationMode));
            }
            Write_CalcDef("NotificationMessage", Ns, o.NotificationMessage, false, false);
            // FieldName depends on its flag alone, so a non-null FieldName is dropped when
            // FieldNameSpecified is false.
            if ((o.FieldNameSpecified == true)) {
                WriteElementString("FieldName", Ns, o.FieldName);
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps the two named NotificationMode values to their member names. Any other value, such
        /// as one cast from the integer 7, reaches the default case and throws with the number
        /// formatted in the invariant culture as 7, together with the enum's full type name.
        /// </summary>
        private string GetNotificationMode(IxbeLix.Repository.NotificationMode v) {
            switch (v) {
                case IxbeLix.Repository.NotificationMode.Single:
                    return "Single";
                case IxbeLix.Repository.NotificationMode.Multiple:
                    return "Multiple";
                default:
                    throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.NotificationMode");
            }
        }
        
        /// <summary>
        /// Writes a remove-member action: the collection as a calc element, then the member index
        /// both as a calc element and as a plain MemberIndexExpression string, all three on every
        /// call, in that order.
        /// </summary>
        private void Write_RemoveCollectionMemberActionDef(string n, string ns, IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.RemoveCollectionMemberActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "RemoveCollectionMemberActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("Collection", Ns, o.Collection, false, false);
            Write_CalcDef("MemberIndex", Ns, o.MemberIndex, false, false);
            WriteElementString("MemberIndexExpression", Ns, o.MemberIndexExpression);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a mail action. The server is a plain string; sender, display name, recipient,
        /// subject and body are each calc elements; then come IsHtml and the optional attachment
        /// list.
        /// </summary>
        private void Write_SendMailActionDef(string n, string ns, IxbeLix.Repository.RuleElements.SendMailActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.SendMailActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "SendMailActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("SendMailServer", Ns, o.SendMailServer);
            Write_CalcDef("From", Ns, o.From, false, false);
            Write_CalcDef("FromFriendlyName", Ns, o.FromFriendlyName, false, false);
            Write_CalcDef("To", Ns, o.To, false, false);
            Write_CalcDef("Subject", Ns, o.Subject, false, false);
            Write_CalcDef("Message", Ns, o.Message, false, false);
            // IsHtml is written on every call, false included, as the lowercase text produced by
            // XmlConvert.
            WriteElementStringRaw("IsHtml", Ns, System.Xml.XmlConvert.ToString(((bool)(o.IsHtml))));
            {
                // Same null-versus-empty rule as ParameterValues: a null list leaves out
                // Attachments, and an empty list writes an empty Attachments element.
                IxbeLix.Repository.RuleElements.SendMailActionAttachmentDefCollection a = (o.Attachments);
                if ((a != null)) {
                    WriteStartElement("Attachments", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        // Each attachment is written as a SendMailActionAttachmentDef element,
                        // with null entries passed to WriteNullElementIfNull and derived types
                        // rejected by the exact-type check.
                        Write_SendMailActionAttachmentDef("SendMailActionAttachmentDef", Ns, ((IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef)(a[ia])), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one attachment as the shared base parts plus an ArgValue calc element; like the
        /// other argument writers, it has no versions block.
        /// </summary>
        private void Write_SendMailActionAttachmentDef(string n, string ns, IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.SendMailActionAttachmentDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "SendMailActionAttachmentDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_CalcDef("ArgValue", Ns, o.ArgValue, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Message calc element before the FieldName string; here FieldName has no
        /// Specified flag and is passed to WriteElementString on every call.
        /// </summary>
        private void Write_SetFieldInvalidActionDef(string n, string ns, IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.SetFieldInvalidActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "SetFieldInvalidActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("Message", Ns, o.Message, false, false);
            WriteElementString("FieldName", Ns, o.FieldName);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the target Element and the new Value, both as calc elements, in that order after
        /// the shared parts and versions.
        /// </summary>
        private void Write_SetValueActionDef(string n, string ns, IxbeLix.Repository.RuleElements.SetValueActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.SetValueActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "SetValueActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("Element", Ns, o.Element, false, false);
            Write_CalcDef("Value", Ns, o.Value, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the collection to sort as a calc element on every call, then the sort fields only
        /// when they are flagged.
        /// </summary>
        private void Write_SortCollectionActionDef(string n, string ns, IxbeLix.Repository.RuleElements.SortCollectionActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.SortCollectionActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "SortCollectionActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("CollectionToSort", Ns, o.CollectionToSort, false, false);
            // SortFields needs both the Specified flag and a non-null list: a filled list is
            // dropped when the flag is false, and nothing is written when the flag is true but the
            // list is null.
            if ((o.SortFieldsSpecified == true)) {
                IxbeLix.Repository.NameSortOrderDefCollection a = (o.SortFields);
                if ((a != null)) {
                    WriteStartElement("SortFields", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        // Each sort field goes through Write_NameSortOrderDef as a
                        // NameSortOrderDef element, with the same nullable, exact-type item rules
                        // as the other lists.
                        Write_NameSortOrderDef("NameSortOrderDef", Ns, ((IxbeLix.Repository.NameSortOrderDef)(a[ia])), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a copy action. Source, target and CopyMode are written on every call, while the
        /// member filter, the sort fields and AppendToTargetCollection each depend on their own
        /// Specified flag.
        /// </summary>
        private void Write_CopyCollectionActionDef(string n, string ns, IxbeLix.Repository.RuleElements.CopyCollectionActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.CopyCollectionActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "CopyCollectionActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("FromCollection", Ns, o.FromCollection, false, false);
            Write_CalcDef("ToCollection", Ns, o.ToCollection, false, false);
            // The filter calc element is written only when CopyFromCollectionMemberFilterSpecified
            // is true, so it sits between ToCollection and CopyMode when present.
            if ((o.CopyFromCollectionMemberFilterSpecified == true)) {
                Write_CalcDef("CopyFromCollectionMemberFilter", Ns, o.CopyFromCollectionMemberFilter, false, false);
            }
            // The CopyMode text comes from GetCopyMode and is written on every call, after the
            // optional filter and before the optional sort fields.
            WriteElementString("CopyMode", Ns, GetCopyMode(o.CopyMode));
            if ((o.SortFieldsSpecified == true)) {
                IxbeLix.Repository.NameSortOrderDefCollection a = (o.SortFields);
                if ((a != null)) {
                    WriteStartElement("SortFields", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        Write_NameSortOrderDef("NameSortOrderDef", Ns, ((IxbeLix.Repository.NameSortOrderDef)(a[ia])), true, false);
                    }
                    WriteEndElement();
                }
            }
            // This depends on the flag, not on the value: with AppendToTargetCollectionSpecified
            // true, a false value is still written as the text false.
            if ((o.AppendToTargetCollectionSpecified == true)) {
                WriteElementStringRaw("AppendToTargetCollection", Ns, System.Xml.XmlConvert.ToString(((bool)(o.AppendToTargetCollection))));
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes HaltAllRuleExecution as lowercase true or false on every call, followed by the
        /// message as a calc element.
        /// </summary>
        private void Write_HaltRuleSetActionDef(string n, string ns, IxbeLix.Repository.RuleElements.HaltRuleSetActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.HaltRuleSetActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "HaltRuleSetActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementStringRaw("HaltAllRuleExecution", Ns, System.Xml.XmlConvert.ToString(((bool)(o.HaltAllRuleExecution))));
            Write_CalcDef("MessageText", Ns, o.MessageText, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the target as a plain string and the activation type as text from
        /// GetRuleSetActivationType; the deactivate writer below emits the same two children under
        /// its own type name.
        /// </summary>
        private void Write_ActivateRuleSetActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ActivateRuleSetActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ActivateRuleSetActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("Target", Ns, o.Target);
            WriteElementString("ActivationType", Ns, GetRuleSetActivationType(o.ActivationType));
            WriteEndElement(o);
        }
        
        private void Write_DeactivateRuleSetActionDef(string n, string ns, IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.DeactivateRuleSetActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "DeactivateRuleSetActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("Target", Ns, o.Target);
            WriteElementString("ActivationType", Ns, GetRuleSetActivationType(o.ActivationType));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Category activation writes only the Target string after the shared parts and versions;
        /// unlike the rule set writers, it has no activation type.
        /// </summary>
        private void Write_ActivateCategoryActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ActivateCategoryActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ActivateCategoryActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ActivateCategoryActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("Target", Ns, o.Target);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Mirrors the category activation writer, with only the type name handed to
        /// WriteXsiTypeStartElement and the exact-type check changed.
        /// </summary>
        private void Write_DeactivateCategoryActionDef(string n, string ns, IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.DeactivateCategoryActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "DeactivateCategoryActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("Target", Ns, o.Target);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one argument of a member rule set call: the shared base parts and an ArgValue
        /// calc element, without versions.
        /// </summary>
        private void Write_ExecuteActionParamDef(string n, string ns, IxbeLix.Repository.RuleElements.ExecuteActionParamDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExecuteActionParamDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteActionParamDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_CalcDef("ArgValue", Ns, o.ArgValue, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an action that runs a rule set over a collection. The collection, the rule set
        /// and the filter are calc elements written on every call, and the optional ParameterValues
        /// list follows them.
        /// </summary>
        private void Write_ExecuteMemberRuleSetActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ExecuteMemberRuleSetActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ExecuteMemberRuleSetActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("Collection", Ns, o.Collection, false, false);
            Write_CalcDef("RuleSet", Ns, o.RuleSet, false, false);
            Write_CalcDef("FilteredBy", Ns, o.FilteredBy, false, false);
            // Unlike the method and function actions, whose ParameterValues are left out only when
            // null, this list also needs ParameterValuesSpecified to be true.
            if ((o.ParameterValuesSpecified == true)) {
                IxbeLix.Repository.RuleElements.ExecuteActionParamDefCollection a = (o.ParameterValues);
                if ((a != null)) {
                    WriteStartElement("ParameterValues", Ns, null, false);
                    for (int ia = 0; (ia < a.Count); ia = (ia + 1)) {
                        Write_ExecuteActionParamDef("ExecuteActionParamDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteActionParamDef)(a[ia])), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps XML and JSON to the same text; any other value throws with its invariant-culture
        /// number and the enum's full name, as in GetNotificationMode.
        /// </summary>
        private string GetSourceDocumentDataType(IxbeLix.Repository.SourceDocumentDataType v) {
            switch (v) {
                case IxbeLix.Repository.SourceDocumentDataType.XML:
                    return "XML";
                case IxbeLix.Repository.SourceDocumentDataType.JSON:
                    return "JSON";
                default:
                    throw CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.SourceDocumentDataType");
            }
        }
        
        /// <summary>
        /// Writes a data mapping action whose four options are attributes on its own element rather
        /// than child elements, followed by the source and target calc elements.
        /// </summary>
        private void Write_MapDataActionDef(string n, string ns, IxbeLix.Repository.RuleElements.MapDataActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.MapDataActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "MapDataActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            // These four attributes must stay here, after the base attributes and before
            // Write_RuleRepositoryDefBase_XmlElements, because no attribute can be added once
            // child content has started. All four are written on every call, and the three flags
            // appear as true or false.
            WriteAttribute("SourceDocumentDataType", "", GetSourceDocumentDataType(o.SourceDocumentDataType));
            WriteAttribute("IgnoreDataShapeErrors", "", System.Xml.XmlConvert.ToString(((bool)(o.IgnoreDataShapeErrors))));
            WriteAttribute("IgnoreCastingErrors", "", System.Xml.XmlConvert.ToString(((bool)(o.IgnoreCastingErrors))));
            WriteAttribute("UseCaseInsensitiveNameMatch", "", System.Xml.XmlConvert.ToString(((bool)(o.UseCaseInsensitiveNameMatch))));
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            Write_CalcDef("SourceField", Ns, o.SourceField, false, false);
            Write_CalcDef("TargetField", Ns, o.TargetField, false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a rule set parameter as attributes plus the shared base elements and versions; it
        /// has no child elements of its own.
        /// </summary>
        private void Write_RuleSetParameterDef(string n, string ns, IxbeLix.Repository.RuleElements.RuleSetParameterDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.RuleSetParameterDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleSetParameterDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            // DataType is written on every call, while DataTypeEntityName and AutoCreate are added
            // only when their Specified flags are true; all three stay ahead of the base elements
            // for the same attribute-order reason as in the mapping writer.
            WriteAttribute("DataType", "", Write_DataType(((IxbeLix.Repository.DataType)(o.DataType))));
            if ((o.DataTypeEntityNameSpecified == true)) {
                WriteAttribute("DataTypeEntityName", "", o.DataTypeEntityName);
            }
            if ((o.AutoCreateSpecified == true)) {
                WriteAttribute("AutoCreate", "", System.Xml.XmlConvert.ToString(((bool)(o.AutoCreate))));
            }
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a variable declaration: DataType and an optional DataTypeEntityName as
        /// attributes, then the shared elements, the versions and a DefaultValue string element.
        /// Write_ForEachActionDef also calls this method to write its declared iterator.
        /// </summary>
        private void Write_DeclareVariableActionDef(string n, string ns, IxbeLix.Repository.RuleElements.DeclareVariableActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.DeclareVariableActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "DeclareVariableActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            WriteAttribute("DataType", "", Write_DataType(((IxbeLix.Repository.DataType)(o.DataType))));
            if ((o.DataTypeEntityNameSpecified == true)) {
                WriteAttribute("DataTypeEntityName", "", o.DataTypeEntityName);
            }
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            WriteElementString("DefaultValue", Ns, o.DefaultValue);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a loop action: the iterator variables, the collection and the filter, followed by
        /// the nested rule elements that form the loop body.
        /// </summary>
        private void Write_ForEachActionDef(string n, string ns, IxbeLix.Repository.RuleElements.ForEachActionDef o, bool isNullable, bool needType) {
            if ((WriteNullElementIfNull(n, ns, o, isNullable) == true)) {
                return;
            }

            if ((needType == false) 
                        && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ForEachActionDef))) {
                throw CreateUnknownTypeException(o);
            }
            
            WriteXsiTypeStartElement(n, ns, o, needType, "ForEachActionDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_RuleElementDefVersions(o);
            // The declared iterator goes through the variable writer under the name
            // DeclaredIteratorVariable with needType false, so it must be exactly a
            // DeclareVariableActionDef; the existing iterator that follows is a calc element
            // instead.
            Write_DeclareVariableActionDef("DeclaredIteratorVariable", Ns, o.DeclaredIteratorVariable, false, false);
            Write_CalcDef("ExistingIteratorVariable", Ns, o.ExistingIteratorVariable, false, false);
            Write_CalcDef("Collection", Ns, o.Collection, false, false);
            Write_CalcDef("Filter", Ns, o.Filter, false, false);
            // The loop body is handed to Write_RuleElementDefCollection under the name
            // RuleElements, so nested actions are written inside this element before it is closed.
            Write_RuleElementDefCollection("RuleElements", Ns, o.RuleElements);
            WriteEndElement(o);
        }
    }
}
