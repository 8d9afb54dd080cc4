/*
 * Defines the abstract base for vocabulary templates: a display name that falls back to Name, a
 * menu group, a business-language prototype that refers to placeholders as $name$, a placeholder
 * collection and a scope. Changes to the display name or the placeholder list are pushed to the
 * owning rule application through events and HandleRuleRefactor calls. Refactor notifications
 * coming back either rewrite the prototype after a placeholder rename or add this template's
 * display name to a name-collision list. Validation checks the required fields and that prototype
 * and collection agree on placeholder names. Outside rule-app validation it also checks that the
 * display name does not clash with other templates or schema items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Templates;

using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Vocabulary
{
    // XmlSerializer can only read or write a TemplateDef-typed member as one of the subclasses
    // listed here, so a new concrete template type must be added to this list.
    [Serializable]
    [XmlInclude(typeof(ExpressionTemplateDef))]
    [XmlInclude(typeof(AssignmentTemplateDef))]
    [XmlInclude(typeof(ExecuteRulesetTemplateDef))]
    [XmlInclude(typeof(ExecuteMemberRulesetTemplateDef))]
    [XmlInclude(typeof(AddCollectionMemberTemplateDef))]
    [XmlInclude(typeof(NotificationTemplateDef))]
    [XmlInclude(typeof(ExecuteRestServiceTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteMethodTemplateDef))]
    [XmlInclude(typeof(ClearCollectionTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteSqlQueryTemplateDef))]
    [XmlInclude(typeof(SortCollectionTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateRuleSetTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateCategoryTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.DeactivateCategoryTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ActivateRuleSetTemplateDefBase))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.RemoveCollectionMemberTemplateDef))]
    [XmlInclude(typeof(IxbeLix.Repository.Vocabulary.DefTemplates.ExecuteWebServiceTemplateDef))]
    [XmlInclude(typeof(ExecuteDecisionTemplateDef))]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public abstract class TemplateDef : RuleRepositoryDefBase
    {
        // NonSerialized keeps the subscriber delegates out of binary serialization, so handlers
        // are not restored on a deserialized template and must be attached again.
        [NonSerialized]
        private RuleRepositoryDefChangeEventHandler _displayNameChanged;

        // A null or empty value means the template has no display name of its own, and DisplayName
        // returns Name instead.
        private string _displayName;
        private string _menuGroup;
        private string _languagePrototype;
        private TemplatePlaceholderDefCollection _placeholders;
        private TemplateScope _templateScope;

        // Every template starts with an empty placeholder collection owned by this template, and
        // with Local scope.
        protected TemplateDef()
        {
            _placeholders = new TemplatePlaceholderDefCollection(this);
            _templateScope = TemplateScope.Local;
        }

        public abstract TemplateType TemplateType
        {
            get;
        }

        public virtual string DisplayName
        {
            get
            {
                // Falls back to Name, so DisplayName is empty only when Name is empty too.
                if (string.IsNullOrEmpty(_displayName))
                {
                    return this.Name;
                }

                return _displayName;
            }

            set
            {
                // The comparison is against the effective value, including the fallback. For
                // example, with Name "Total" and no stored display name, setting "Total" changes
                // nothing, raises no event, and the display name keeps following Name.
                if (this.DisplayName != value)
                {
                    _displayName = value;
                    RuleRepositoryDefChangeEventArgs args = new RuleRepositoryDefChangeEventArgs(this);
                    OnDisplayNameChanged(args);
                }
            }
        }

        // True only when an explicit display name differs from Name, for example Name "Total" and
        // DisplayName "Order total".
        public virtual bool DisplayNameChanged => !string.IsNullOrEmpty(this.DisplayName) && this.DisplayName != this.Name;

        public event RuleRepositoryDefChangeEventHandler DisplayNameChangedEvent
        {
            add
            {
                _displayNameChanged += value;
            }
            remove
            {
                _displayNameChanged -= value;
            }
        }

        // Notification order is direct subscribers first, then the DisplayName property change,
        // then the owning rule application, if there is one.
        protected virtual void OnDisplayNameChanged(RuleRepositoryDefChangeEventArgs e)
        {
            if (_displayNameChanged != null)
            {
                _displayNameChanged(this, e);
            }
            OnPropertyChanged("DisplayName");
            RuleApplicationDef ruleApp = GetRuleApp();
            if (ruleApp != null)
            {
                ruleApp.OnDefDisplayNameChanged(e);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // When the display name is still following Name, a rename also changes what
            // DisplayName returns. Listeners therefore also get a DisplayName change for it.
            if (propertyName == "Name" && !DisplayNameChanged)
                OnPropertyChanged("DisplayName");
        }

        public string MenuGroup
        {
            get { return _menuGroup; }
            set
            {
                if (_menuGroup != value)
                {
                    _menuGroup = value;
                    OnPropertyChanged("MenuGroup");
                }
            }
        }

        public string BusinessLanguagePrototype
        {
            get { return _languagePrototype; }
            set
            {
                if (_languagePrototype != value)
                {
                    _languagePrototype = value;
                    OnPropertyChanged("BusinessLanguagePrototype");
                }
            }
        }

        public TemplatePlaceholderDefCollection Placeholders
        {
            get
            {
                return _placeholders;
            }
            set
            {
                // The helper's return value decides whether anything is raised. Placeholders are
                // matched with AreTemplatePlaceholderDefPropertiesEqual. On a change, the rule
                // app's refactor handling runs before the property-change notification.
                if (RuleRepositoryDefCollection.UpdateReferenceReturnChangeFlag<TemplatePlaceholderDefCollection, TemplatePlaceholderDef>(ref _placeholders,
                                                                                value,
                                                                                this,
                                                                                false,
                                                                                AreTemplatePlaceholderDefPropertiesEqual))
                {
                    FirePlaceholderChangeEvent(this);
                    OnPropertyChanged("Placeholders");
                }
            }
        }

        // Orders two placeholders by their number of Accepts entries alone. For example, counts 2
        // and 3 give -1, and equal counts give 0 whatever the other properties are.
        private static int AreTemplatePlaceholderDefPropertiesEqual(TemplatePlaceholderDef oldValue, TemplatePlaceholderDef newValue)
        {
            int rc = oldValue.Accepts.Count.CompareTo(newValue.Accepts.Count);
            if (rc != 0)
            {
                return rc;
            }
            return 0;
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Placeholders see the refactor before this template reacts to it.
            foreach (TemplatePlaceholderDef placeholder in _placeholders)
            {
                placeholder.HandleRuleRefactor(e);
            }

            // Only PlaceholderNameChanged events carry a PlaceholderNameRefactorEventArgs, so the
            // cast depends on this type check.
            if (e.RefactorType == RuleRefactorType.PlaceholderNameChanged)
            {
                PlaceholderNameRefactorEventArgs refactorArgs = (PlaceholderNameRefactorEventArgs)e;
                HandlePlaceholderNameChange(ref _languagePrototype, FormulaParseFormat.Formula, refactorArgs);
            }

            if (e.RefactorType == RuleRefactorType.CollectInvalidTemplateNames)
            {
                CollectInvalidTemplateNamesEventArgs args = (CollectInvalidTemplateNamesEventArgs)e;
                // A template skips itself by Guid, so its own display name is never counted as a
                // collision when it validates.
                if (args.Def.Guid != Guid)
                {
                    args.Add(this.DisplayName, this.Guid, InvalidTemplateNameType.Template);
                }
            }
        }

        internal void HandlePlaceholderNameChange(ref string prototype, FormulaParseFormat parseFormat, PlaceholderNameRefactorEventArgs args)
        {
            // Only the template that owns the renamed placeholder, matched by the placeholder's
            // Guid, rewrites its prototype. Every other template receiving the broadcast leaves
            // its prototype alone.
            if (Guid == args.TemplateDef.Guid && _placeholders.Contains(args.Def.Guid))
            {
                PlaceholderExpression expression = new PlaceholderExpression(prototype, parseFormat);
                // The new name is wrapped in dollar signs before being filled in. For example,
                // renaming to "count" passes "$count$" as the replacement for the old name.
                string newPhName = "$" + args.NewName + "$";
                expression.FillPlaceholder(args.OldName, newPhName);
                prototype = expression.ToString();

            }
        }

        // Does nothing when there is no template or no owning rule app. Expression templates get a
        // function-removed event; any other template type must derive from DefTemplateBaseDef, or
        // the cast throws.
        internal static void FireRemoveEvent(TemplateDef template)
        {
            if (template != null)
            {
                RuleApplicationDef ruleApp = template.GetRuleApp();
                if (ruleApp != null)
                {
                    if (template.TemplateType == TemplateType.Expression)
                    {
                        FunctionRemovedRefactorEventArgs args = new FunctionRemovedRefactorEventArgs((ExpressionTemplateDef)template);
                        ruleApp.HandleRuleRefactor(args);
                    }
                    else
                    {
                        DefTemplateRemovedRefactorEventArgs args = new DefTemplateRemovedRefactorEventArgs((DefTemplateBaseDef)template);
                        ruleApp.HandleRuleRefactor(args);
                    }
                }
            }
        }

        // Uses the same dispatch as FireRemoveEvent, but announces that the placeholder list
        // changed. The Placeholders setter calls it.
        internal static void FirePlaceholderChangeEvent(TemplateDef template)
        {
            if (template != null)
            {
                RuleApplicationDef ruleApp = template.GetRuleApp();
                if (ruleApp != null)
                {
                    if (template.TemplateType == TemplateType.Expression)
                    {
                        FunctionPlaceholdersRefactorEventArgs args = new FunctionPlaceholdersRefactorEventArgs((ExpressionTemplateDef)template);
                        ruleApp.HandleRuleRefactor(args);
                    }
                    else
                    {
                        DefTemplatePlaceholdersRefactorEventArgs args = new DefTemplatePlaceholdersRefactorEventArgs((DefTemplateBaseDef)template);
                        ruleApp.HandleRuleRefactor(args);
                    }
                }
            }
        }

        // Cross-checks the placeholders defined in the collection against those used in a parsed
        // prototype and appends one error per problem. With requireAllPlaceholders false, defined
        // placeholders may go unused, but every used placeholder must still be defined.
        protected void ValidatePlaceholderUsages(String prototypeName, PlaceholderExpression expression, bool requireAllPlaceholders, List<CompileError> errors)
        {
            if (expression.HasBrokenPlaceholder)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "An unterminated placeholder was encountered"));
            }

            // The dictionary serves only as a set of names already seen. The values are one shared
            // sentinel object and are never read.
            object PLACEHOLDER = new object();
            Dictionary<string, object> phDefdNames = new Dictionary<string, object>();
            foreach (TemplatePlaceholderDef placeholder in Placeholders)
            {
                string name = placeholder.Name;
                // A second placeholder with the same name is reported once as a duplicate. It is
                // then skipped, so it is not checked against the prototype.
                if (phDefdNames.ContainsKey(name))
                {
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "More than one member of Placeholders is named '" + name + "'"));
                }
                else 
                {
                    phDefdNames[name] = PLACEHOLDER;
                    if (requireAllPlaceholders)
                    {
                        if (!expression.ContainsPlaceholder(name))
                        {
                            errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "The placeholder '" + name + "' is missing from the " + prototypeName + " prototype"));
                        }
                    }
                }
            }

            // The reverse check: a name used in the prototype but absent from the collection, such
            // as $qty$ with no placeholder named qty, gets its own error.
            foreach (string expressionPlaceholderName in expression.PlaceholderNames)
            {
                if (!phDefdNames.ContainsKey(expressionPlaceholderName))
                {
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "The placeholder '" + expressionPlaceholderName + "' in the " + prototypeName + " prototype is missing from the Placeholders collection"));
                }
            }
        }

        // Returns true when no messages were produced. It runs the template checks in the
        // non-rule-app mode, so the display-name collision check is included. Messages from every
        // placeholder in the collection are appended after the template's own.
        public bool Validate(out string[] messages)
        {
            List<CompileError> errors = new List<CompileError>();
            this.GetInvalidMessagesListInternal(false, errors);
            List<string> messageList = new List<string>(errors.Select(item => item.ToString()));

            Placeholders.Validate(out string[] placeMessages);
            messageList.AddRange(placeMessages);

            messages = messageList.ToArray();
            return messages.Length == 0;
        }

        // Looks up the collection that holds templates in the parent; it is null when there is no
        // parent.
        [XmlIgnore]
        public override RuleRepositoryDefCollection ParentCollection =>
            Parent?.GetChildCollection(typeof(TemplateDef));

        // Passes true because this path is used when the whole rule app is validated, so the
        // per-template collision check is skipped.
        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            GetInvalidMessagesListInternal(true, errors);
        }

        protected virtual void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            // Calls the base check rather than this.CheckForValidationErrors. The override above
            // calls back into this method, so calling it here would recurse without end.
            base.CheckForValidationErrors(errors);

            if (string.IsNullOrEmpty(DisplayName))
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DisplayName is required."));
            }
            if (string.IsNullOrEmpty(MenuGroup))
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "MenuGroup name is required."));
            }
            if (string.IsNullOrEmpty(BusinessLanguagePrototype))
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "BusinessLanguagePrototype is required."));
            }
            else
            {
                // Every defined placeholder must appear in the business-language prototype.
                ValidatePlaceholderUsages("Business Language", new PlaceholderExpression(BusinessLanguagePrototype), true, errors);
            }

            // Check display names against those of other templates and schema items.
            // This check is skipped if the template is being checked in the context of its defining rule app.
            if (!ruleAppValidation)
            {
                RuleApplicationDef ruleApp = GetRuleApp();
                if (ruleApp != null)
                {
                    CollectInvalidTemplateNamesEventArgs args = new CollectInvalidTemplateNamesEventArgs(this);
                    ruleApp.HandleRuleRefactor(args);

                    // The display name is lowered with the invariant culture and then compared
                    // exactly with each collected Item1. A match therefore happens only if the
                    // collected names are stored in lower case as well.
                    string displayNameLower = CultureInfo.InvariantCulture.TextInfo.ToLower(DisplayName);

                    foreach (Tuple<string, Guid> t in args.InvalidNames)
                    {
                        if (displayNameLower == t.Item1)
                        {
                            errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this,
                                                                                    "DisplayName must not be equal to existing display names from other templates"));
                            // At most one error is added per list, however many entries match.
                            break;
                        }
                    }
                    foreach (Tuple<string, Guid> t in args.InvalidDisplayNames)
                    {
                        if (displayNameLower == t.Item1)
                        {
                            errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this,
                                                                                    "DisplayName must not be equal to existing display names from schema items such as fields and entities"));
                            break;
                        }
                    }
                }
            }
        }

        // The lowered text is compared with searchText as given, so callers must pass searchText
        // already in lower case. Flags from the base search are kept and new ones are OR'd in.
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext results = RuleTextSearchContext.None;
            // do base search
            results = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // do specified search
            if ((searchMode & RuleTextSearchContext.DisplayName) == RuleTextSearchContext.DisplayName)
            {
                if (DisplayName.ToLower().IndexOf(searchText) > -1)
                {
                    results |= RuleTextSearchContext.Name;
                }
            }
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // MenuGroup is searched under the Name mode. A null menu group simply does not
                // match.
                if (MenuGroup != null && MenuGroup.ToLower().IndexOf(searchText) > -1)
                {
                    results |= RuleTextSearchContext.Name;
                }
            }
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (BusinessLanguagePrototype != null && BusinessLanguagePrototype.ToLower().IndexOf(searchText) > -1)
                {
                    results |= RuleTextSearchContext.Expressions;
                }
            }
            // do recursive search
            if (recurseIntoChildren)
            {
                // Flags found in placeholders and their accepted values are OR'd into the
                // template's own result.
                foreach (TemplatePlaceholderDef placeholder in _placeholders)
                {
                    results |= placeholder.ContainsText(searchMode, searchText, recurseIntoChildren);
                }
            }
            return results;
        }


        // Starts from the base comparison and adds a change message for each of display name, menu
        // group and prototype that differs. The edited def must be a TemplateDef, or the cast
        // throws.
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool result = base.FindModifiedDifferences(editedDef, messages);

            TemplateDef editedTemplate = (TemplateDef)editedDef;

            if (DisplayName != editedTemplate.DisplayName)
            {
                result = true;
                AddStandardChangeMessage(messages, "display name", DisplayName, editedTemplate.DisplayName);
            }

            if (MenuGroup != editedTemplate.MenuGroup)
            {
                result = true;
                AddStandardChangeMessage(messages, "menu group", MenuGroup, editedTemplate.MenuGroup);
            }

            if (BusinessLanguagePrototype != editedTemplate.BusinessLanguagePrototype)
            {
                result = true;
                AddStandardChangeMessage(messages, "business language", BusinessLanguagePrototype, editedTemplate.BusinessLanguagePrototype);
            }

            return result;
        }

        // Placeholders is the only child collection exposed, so generic tree walks reach
        // placeholders but no other members.
        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[] {Placeholders};
        }

        // Unlike the other setters, this one raises no property-change notification.
        public TemplateScope TemplateScope
        {
            get
            {
                return _templateScope;
            }
            set
            {
                _templateScope = value;
            }
        }
    }
}
