/*
 * Writes template definitions and their related vocabulary objects as XML elements, as one part of
 * the partial RuleXmlWriter class. Write_TemplateDef is the public entry: it compares the object's
 * exact runtime type against a fixed list and hands it to the matching Write_ method with needType
 * set to true, throwing CreateUnknownTypeException when nothing matches. Each typed writer checks
 * for null, checks the exact type when called directly, opens the element, writes shared base
 * content and then its own child elements in a fixed order, and closes the element with
 * WriteEndElement. Nested collections become wrapper elements whose items go through the same
 * per-type writers, and enum properties are turned into text by the Get helpers.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Serialization {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    
    
    /// <remarks/>
    internal sealed partial class RuleXmlWriter {
        /// <summary>
        /// Turns a TemplateScope value into the text written to XML. The three named members map
        /// straight to their own names, so TemplateScope.Local becomes "Local".
        /// </summary>
        private string GetTemplateScope(IxbeLix.Repository.Vocabulary.TemplateScope v) {
            string s = null;
            switch (v) {
                case IxbeLix.Repository.Vocabulary.TemplateScope.Disabled: s = @"Disabled"; break;
                case IxbeLix.Repository.Vocabulary.TemplateScope.Local: s = @"Local"; break;
                case IxbeLix.Repository.Vocabulary.TemplateScope.Referenced: s = @"Referenced"; break;
                // Any value outside the three cases is handed to FromEnum together with the three
                // names and their numeric values 0, 1 and 2, plus the full type name, so that
                // helper decides the text or the error for such a value; adding a member to
                // TemplateScope means updating both the switch and these two arrays.
                default: s = FromEnum((long)v, new string[] {@"Disabled", @"Local", @"Referenced"}, new long[] {0L, 1L, 2L}, "IxbeLix.Repository.Vocabulary.TemplateScope"); break;
            }
            return s;
        }
        
        /// <summary>
        /// Writes an assignment template: the shared template content from Write_TemplateDef_Start,
        /// then the target and value expression prototypes as two string elements in that order.
        /// </summary>
        private void Write_AssignmentTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.AssignmentTemplateDef o, bool isNullable, bool needType) {
            // When Write_TemplateDef_Start returns false nothing more is written for this object.
            // On true the method goes on and ends with WriteEndElement, so the start helper and
            // that closing call must stay paired in every template writer below.
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.AssignmentTemplateDef))) return;
            WriteElementString(@"TargetExpressionPrototype", Ns, ((string)o.TargetExpressionPrototype));
            WriteElementString(@"ValueExpressionPrototype", Ns, ((string)o.ValueExpressionPrototype));
            // Closes the element for this object; every child element above must be written before
            // this call so it lands inside.
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes one impersonation entry that names a data type. It is reached from
        /// Write_ImpersonationDef with needType true, or directly with needType false, in which
        /// case the exact-type check below applies.
        /// </summary>
        private void Write_DataTypeImpersonationDef(string n, string ns, IxbeLix.Repository.Vocabulary.DataTypeImpersonationDef o, bool isNullable, bool needType) {
            // A null object is handled entirely by WriteNullElementIfNull when it returns true,
            // and the method stops before any type check, so a null never reaches GetType.
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // With needType false only the exact class is accepted; a subclass instance throws
            // here instead of being written under this element shape.
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.Vocabulary.DataTypeImpersonationDef))) throw CreateUnknownTypeException((object)o);
            // Opens the element under the given name and namespace, passing needType and the
            // schema type name "DataTypeImpersonationDef" so the start element can carry the type
            // when the call came through a dispatcher.
            WriteXsiTypeStartElement(n, ns, o, needType, @"DataTypeImpersonationDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // The DataType value is first converted to text by Write_DataType and then written as
            // a plain string element after the base attributes and elements.
            WriteElementString(@"DataType", Ns, Write_DataType(((IxbeLix.Repository.DataType)o.DataType)));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes an impersonation entry that refers to an entity by name, following the same null
        /// check, exact-type check, start element and base content sequence as the data type
        /// variant, with EntityName as its only own element.
        /// </summary>
        private void Write_EntityImpersonationDef(string n, string ns, IxbeLix.Repository.Vocabulary.EntityImpersonationDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.Vocabulary.EntityImpersonationDef))) throw CreateUnknownTypeException((object)o);
            WriteXsiTypeStartElement(n, ns, o, needType, @"EntityImpersonationDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            WriteElementString(@"EntityName", Ns, ((string)o.EntityName));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes an impersonation entry that refers to a template category, with the category
        /// written as a nested element rather than as text.
        /// </summary>
        private void Write_CategoryImpersonationDef(string n, string ns, IxbeLix.Repository.Vocabulary.CategoryImpersonationDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.Vocabulary.CategoryImpersonationDef))) throw CreateUnknownTypeException((object)o);
            WriteXsiTypeStartElement(n, ns, o, needType, @"CategoryImpersonationDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // The nested category goes to Write_TemplateCategory with isNullable false and
            // needType false, so a null Category is handled by that writer under those flags
            // rather than skipped here.
            Write_TemplateCategory(@"Category", Ns, ((IxbeLix.Repository.Templates.Categories.TemplateCategory)o.Category), false, false);
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Dispatches an ImpersonationDef to one of three subclass writers by exact runtime type,
        /// each called with needType true so it emits its own type name on the start element.
        /// </summary>
        private void Write_ImpersonationDef(string n, string ns, IxbeLix.Repository.Vocabulary.ImpersonationDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // A call with needType true writes nothing beyond the null handling above; only
            // callers passing false, such as the Impersonates loop, get dispatch.
            if (needType) return;
            // The comparisons use the exact runtime type, so the order of the three checks does
            // not change which writer is chosen; a further subclass of any of them matches none.
            System.Type t = o.GetType();
            if (t == typeof(IxbeLix.Repository.Vocabulary.CategoryImpersonationDef)) {
                Write_CategoryImpersonationDef(n, ns, ((IxbeLix.Repository.Vocabulary.CategoryImpersonationDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.EntityImpersonationDef)) {
                Write_EntityImpersonationDef(n, ns, ((IxbeLix.Repository.Vocabulary.EntityImpersonationDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DataTypeImpersonationDef)) {
                Write_DataTypeImpersonationDef(n, ns, ((IxbeLix.Repository.Vocabulary.DataTypeImpersonationDef)o), isNullable, true);
                return;
            }
            // Reached for an instance of ImpersonationDef itself or of any subclass not listed
            // above, so adding a new impersonation kind means adding a branch here.
            throw CreateUnknownTypeException((object)o);
        }
        
        /// <summary>
        /// Writes an expression template: shared template content, then Description,
        /// ExpressionPrototype, FunctionName and the selection mode as text, then the optional
        /// Impersonates list.
        /// </summary>
        private void Write_ExpressionTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.ExpressionTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.ExpressionTemplateDef))) return;
            WriteElementString(@"Description", Ns, ((string)o.Description));
            WriteElementString(@"ExpressionPrototype", Ns, ((string)o.ExpressionPrototype));
            WriteElementString(@"FunctionName", Ns, ((string)o.FunctionName));
            // SelectionMode is converted to text by GetTemplateSelectionMode before being written.
            WriteElementString(@"SelectionMode", Ns, GetTemplateSelectionMode(((IxbeLix.Repository.Vocabulary.TemplateSelectionMode)o.SelectionMode)));
            // A null Impersonates collection produces no Impersonates element at all, while an
            // empty but non-null collection produces an empty wrapper element, so readers can tell
            // the two apart.
            IxbeLix.Repository.Vocabulary.ImpersonationDefCollection a3 = ((IxbeLix.Repository.Vocabulary.ImpersonationDefCollection)o.Impersonates);
            if ((a3 != null)) {
                WriteStartElement(@"Impersonates", Ns, ((object)null), false);
                for (int ia3 = 0; ia3 < ((int)a3.Count); ia3++) {
                    // Each item is written under the element name "ImpersonationDef" with
                    // isNullable true and needType false, so Write_ImpersonationDef dispatches it
                    // by type and a null item is handed to the null-element handling rather than
                    // skipped.
                    Write_ImpersonationDef(@"ImpersonationDef", Ns, ((IxbeLix.Repository.Vocabulary.ImpersonationDef)a3[ia3]), true, false);
                }
                // Closes the Impersonates wrapper before the template's own element is closed on
                // the next statement.
                WriteEndElement();
            }
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Public entry point for writing any template definition. After null handling it matches
        /// the exact runtime type against a fixed list of template classes and calls that class's
        /// writer with needType true; for example an AssignmentTemplateDef instance goes to
        /// Write_AssignmentTemplateDef, which then skips its own exact-type check.
        /// </summary>
        public void Write_TemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.TemplateDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // With needType true the method returns without writing, so callers that want dispatch
            // must pass false.
            if (needType) return;
            System.Type t = o.GetType();
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplateBaseDef)) {
                Write_DefTemplateBaseDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplateBaseDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef)) {
                Write_ExecuteWebServiceTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef)) {
                Write_RemoveCollectionMemberTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef)o), isNullable, true);
                return;
            }
            // An instance whose runtime type is exactly ActivateCategoryTemplateDefBase is passed
            // on with needType true, and Write_ActivateCategoryTemplateDefBase returns right after
            // its null check in that case, so such an instance produces no element.
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDefBase)) {
                Write_ActivateCategoryTemplateDefBase(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDefBase)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef)) {
                Write_DeactivateCategoryTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef)) {
                Write_ActivateCategoryTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            // As with the category base above, an instance whose exact type is
            // ActivateRuleSetTemplateDefBase reaches a writer that returns after its null check
            // when needType is true, so no element is produced for it.
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase)) {
                Write_ActivateRuleSetTemplateDefBase(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef)) {
                Write_DeactivateRuleSetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef)) {
                Write_ActivateRuleSetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef)) {
                Write_SortCollectionTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef)) {
                Write_ExecuteSqlQueryTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef)) {
                Write_ClearCollectionTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef)) {
                Write_ExecuteMethodTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef)) {
                Write_ExecuteRestServiceTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.NotificationTemplateDef)) {
                Write_NotificationTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.NotificationTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef)) {
                Write_AddCollectionMemberTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef)) {
                Write_ExecuteRulesetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef)) {
                Write_ExecuteMemberRulesetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.AssignmentTemplateDef)) {
                Write_AssignmentTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.AssignmentTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.ExpressionTemplateDef)) {
                Write_ExpressionTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExpressionTemplateDef)o), isNullable, true);
                return;
            }
            // ExecuteDecisionTemplateDef instances are written by
            // Write_HybridExecuteDecisionTemplateDef.
            if (t == typeof(IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef)) {
                Write_HybridExecuteDecisionTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef)o), isNullable, true);
                return;
            }
            // Reached for TemplateDef itself and for every subclass missing from the list above,
            // so each new template class needs its own branch here.
            throw CreateUnknownTypeException((object)o);
        }
        
        /// <summary>
        /// Writes the member variant of the execute-ruleset template: the same TargetRulesetName
        /// and Parameters elements as Write_ExecuteRulesetTemplateDef, followed by
        /// TargetCollectionName and FilteredByPrototype.
        /// </summary>
        private void Write_ExecuteMemberRulesetTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef))) return;
            WriteElementString(@"TargetRulesetName", Ns, ((string)o.TargetRulesetName));
            // A null Parameters collection omits the Parameters element, and an empty one writes
            // an empty wrapper; each parameter is written under "ExecuteRulesetParameterDef" with
            // isNullable true.
            IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection a3 = ((IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection)o.Parameters);
            if ((a3 != null)) {
                WriteStartElement(@"Parameters", Ns, ((object)null), false);
                for (int ia3 = 0; ia3 < ((int)a3.Count); ia3++) {
                    Write_ExecuteRulesetParameterDef(@"ExecuteRulesetParameterDef", Ns, ((IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDef)a3[ia3]), true, false);
                }
                WriteEndElement();
            }
            // These two elements come after Parameters, so the child order is TargetRulesetName,
            // Parameters, TargetCollectionName, FilteredByPrototype; keep this order in step with
            // whatever reads the XML back.
            WriteElementString(@"TargetCollectionName", Ns, ((string)o.TargetCollectionName));
            WriteElementString(@"FilteredByPrototype", Ns, ((string)o.FilteredByPrototype));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes an execute-ruleset template. Unlike the other template writers it does not use
        /// Write_TemplateDef_Start and instead handles null, the type check and the start element
        /// itself, because it also accepts its member subclass.
        /// </summary>
        private void Write_ExecuteRulesetTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // The type check only runs on a direct call; with needType true the caller has already
            // chosen this writer for the exact type.
            if (!needType) {
                System.Type t1 = o.GetType();
                if ((t1 != typeof(IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef))) {
                    // Of the subclasses only ExecuteMemberRulesetTemplateDef is accepted: it is
                    // forwarded to its own writer with needType true and this method returns, so
                    // the member variant never falls through to the shared code below.
                    if ((t1 != typeof(IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef))) throw CreateUnknownTypeException((object)o);
                    Write_ExecuteMemberRulesetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef)o), isNullable, true);
                    return;
                }
            }
            // Opens the element with the schema type name "ExecuteRulesetTemplateDef" when writing
            // this exact class.
            WriteXsiTypeStartElement(n, ns, o, needType, @"ExecuteRulesetTemplateDef", Ns);
            // Only the shared template child elements are written here, through
            // Write_TemplateDef_XmlElements, before the ruleset-specific ones.
            Write_TemplateDef_XmlElements(o);
            WriteElementString(@"TargetRulesetName", Ns, ((string)o.TargetRulesetName));
            // Same wrapper rule as the other collections: null omits the Parameters element, empty
            // writes an empty one, and each item is written under "ExecuteRulesetParameterDef".
            IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection a6 = ((IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDefCollection)o.Parameters);
            if ((a6 != null)) {
                WriteStartElement(@"Parameters", Ns, ((object)null), false);
                for (int ia6 = 0; ia6 < ((int)a6.Count); ia6++) {
                    Write_ExecuteRulesetParameterDef(@"ExecuteRulesetParameterDef", Ns, ((IxbeLix.Repository.Vocabulary.ExecuteRulesetParameterDef)a6[ia6]), true, false);
                }
                WriteEndElement();
            }
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes an add-collection-member template: target collection and existing entity field
        /// prototypes, the MemberValues list, and the copy mode, in that order.
        /// </summary>
        private void Write_AddCollectionMemberTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef))) return;
            WriteElementString(@"TargetCollectionPrototype", Ns, ((string)o.TargetCollectionPrototype));
            WriteElementString(@"ExistingEntityFieldPrototype", Ns, ((string)o.ExistingEntityFieldPrototype));
            // A null MemberValues omits the wrapper element; each value assignment is written
            // under "CollectionMemberValueAssignmentDef" with isNullable true and needType false,
            // so its writer performs the exact-type check.
            IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDefCollection a4 = ((IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDefCollection)o.MemberValues);
            if ((a4 != null)) {
                WriteStartElement(@"MemberValues", Ns, ((object)null), false);
                for (int ia4 = 0; ia4 < ((int)a4.Count); ia4++) {
                    Write_CollectionMemberValueAssignmentDef(@"CollectionMemberValueAssignmentDef", Ns, ((IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef)a4[ia4]), true, false);
                }
                WriteEndElement();
            }
            // CopyMode is converted to text by GetCopyMode and written after the member values.
            WriteElementString(@"CopyMode", Ns, GetCopyMode(((IxbeLix.Repository.RuleElements.CopyMode)o.CopyMode)));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes one member name and value prototype pair used by the add-collection-member
        /// template, after the shared base attributes and elements; only the exact class is
        /// accepted when needType is false.
        /// </summary>
        private void Write_CollectionMemberValueAssignmentDef(string n, string ns, IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.Vocabulary.CollectionMemberValueAssignmentDef))) throw CreateUnknownTypeException((object)o);
            WriteXsiTypeStartElement(n, ns, o, needType, @"CollectionMemberValueAssignmentDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            WriteElementString(@"MemberName", Ns, ((string)o.MemberName));
            WriteElementString(@"MemberValuePrototype", Ns, ((string)o.MemberValuePrototype));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a notification template: notification type as text, the multiple-notifications
        /// flag, the message prototype and, when flagged as specified, the field name.
        /// </summary>
        private void Write_NotificationTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.NotificationTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.NotificationTemplateDef))) return;
            WriteElementString(@"NotificationType", Ns, Write_NotificationType(((IxbeLix.Repository.NotificationType)o.NotificationType)));
            // XmlConvert.ToString turns the bool into "true" or "false", which is written as a raw
            // element value.
            WriteElementStringRaw(@"AllowMultipleNotifications", Ns, System.Xml.XmlConvert.ToString(((bool)o.AllowMultipleNotifications)));
            WriteElementString(@"MessagePrototype", Ns, ((string)o.MessagePrototype));
            // FieldName is written only when FieldNameSpecified is true; otherwise the element is
            // left out entirely, even if FieldName holds a value.
            if (o.FieldNameSpecified) {
                WriteElementString(@"FieldName", Ns, ((string)o.FieldName));
            }
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes the Placeholders wrapper of a template definition when its Placeholders
        /// collection is not null; a null collection writes nothing and an empty one writes an
        /// empty wrapper.
        /// </summary>
        private void Write_TemplateDefPlaceholders(IxbeLix.Repository.Vocabulary.TemplateDef templateDef) {
            if ((templateDef.Placeholders != null)) {
                WriteStartElement(@"Placeholders", Ns, ((object)null), false);
                // The collection is cast to RuleRepositoryDefCollection and its Count read again
                // on each pass, so the loop runs over the current items by index.
                for (int ia1 = 0; (ia1 < ((RuleRepositoryDefCollection)templateDef.Placeholders).Count); ia1 = (ia1 + 1)) {
                    // Each item is written under the element name "RuleRepositoryDefBase" with
                    // needType true. The as cast means an item that is not a
                    // TemplatePlaceholderDef reaches Write_TemplatePlaceholderDef as null, and
                    // with isNullable true it goes through that writer's null handling.
                    Write_TemplatePlaceholderDef(@"RuleRepositoryDefBase", Ns, ((object)((RuleRepositoryDefCollection)templateDef.Placeholders)[ia1] as IxbeLix.Repository.Vocabulary.TemplatePlaceholderDef), true, true);
                }
                WriteEndElement();
            }
        }
        
        /// <summary>
        /// Writes a REST-service template: Operation, the name and the field that receive the
        /// return value, then the InputValues list.
        /// </summary>
        private void Write_ExecuteRestServiceTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef))) return;
            WriteElementString(@"Operation", Ns, ((string)o.Operation));
            WriteElementString(@"AssignReturnValueToName", Ns, ((string)o.AssignReturnValueToName));
            // AssignReturnValueToField is written as a nested calculation element through
            // Write_CalcDef with isNullable false and needType false.
            Write_CalcDef(@"AssignReturnValueToField", Ns, ((IxbeLix.Repository.CalcDef)o.AssignReturnValueToField), false, false);
            // A null InputValues omits the wrapper; each input value is written under
            // "ExecuteRestServiceActionParameterValueDef" with isNullable true.
            IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDefCollection a4 = ((IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDefCollection)o.InputValues);
            if ((a4 != null)) {
                WriteStartElement(@"InputValues", Ns, ((object)null), false);
                for (int ia4 = 0; ia4 < ((int)a4.Count); ia4++) {
                    Write_ExecuteRestServiceActionParameterValueDef(@"ExecuteRestServiceActionParameterValueDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteRestServiceActionParameterValueDef)a4[ia4]), true, false);
                }
                WriteEndElement();
            }
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a method-execution template: alias and method names, the ParameterValues list,
        /// and the MethodReturnAssignTo element last.
        /// </summary>
        private void Write_ExecuteMethodTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef))) return;
            WriteElementString(@"AliasName", Ns, ((string)o.AliasName));
            WriteElementString(@"MethodName", Ns, ((string)o.MethodName));
            // A null ParameterValues omits the wrapper element; each parameter is written under
            // "ExecuteMethodActionParamDef" with isNullable true and needType false.
            IxbeLix.Repository.RuleElements.ExecuteMethodActionParamDefCollection a4 = ((IxbeLix.Repository.RuleElements.ExecuteMethodActionParamDefCollection)o.ParameterValues);
            if ((a4 != null)) {
                WriteStartElement(@"ParameterValues", Ns, ((object)null), false);
                for (int ia4 = 0; ia4 < ((int)a4.Count); ia4++) {
                    Write_ExecuteMethodActionParamDef(@"ExecuteMethodActionParamDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteMethodActionParamDef)a4[ia4]), true, false);
                }
                WriteEndElement();
            }
            // The return assignment goes to Write_ReturnValueDef with isNullable false, so a null
            // value is handled by that writer's null check under that flag.
            Write_ReturnValueDef(@"MethodReturnAssignTo", Ns, ((IxbeLix.Repository.RuleElements.ReturnValueDef)o.MethodReturnAssignTo), false, false);
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes the target of a method's return value: base attributes and elements, then the
        /// ArgValue calculation as a nested element; only the exact class is accepted when needType
        /// is false.
        /// </summary>
        private void Write_ReturnValueDef(string n, string ns, IxbeLix.Repository.RuleElements.ReturnValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.RuleElements.ReturnValueDef))) throw CreateUnknownTypeException((object)o);
            WriteXsiTypeStartElement(n, ns, o, needType, @"ReturnValueDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            Write_CalcDef(@"ArgValue", Ns, ((IxbeLix.Repository.CalcDef)o.ArgValue), false, false);
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a clear-collection template, whose only own element is the target collection
        /// prototype.
        /// </summary>
        private void Write_ClearCollectionTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef))) return;
            WriteElementString(@"TargetCollectionPrototype", Ns, ((string)o.TargetCollectionPrototype));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a sort-collection template: the target collection prototype and then the
        /// SortFields list.
        /// </summary>
        private void Write_SortCollectionTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef))) return;
            WriteElementString(@"TargetCollectionPrototype", Ns, ((string)o.TargetCollectionPrototype));
            // A null SortFields omits the wrapper; each sort entry is written under
            // "NameSortOrderDef" with isNullable true and needType false.
            NameSortOrderDefCollection a3 = ((NameSortOrderDefCollection)o.SortFields);
            if ((a3 != null)) {
                WriteStartElement(@"SortFields", Ns, ((object)null), false);
                for (int ia3 = 0; ia3 < ((int)a3.Count); ia3++) {
                    Write_NameSortOrderDef(@"NameSortOrderDef", Ns, ((IxbeLix.Repository.NameSortOrderDef)a3[ia3]), true, false);
                }
                WriteEndElement();
            }
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Turns a RuleSetActivationType into text; ByName becomes "ByName" and ByInstance becomes
        /// "ByInstance".
        /// </summary>
        private string GetRuleSetActivationType(IxbeLix.Repository.RuleElements.RuleSetActivationType v) {
            string s = null;
            switch (v) {
                case IxbeLix.Repository.RuleElements.RuleSetActivationType.ByName: s = @"ByName"; break;
                case IxbeLix.Repository.RuleElements.RuleSetActivationType.ByInstance: s = @"ByInstance"; break;
                // Any other value throws, with the numeric value formatted in the invariant
                // culture and the full enum type name. In the ruleset writers this happens after
                // the start element and TargetRuleset have already been written.
                default: throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.RuleElements.RuleSetActivationType");
            }
            return s;
        }
        
        /// <summary>
        /// Dispatches an activation base instance to the deactivate or activate ruleset writer by
        /// exact runtime type; with needType true it writes nothing past the null handling.
        /// </summary>
        private void Write_ActivateRuleSetTemplateDefBase(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            // Write_TemplateDef calls this with needType true, so the dispatch below runs only for
            // callers that pass false.
            if (needType) return;
            System.Type t = o.GetType();
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef)) {
                Write_DeactivateRuleSetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef)) {
                Write_ActivateRuleSetTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            throw CreateUnknownTypeException((object)o);
        }
        
        /// <summary>
        /// Writes an activate-ruleset template: the target ruleset name and its activation type as
        /// text, after the shared template content.
        /// </summary>
        private void Write_ActivateRuleSetTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef))) return;
            WriteElementString(@"TargetRuleset", Ns, ((string)o.TargetRuleset));
            // The activation type must be ByName or ByInstance; any other value makes
            // GetRuleSetActivationType throw.
            WriteElementString(@"ActivationType", Ns, GetRuleSetActivationType(((IxbeLix.Repository.RuleElements.RuleSetActivationType)o.ActivationType)));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a deactivate-ruleset template with the same two elements and the same activation
        /// type rule as the activate variant.
        /// </summary>
        private void Write_DeactivateRuleSetTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef))) return;
            WriteElementString(@"TargetRuleset", Ns, ((string)o.TargetRuleset));
            WriteElementString(@"ActivationType", Ns, GetRuleSetActivationType(((IxbeLix.Repository.RuleElements.RuleSetActivationType)o.ActivationType)));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Dispatches an activation base instance to the deactivate or activate category writer by
        /// exact runtime type; with needType true it returns after the null handling without
        /// writing anything.
        /// </summary>
        private void Write_ActivateCategoryTemplateDefBase(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDefBase o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (needType) return;
            System.Type t = o.GetType();
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef)) {
                Write_DeactivateCategoryTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            if (t == typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef)) {
                Write_ActivateCategoryTemplateDef(n, ns, ((IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            throw CreateUnknownTypeException((object)o);
        }
        
        /// <summary>
        /// Writes an activate-category template, whose only own element is the target category name
        /// after the shared template content.
        /// </summary>
        private void Write_ActivateCategoryTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef))) return;
            WriteElementString(@"TargetCategory", Ns, ((string)o.TargetCategory));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a deactivate-category template with the same single TargetCategory element as the
        /// activate variant.
        /// </summary>
        private void Write_DeactivateCategoryTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef))) return;
            WriteElementString(@"TargetCategory", Ns, ((string)o.TargetCategory));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a template value: base attributes and elements, the element versions, the
        /// placeholder values, the source template Guid and the compiled type name, in that order;
        /// only the exact class is accepted when needType is false.
        /// </summary>
        private void Write_TemplateValueDef(string n, string ns, IxbeLix.Repository.Vocabulary.TemplateValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(IxbeLix.Repository.Vocabulary.TemplateValueDef))) throw CreateUnknownTypeException((object)o);
            WriteXsiTypeStartElement(n, ns, o, needType, @"TemplateValueDef", Ns);
            Write_RuleRepositoryDefBase_XmlAttributes(o);
            Write_RuleRepositoryDefBase_XmlElements(o);
            // Element versions are written after the base elements and before the placeholder
            // values.
            Write_RuleElementDefVersions(o);
            // PlaceholderValues is written through WriteSerializable under the "PlaceholderValues"
            // element with the flags false and true.
            WriteSerializable(o.PlaceholderValues, @"PlaceholderValues", Ns, false, true);
            // XmlConvert.ToString writes the Guid in its standard hyphenated text form as a raw
            // element value.
            WriteElementStringRaw(@"SourceTemplateGuid", Ns, System.Xml.XmlConvert.ToString(((System.Guid)o.SourceTemplateGuid)));
            WriteElementString(@"CompiledTypeName", Ns, ((string)o.CompiledTypeName));
            WriteEndElement((object)o);
        }
        
        /// <summary>
        /// Writes a SQL-query template: query text, default return value, parameter values, the
        /// return target name, column mappings and two boolean flags, in that order.
        /// </summary>
        private void Write_ExecuteSqlQueryTemplateDef(string n, string ns, IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef o, bool isNullable, bool needType) {
            if (!Write_TemplateDef_Start(n, ns, (IxbeLix.Repository.Vocabulary.TemplateDef)o, isNullable, needType, typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef))) return;
            WriteElementString(@"SqlQuery", Ns, ((string)o.SqlQuery));
            WriteElementString(@"DefaultReturnValue", Ns, ((string)o.DefaultReturnValue));
            // A null ParameterValues omits the wrapper element; each parameter is written under
            // "ExecuteSqlQueryActionParameterValueDef" with isNullable true.
            IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDefCollection a5 = ((IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDefCollection)o.ParameterValues);
            if ((a5 != null)) {
                WriteStartElement(@"ParameterValues", Ns, ((object)null), false);
                for (int ia5 = 0; ia5 < ((int)a5.Count); ia5++) {
                    Write_ExecuteSqlQueryActionParameterValueDef(@"ExecuteSqlQueryActionParameterValueDef", Ns, ((IxbeLix.Repository.RuleElements.ExecuteSqlQueryActionParameterValueDef)a5[ia5]), true, false);
                }
                WriteEndElement();
            }
            WriteElementString(@"QueryReturnAssignTo", Ns, ((string)o.QueryReturnAssignTo));
            // Column mappings follow the same wrapper rule and are written after
            // QueryReturnAssignTo, each one under "NameExpressionPairDef".
            IxbeLix.Repository.RuleElements.NameExpressionPairDefCollection a8 = ((IxbeLix.Repository.RuleElements.NameExpressionPairDefCollection)o.ColumnMappings);
            if ((a8 != null)) {
                WriteStartElement(@"ColumnMappings", Ns, ((object)null), false);
                for (int ia8 = 0; ia8 < ((int)a8.Count); ia8++) {
                    Write_NameExpressionPairDef(@"NameExpressionPairDef", Ns, ((IxbeLix.Repository.RuleElements.NameExpressionPairDef)a8[ia8]), true, false);
                }
                WriteEndElement();
            }
            // Both flags are written as "true" or "false" through XmlConvert.ToString, and always
            // appear, even when false.
            WriteElementStringRaw(@"ReturnFirstRow", Ns, System.Xml.XmlConvert.ToString(((bool)o.ReturnFirstRow)));
            WriteElementStringRaw(@"AppendToTargetCollection", Ns, System.Xml.XmlConvert.ToString(((bool)o.AppendToTargetCollection)));
            WriteEndElement((object)o);
        }
    }
}

#pragma warning restore 1591
