namespace IxbeLix.Repository.Serialization {
    internal sealed partial class RuleXmlWriter {
        
        /// <summary>
        /// Writes one version override: after the shared base content come OverrideWhen and both
        /// dates, all unconditionally, so the child order is the same for every override. With
        /// needType false, the exact GetType comparison refuses a subclass instance instead of
        /// writing it as this type. Write_RuleVersion passes false, so every item of
        /// VersionOverrides must be exactly RuleVersionOverride.
        /// </summary>
        private void Write_RuleVersionOverride(string n, string ns, global::IxbeLix.Repository.RuleVersionOverride o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.RuleVersionOverride))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleVersionOverride", Ns);
            
            // Attributes go out right after the start element and before any child element,
            // because an XML writer cannot add attributes to an element once content has been
            // written into it.
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("OverrideWhen", Ns, ((string)o.OverrideWhen));
            // Both dates have no Specified flag and are written every time, with FromDateTime
            // producing their text.
            WriteElementStringRaw("EffectiveDate", Ns, FromDateTime(((global::System.DateTime)o.EffectiveDate)));
            WriteElementStringRaw("CreatedAsOfDate", Ns, FromDateTime(((global::System.DateTime)o.CreatedAsOfDate)));
            // WriteEndElement(o) closes the element opened by WriteXsiTypeStartElement; every
            // writer in this file pairs the two, so a new return placed between them would leave
            // the element open.
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes one rule override: OverrideWhen, then the exception value through the
        /// Write_RuleExceptionValue dispatcher, then an optional Versions list. ExceptionValue is
        /// passed with needType false so the dispatcher actually runs and picks the concrete
        /// writer; with true it would return without output.
        /// </summary>
        private void Write_RuleOverride(string n, string ns, global::IxbeLix.Repository.RuleOverride o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.RuleOverride))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleOverride", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("OverrideWhen", Ns, ((string)o.OverrideWhen));
            this.Write_RuleExceptionValue("ExceptionValue", Ns, ((global::IxbeLix.Repository.RuleExceptionValue)o.ExceptionValue), false, false);
            // Versions is written only when VersionsSpecified is set and the collection is
            // non-null; a present but empty collection (Count 0) still produces a Versions element
            // with no children.
            if (o.VersionsSpecified) {
                global::IxbeLix.Repository.RuleVersionCollection versions = ((global::IxbeLix.Repository.RuleVersionCollection)o.Versions);
                if ((versions != null)) {
                    WriteStartElement("Versions", Ns, null, false);
                    for (int ii = 0; ii < versions.Count; ii++) {
                        // Items are written with isNullable true and needType false, so a null
                        // entry takes the WriteNullElementIfNull path instead of the type check,
                        // and a non-null entry must be exactly RuleVersion.
                        this.Write_RuleVersion("RuleVersion", Ns, versions[ii], true, false);
                    }
                    // This plain WriteEndElement closes the Versions wrapper, and
                    // WriteEndElement(o) below closes the override element, so the two must stay
                    // in this nesting order.
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Dispatches an exception value to the writer of its concrete class by comparing GetType
        /// exactly, so at most one test matches and their order does not change the result. For
        /// example, a TableSettings instance fails the first three tests and goes to
        /// Write_TableSettings. A subclass of any of these six types matches none of them and ends
        /// in CreateUnknownTypeException.
        /// </summary>
        private void Write_RuleExceptionValue(string n, string ns, global::IxbeLix.Repository.RuleExceptionValue o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            // With needType true the method returns right after the null check. Only needType
            // false reaches the dispatch, which is why both callers in this file pass false.
            if (needType) { return; }
            global::System.Type t = o.GetType();
            if ((t == typeof(global::IxbeLix.Repository.CalcDef))) {
                // The concrete writer receives needType true, which skips its exact-type check and
                // is handed on to WriteXsiTypeStartElement with the type name CalcDef. The element
                // name stays n, the same in all six branches.
                this.Write_CalcDef(n, ns, ((global::IxbeLix.Repository.CalcDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.XPathQuerySettings))) {
                this.Write_XPathQuerySettings(n, ns, ((global::IxbeLix.Repository.XPathQuerySettings)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.XmlDocumentSettings))) {
                this.Write_XmlDocumentSettings(n, ns, ((global::IxbeLix.Repository.XmlDocumentSettings)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.TableSettings))) {
                this.Write_TableSettings(n, ns, ((global::IxbeLix.Repository.TableSettings)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.SqlQuerySettings))) {
                this.Write_SqlQuerySettings(n, ns, ((global::IxbeLix.Repository.SqlQuerySettings)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.ListSettings))) {
                this.Write_ListSettings(n, ns, ((global::IxbeLix.Repository.ListSettings)o), isNullable, true);
                return;
            }
            throw CreateUnknownTypeException(o);
        }
        
        /// <summary>
        /// Writes one rule version in a fixed child order: the optional formulas, both dates,
        /// RequiresVersionOverride, the optional VersionOverrides, then the exception value. It
        /// sits in a recursive cycle: the exception value may be a CalcDef, and Write_CalcDef
        /// writes further RuleVersion items through Write_RuleExceptionValueVersionsAndOverrides.
        /// Output depth therefore follows the depth of the object graph, and the recursion ends
        /// only when that graph has no cycle.
        /// </summary>
        private void Write_RuleVersion(string n, string ns, global::IxbeLix.Repository.RuleVersion o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.RuleVersion))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "RuleVersion", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            // The formula strings depend only on their Specified flags, while the dates below are
            // written every time, so a version can carry both a formula and a date.
            if (o.EffectiveDateFormulaSpecified) {
                WriteElementString("EffectiveDateFormula", Ns, ((string)o.EffectiveDateFormula));
            }
            if (o.CreatedAsOfDateFormulaSpecified) {
                WriteElementString("CreatedAsOfDateFormula", Ns, ((string)o.CreatedAsOfDateFormula));
            }
            WriteElementStringRaw("EffectiveDate", Ns, FromDateTime(((global::System.DateTime)o.EffectiveDate)));
            WriteElementStringRaw("CreatedAsOfDate", Ns, FromDateTime(((global::System.DateTime)o.CreatedAsOfDate)));
            // XmlConvert.ToString on a bool gives the XML Schema literals true or false, whatever
            // the current culture.
            WriteElementStringRaw("RequiresVersionOverride", Ns, global::System.Xml.XmlConvert.ToString(((bool)o.RequiresVersionOverride)));
            // VersionOverrides needs both VersionOverridesSpecified and a non-null collection; if
            // either is missing, no wrapper is written at all.
            if (o.VersionOverridesSpecified) {
                global::IxbeLix.Repository.RuleVersionOverrideCollection versionOverrides = ((global::IxbeLix.Repository.RuleVersionOverrideCollection)o.VersionOverrides);
                if ((versionOverrides != null)) {
                    WriteStartElement("VersionOverrides", Ns, null, false);
                    for (int ii = 0; ii < versionOverrides.Count; ii++) {
                        this.Write_RuleVersionOverride("RuleVersionOverride", Ns, versionOverrides[ii], true, false);
                    }
                    WriteEndElement();
                }
            }
            // ExceptionValue comes last and is always attempted, with isNullable false and
            // needType false, so the dispatcher selects the concrete writer.
            this.Write_RuleExceptionValue("ExceptionValue", Ns, ((global::IxbeLix.Repository.RuleExceptionValue)o.ExceptionValue), false, false);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps each of the three listed members to its own name. Any other underlying value, such
        /// as one made by casting an arbitrary integer, throws CreateInvalidEnumValueException with
        /// the number in invariant-culture text; the cast goes through long so every underlying
        /// integer type fits.
        /// </summary>
        private string Write_FormulaParseFormat(global::IxbeLix.Repository.FormulaParseFormat v) {
            switch (v) {
                case FormulaParseFormat.Formula: return "Formula";
                case FormulaParseFormat.Token: return "Token";
                case FormulaParseFormat.Literal: return "Literal";
                default: throw CreateInvalidEnumValueException(((long)v).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.FormulaParseFormat");
            }
        }
        
        /// <summary>
        /// Writes a calculation definition: the optional RequiresOverride, the versions and
        /// overrides shared with other exception values, the optional FormulaParseFormat and
        /// ReturnType, and always FormulaText. A direct call with needType false demands an exact
        /// CalcDef; Write_RuleExceptionValue calls it with needType true.
        /// </summary>
        private void Write_CalcDef(string n, string ns, global::IxbeLix.Repository.CalcDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.CalcDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "CalcDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            if (o.RequiresOverrideSpecified) {
                WriteElementStringRaw("RequiresOverride", Ns, global::System.Xml.XmlConvert.ToString(((bool)o.RequiresOverride)));
            }
            // Versions and Overrides sit between RequiresOverride and FormulaParseFormat, so
            // moving this call changes the child order in the XML.
            this.Write_RuleExceptionValueVersionsAndOverrides(o);
            if (o.FormulaParseFormatSpecified) {
                // An undefined FormulaParseFormat throws from Write_FormulaParseFormat at this
                // point, after the earlier children have already been written.
                WriteElementString("FormulaParseFormat", Ns, this.Write_FormulaParseFormat(((global::IxbeLix.Repository.FormulaParseFormat)o.FormulaParseFormat)));
            }
            if (o.ReturnTypeSpecified) {
                WriteElementString("ReturnType", Ns, this.Write_DataType(((global::IxbeLix.Repository.DataType)o.ReturnType)));
            }
            WriteElementString("FormulaText", Ns, ((string)o.FormulaText));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the Versions list of a rule element definition. It returns early with no output
        /// when VersionsSpecified is false or the collection is null, whereas an empty collection
        /// yields a Versions element with no children. Each item goes to Write_RuleElementVersion
        /// with isNullable true and needType false.
        /// </summary>
        private void Write_RuleElementDefVersions(global::IxbeLix.Repository.RuleElements.RuleElementDef o) {
            if (!o.VersionsSpecified) { return; }
            global::IxbeLix.Repository.RuleElements.RuleElementVersionCollection versions = ((global::IxbeLix.Repository.RuleElements.RuleElementVersionCollection)o.Versions);
            if ((versions == null)) { return; }
            WriteStartElement("Versions", Ns, null, false);
            for (int ii = 0; ii < versions.Count; ii++) {
                this.Write_RuleElementVersion("RuleElementVersion", Ns, versions[ii], true, false);
            }
            WriteEndElement();
        }
        
        /// <summary>
        /// Writes the Versions and Overrides lists of an exception value, each gated by its own
        /// Specified flag and null check. Either, both or neither list may appear, and Versions
        /// always comes before Overrides. The method writes no start or end tag of its own, so it
        /// must be called while the owning element is open, as Write_CalcDef does.
        /// </summary>
        private void Write_RuleExceptionValueVersionsAndOverrides(global::IxbeLix.Repository.RuleExceptionValue o) {
            if (o.VersionsSpecified) {
                global::IxbeLix.Repository.RuleVersionCollection versions = ((global::IxbeLix.Repository.RuleVersionCollection)o.Versions);
                if ((versions != null)) {
                    WriteStartElement("Versions", Ns, null, false);
                    for (int ii = 0; ii < versions.Count; ii++) {
                        this.Write_RuleVersion("RuleVersion", Ns, versions[ii], true, false);
                    }
                    WriteEndElement();
                }
            }
            if (o.OverridesSpecified) {
                global::IxbeLix.Repository.RuleOverrideCollection overrides = ((global::IxbeLix.Repository.RuleOverrideCollection)o.Overrides);
                if ((overrides != null)) {
                    WriteStartElement("Overrides", Ns, null, false);
                    for (int ii = 0; ii < overrides.Count; ii++) {
                        // Each override can hold its own exception value and versions, so this
                        // loop re-enters Write_RuleOverride and, through it,
                        // Write_RuleExceptionValue.
                        this.Write_RuleOverride("RuleOverride", Ns, overrides[ii], true, false);
                    }
                    WriteEndElement();
                }
            }
        }
        
        /// <summary>
        /// Writes context version settings for any object implementing
        /// IContainsContextVersionSettings, without a wrapper element, so the caller must have its
        /// own element open. HasContextVersionSettings is written every time, while the two field
        /// names appear only when their Specified flags are set, regardless of the boolean's value.
        /// </summary>
        private void Write_ContextVersionSettings(global::IxbeLix.Repository.IContainsContextVersionSettings o) {
            WriteElementStringRaw("HasContextVersionSettings", Ns, global::System.Xml.XmlConvert.ToString(((bool)o.HasContextVersionSettings)));
            if (o.VersionEffectiveDateFieldNameSpecified) {
                WriteElementString("VersionEffectiveDateFieldName", Ns, ((string)o.VersionEffectiveDateFieldName));
            }
            if (o.VersionCreatedDateFieldNameSpecified) {
                WriteElementString("VersionCreatedDateFieldName", Ns, ((string)o.VersionCreatedDateFieldName));
            }
        }
        
        /// <summary>
        /// Writes a vocabulary element: null handling, the exact-type check and the start tag here,
        /// the body from Write_VocabularyDefContents, then the end tag.
        /// </summary>
        private void Write_VocabularyDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.VocabularyDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.VocabularyDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "VocabularyDef", Ns);
            
            // Write_VocabularyDefContents writes no start or end tag, so any caller of it must
            // have the element open first, as this method does.
            this.Write_VocabularyDefContents(o);
            
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes the content shared by every template definition: base attributes first, then base
        /// elements, display name, menu group, business-language prototype, placeholders and scope.
        /// It must run directly after the start tag, because the attributes it writes first cannot
        /// follow child content.
        /// </summary>
        private void Write_TemplateDef_XmlElements(global::IxbeLix.Repository.Vocabulary.TemplateDef o) {
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("DisplayName", Ns, ((string)o.DisplayName));
            WriteElementString("MenuGroup", Ns, ((string)o.MenuGroup));
            WriteElementString("BusinessLanguagePrototype", Ns, ((string)o.BusinessLanguagePrototype));
            this.Write_TemplateDefPlaceholders(o);
            // TemplateScope is written last here, so the type-specific elements that callers add
            // come after it.
            WriteElementString("TemplateScope", Ns, this.GetTemplateScope(((global::IxbeLix.Repository.Vocabulary.TemplateScope)o.TemplateScope)));
        }
        
        /// <summary>
        /// Shared opening for template writers. It returns false when WriteNullElementIfNull has
        /// handled the object, and the caller must then stop. Otherwise it checks the exact type
        /// against templateType, opens the element, writes the common template content and returns
        /// true with the element still open. The caller adds its own children and must close with
        /// WriteEndElement(o); for example, Write_RemoveCollectionMemberTemplateDef passes its own
        /// typeof and writes two prototype elements before closing.
        /// </summary>
        private bool Write_TemplateDef_Start(string n, string ns, global::IxbeLix.Repository.Vocabulary.TemplateDef o, bool isNullable, bool needType, global::System.Type templateType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) { return false; }
            if (!needType && (o.GetType() != templateType)) { throw CreateUnknownTypeException(o); }
            // templateType.Name is the simple class name without its namespace, for example
            // ExecuteWebServiceTemplateDef, so the type name written matches the CLR class name.
            WriteXsiTypeStartElement(n, ns, o, needType, templateType.Name, Ns);
            
            this.Write_TemplateDef_XmlElements(o);
            
            return true;
        }
        
        /// <summary>
        /// Writes the body of a vocabulary: base attributes and elements, then Templates, then
        /// TemplateAvailabilitySettings. Neither list has a Specified flag: a null collection omits
        /// its wrapper entirely, while an empty one yields a wrapper with no children.
        /// </summary>
        public void Write_VocabularyDefContents(global::IxbeLix.Repository.Vocabulary.VocabularyDef o) {
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            global::IxbeLix.Repository.Vocabulary.TemplateDefCollection templates = ((global::IxbeLix.Repository.Vocabulary.TemplateDefCollection)o.Templates);
            if ((templates != null)) {
                WriteStartElement("Templates", Ns, null, false);
                for (int ii = 0; ii < templates.Count; ii++) {
                    // Each template goes through Write_TemplateDef with needType false, and with
                    // isNullable true so that null items take the null-element path.
                    this.Write_TemplateDef("TemplateDef", Ns, templates[ii], true, false);
                }
                WriteEndElement();
            }
            // Availability settings come after templates; the order of these two blocks fixes the
            // order of the two lists in the output.
            global::IxbeLix.Repository.Vocabulary.TemplateAvailabilitySettingCollection availabilitySettings = ((global::IxbeLix.Repository.Vocabulary.TemplateAvailabilitySettingCollection)o.TemplateAvailabilitySettings);
            if ((availabilitySettings != null)) {
                WriteStartElement("TemplateAvailabilitySettings", Ns, null, false);
                for (int ii = 0; ii < availabilitySettings.Count; ii++) {
                    this.Write_TemplateAvailabilitySetting("TemplateAvailabilitySetting", Ns, availabilitySettings[ii], true, false);
                }
                WriteEndElement();
            }
        }
        
        /// <summary>
        /// Maps the two listed members to their names. Any other value throws
        /// CreateInvalidEnumValueException with the number in invariant-culture text.
        /// </summary>
        private string GetTemplateAvailability(global::IxbeLix.Repository.Vocabulary.TemplateAvailability v) {
            switch (v) {
                case global::IxbeLix.Repository.Vocabulary.TemplateAvailability.Exclude: return "Exclude";
                case global::IxbeLix.Repository.Vocabulary.TemplateAvailability.Include: return "Include";
                default: throw CreateInvalidEnumValueException(((long)v).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.Vocabulary.TemplateAvailability");
            }
        }
        
        /// <summary>
        /// Writes one availability setting, whose ID and Filter are attributes rather than child
        /// elements.
        /// </summary>
        private void Write_TemplateAvailabilitySetting(string n, string ns, global::IxbeLix.Repository.Vocabulary.TemplateAvailabilitySetting o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.TemplateAvailabilitySetting))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "TemplateAvailabilitySetting", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            // ID and Filter must be written before Write_RuleRepositoryDefBase_XmlElements below,
            // because attributes cannot be added once child elements exist. XmlConvert.ToString
            // writes the Guid as 32 hex digits in hyphen-separated groups of 8-4-4-4-12.
            WriteAttribute("ID", "", global::System.Xml.XmlConvert.ToString(((global::System.Guid)o.ID)));
            // An undefined Filter value throws from GetTemplateAvailability after the start tag
            // and the ID attribute have already been written.
            WriteAttribute("Filter", "", this.GetTemplateAvailability(((global::IxbeLix.Repository.Vocabulary.TemplateAvailability)o.Filter)));
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a remove-collection-member template: the common template content through
        /// Write_TemplateDef_Start, then the collection and index prototypes, then the end tag. A
        /// false return means the null case was handled and nothing more is written.
        /// </summary>
        private void Write_RemoveCollectionMemberTemplateDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef o, bool isNullable, bool needType) {
            if (!this.Write_TemplateDef_Start(n, ns, o, isNullable, needType, typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef))) return;
            
            WriteElementString("TargetCollectionPrototype", Ns, ((string)o.TargetCollectionPrototype));
            WriteElementString("TargetCollectionMemberIndexPrototype", Ns, ((string)o.TargetCollectionMemberIndexPrototype));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Dispatches a template definition to the writer of its exact runtime class. Each test is
        /// an equality on GetType, so no two branches can match the same object, and reordering
        /// them does not change the output. For example, an ActivateCategoryTemplateDef fails the
        /// ActivateCategoryTemplateDefBase test even if it derives from that class, and reaches its
        /// own branch. A class not listed here, including a further subclass of a listed one, ends
        /// in CreateUnknownTypeException.
        /// </summary>
        private void Write_DefTemplateBaseDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.DefTemplateBaseDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            // As in the other dispatchers, needType true ends the call right after the null check.
            if (needType) { return; }
            global::System.Type t = o.GetType();
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplateBaseDef))) {
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef))) {
                this.Write_ExecuteWebServiceTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef))) {
                this.Write_RemoveCollectionMemberTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDefBase))) {
                this.Write_ActivateCategoryTemplateDefBase(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDefBase)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef))) {
                this.Write_DeactivateCategoryTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef))) {
                this.Write_ActivateCategoryTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase))) {
                this.Write_ActivateRuleSetTemplateDefBase(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef))) {
                this.Write_DeactivateRuleSetTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef))) {
                this.Write_ActivateRuleSetTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef))) {
                this.Write_SortCollectionTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.SortCollectionTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef))) {
                this.Write_ExecuteSqlQueryTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef))) {
                this.Write_ClearCollectionTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ClearCollectionTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef))) {
                this.Write_ExecuteMethodTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef))) {
                this.Write_ExecuteRestServiceTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ExecuteRestServiceTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.NotificationTemplateDef))) {
                this.Write_NotificationTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.NotificationTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef))) {
                this.Write_AddCollectionMemberTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.AddCollectionMemberTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef))) {
                this.Write_ExecuteRulesetTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ExecuteRulesetTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef))) {
                this.Write_ExecuteMemberRulesetTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ExecuteMemberRulesetTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.AssignmentTemplateDef))) {
                this.Write_AssignmentTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.AssignmentTemplateDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef))) {
                // The writer for this branch does not follow the Write_ plus type-name pattern of
                // the others, so a search by the type name alone will not find it.
                this.Write_HybridExecuteDecisionTemplateDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ExecuteDecisionTemplateDef)o), isNullable, true);
                return;
            }
            throw CreateUnknownTypeException(o);
        }
        
        /// <summary>
        /// Writes one template placeholder: display text, description, the Accepts list of value
        /// definitions, then IsMultiSelect, always in that order. Accepts has no Specified flag, so
        /// only a null collection leaves it out.
        /// </summary>
        private void Write_TemplatePlaceholderDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.TemplatePlaceholderDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.TemplatePlaceholderDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "TemplatePlaceholderDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("DisplayText", Ns, ((string)o.DisplayText));
            WriteElementString("Description", Ns, ((string)o.Description));
            global::IxbeLix.Repository.Vocabulary.PlaceholderValueDefCollection accepts = ((global::IxbeLix.Repository.Vocabulary.PlaceholderValueDefCollection)o.Accepts);
            if ((accepts != null)) {
                WriteStartElement("Accepts", Ns, null, false);
                for (int ii = 0; ii < accepts.Count; ii++) {
                    // Accepted values are typed as PlaceholderValueDef, so each goes through that
                    // dispatcher with needType false, which lets it select the concrete value
                    // writer.
                    this.Write_PlaceholderValueDef("PlaceholderValueDef", Ns, accepts[ii], true, false);
                }
                WriteEndElement();
            }
            WriteElementStringRaw("IsMultiSelect", Ns, global::System.Xml.XmlConvert.ToString(((bool)o.IsMultiSelect)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Chooses the writer for a placeholder value by exact runtime type among six concrete
        /// classes and calls it with needType true. The order of the tests does not matter because
        /// each is an equality test, and an unlisted type throws CreateUnknownTypeException.
        /// </summary>
        private void Write_PlaceholderValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.PlaceholderValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (needType) { return; }
            global::System.Type t = o.GetType();
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.PlaceholderValueDef))) {
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ExpressionValueDef))) {
                this.Write_ExpressionValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ExpressionValueDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.ListValueDef))) {
                this.Write_ListValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.ListValueDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.LiteralValueDef))) {
                this.Write_LiteralValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.LiteralValueDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.EntityValueDef))) {
                this.Write_EntityValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.EntityValueDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.DataTypeValueDef))) {
                this.Write_DataTypeValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.DataTypeValueDef)o), isNullable, true);
                return;
            }
            if ((t == typeof(global::IxbeLix.Repository.Vocabulary.CategoryValueDef))) {
                this.Write_CategoryValueDef(n, ns, ((global::IxbeLix.Repository.Vocabulary.CategoryValueDef)o), isNullable, true);
                return;
            }
            throw CreateUnknownTypeException(o);
        }
        
        /// <summary>
        /// Writes a category value: the shared base content plus CategoryName, which has no
        /// Specified flag and is written every time.
        /// </summary>
        private void Write_CategoryValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.CategoryValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.CategoryValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "CategoryValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("CategoryName", Ns, ((string)o.CategoryName));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a data-type value. Its DataType enum is turned into text by Write_DataType, the
        /// same converter Write_CalcDef uses for ReturnType.
        /// </summary>
        private void Write_DataTypeValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.DataTypeValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.DataTypeValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "DataTypeValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("DataType", Ns, this.Write_DataType(((global::IxbeLix.Repository.DataType)o.DataType)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an entity value: the shared base content, then EntityName.
        /// </summary>
        private void Write_EntityValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.EntityValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.EntityValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "EntityValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("EntityName", Ns, ((string)o.EntityName));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a literal value. The literal is held as a string in Value, so no number or date
        /// conversion happens here.
        /// </summary>
        private void Write_LiteralValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.LiteralValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.LiteralValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "LiteralValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("Value", Ns, ((string)o.Value));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a list value: ListName, then TreatValuesAsExpressions as an XML boolean literal,
        /// both always present.
        /// </summary>
        private void Write_ListValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.ListValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.ListValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "ListValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("ListName", Ns, ((string)o.ListName));
            WriteElementStringRaw("TreatValuesAsExpressions", Ns, global::System.Xml.XmlConvert.ToString(((bool)o.TreatValuesAsExpressions)));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an expression value with DisplayText before ExpressionText, both always present.
        /// </summary>
        private void Write_ExpressionValueDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.ExpressionValueDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Vocabulary.ExpressionValueDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "ExpressionValueDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            
            WriteElementString("DisplayText", Ns, ((string)o.DisplayText));
            WriteElementString("ExpressionText", Ns, ((string)o.ExpressionText));
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a web-service template: the common template content, endpoint and operation
        /// names, Retry and TimeoutMs, then four mapping lists in a fixed order: Inputs, Outputs,
        /// RequestHeaders, ResponseHeaders. Each list is independent: a null collection omits its
        /// wrapper, an empty one gives a wrapper with no children, and every item goes to
        /// Write_TypeMapping as a TypeMapping element.
        /// </summary>
        private void Write_ExecuteWebServiceTemplateDef(string n, string ns, global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef o, bool isNullable, bool needType) {
            if (!this.Write_TemplateDef_Start(n, ns, o, isNullable, needType, typeof(global::IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef))) return;
            
            WriteElementString("WebServiceEndPointName", Ns, ((string)o.WebServiceEndPointName));
            WriteElementString("OperationName", Ns, ((string)o.OperationName));
            // Retry and TimeoutMs are always written, so a default 0 appears in the
            // output rather than being omitted.
            WriteElementStringRaw("Retry", Ns, global::System.Xml.XmlConvert.ToString(((int)o.Retry)));
            // XmlConvert formats the int in the invariant culture, so 30000 is written as 30000
            // with no group separators.
            WriteElementStringRaw("TimeoutMs", Ns, global::System.Xml.XmlConvert.ToString(((int)o.TimeoutMs)));
            global::IxbeLix.Repository.RuleElements.TypeMappingCollection inputs = ((global::IxbeLix.Repository.RuleElements.TypeMappingCollection)o.Inputs);
            if ((inputs != null)) {
                WriteStartElement("Inputs", Ns, null, false);
                for (int ii = 0; ii < inputs.Count; ii++) {
                    this.Write_TypeMapping("TypeMapping", Ns, inputs[ii], true, false);
                }
                WriteEndElement();
            }
            global::IxbeLix.Repository.RuleElements.TypeMappingCollection outputs = ((global::IxbeLix.Repository.RuleElements.TypeMappingCollection)o.Outputs);
            if ((outputs != null)) {
                WriteStartElement("Outputs", Ns, null, false);
                for (int ii = 0; ii < outputs.Count; ii++) {
                    this.Write_TypeMapping("TypeMapping", Ns, outputs[ii], true, false);
                }
                WriteEndElement();
            }
            global::IxbeLix.Repository.RuleElements.TypeMappingCollection requestHeaders = ((global::IxbeLix.Repository.RuleElements.TypeMappingCollection)o.RequestHeaders);
            if ((requestHeaders != null)) {
                WriteStartElement("RequestHeaders", Ns, null, false);
                for (int ii = 0; ii < requestHeaders.Count; ii++) {
                    this.Write_TypeMapping("TypeMapping", Ns, requestHeaders[ii], true, false);
                }
                WriteEndElement();
            }
            global::IxbeLix.Repository.RuleElements.TypeMappingCollection responseHeaders = ((global::IxbeLix.Repository.RuleElements.TypeMappingCollection)o.ResponseHeaders);
            if ((responseHeaders != null)) {
                WriteStartElement("ResponseHeaders", Ns, null, false);
                for (int ii = 0; ii < responseHeaders.Count; ii++) {
                    this.Write_TypeMapping("TypeMapping", Ns, responseHeaders[ii], true, false);
                }
                WriteEndElement();
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes a category definition made up only of the shared base attributes and elements,
        /// with no children of its own.
        /// </summary>
        private void Write_CategoryDef(string n, string ns, global::IxbeLix.Repository.CategoryDef o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.CategoryDef))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "CategoryDef", Ns);
            
            this.Write_RuleRepositoryDefBase_XmlAttributes(o);
            
            this.Write_RuleRepositoryDefBase_XmlElements(o);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes an element with nothing between its start and end tags: no base attributes or
        /// elements, only what WriteXsiTypeStartElement emits from the name, namespace and type
        /// arguments.
        /// </summary>
        private void Write_TemplateCategory(string n, string ns, global::IxbeLix.Repository.Templates.Categories.TemplateCategory o, bool isNullable, bool needType) {
            if (WriteNullElementIfNull(n, ns, (object) o, isNullable)) return;
            if (!needType && (o.GetType() != typeof(global::IxbeLix.Repository.Templates.Categories.TemplateCategory))) { throw CreateUnknownTypeException(o); }
            WriteXsiTypeStartElement(n, ns, o, needType, "TemplateCategory", Ns);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Maps Template and Token to their names. Any other value throws
        /// CreateInvalidEnumValueException with the number in invariant-culture text.
        /// </summary>
        private string GetTemplateSelectionMode(global::IxbeLix.Repository.Vocabulary.TemplateSelectionMode v) {
            switch (v) {
                case global::IxbeLix.Repository.Vocabulary.TemplateSelectionMode.Template: return "Template";
                case global::IxbeLix.Repository.Vocabulary.TemplateSelectionMode.Token: return "Token";
                default: throw CreateInvalidEnumValueException(((long)v).ToString(global::System.Globalization.CultureInfo.InvariantCulture), "IxbeLix.Repository.Vocabulary.TemplateSelectionMode");
            }
        }
    }
}
