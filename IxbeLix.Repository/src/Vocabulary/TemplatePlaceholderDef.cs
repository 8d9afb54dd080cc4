/*
 * Describes one template placeholder: its name, its display text, its description, and the set of
 * value kinds it accepts. The display text follows the name as "[name]" until someone sets it to
 * something else. A rename is first broadcast to the rule app so that owning templates can rewrite
 * their prototypes. Validation messages for the placeholder and its accepted values are prefixed
 * with the placeholder name, and an exactly single accepted value kind sets its function-parameter
 * type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Lexicon;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class TemplatePlaceholderDef : RuleRepositoryDefBase, IRuleFunctionParameterProvider
    {
        private string _displayText;
        private string _description;
        private PlaceholderValueDefCollection _accepts;
        private bool _isMultiSelect;

        /// <summary>
        /// The parameterless constructor, which XmlSerializer needs, creates a placeholder with an
        /// empty name.
        /// </summary>
        public TemplatePlaceholderDef() : this(string.Empty)
        {
        }
        public TemplatePlaceholderDef(string name) : base(name)
        {
            _accepts = new PlaceholderValueDefCollection(this);
        }

        [XmlAttribute]
        [ModelProperty]
        public override string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                // The old name is captured so the setter can tell a first assignment apart from a
                // rename.
                var prevName = base.Name;
                base.Name = value;
                // On the first non-empty name, display text becomes "[qty]" for the name "qty".
                // The Name == value test applies it only if the base setter actually stored the
                // value.
                if (string.IsNullOrEmpty(prevName) && !string.IsNullOrEmpty(value))
                {
                    if (Name == value)
                    {
                        this.DisplayText = "[" + value + "]";
                    }
                }
                else if (string.IsNullOrEmpty(value))
                {
                    // Clearing the name also clears the display text. A change between two
                    // non-empty names is left to OnRenamed.
                    this.DisplayText = "";
                }
            }
        }

        protected internal override void OnRenamed(RuleRepositoryDefRenameEventArgs e)
        {
            base.OnRenamed(e);

            // Display text that is empty, or that still equals the generated "[old]", follows the
            // rename. For example, "[qty]" becomes "[amount]" when qty is renamed to amount, while
            // a custom text such as "Quantity" is kept.
            if ((string.IsNullOrEmpty(_displayText)) ||
                "[" + e.OldName + "]" == this.DisplayText)
            {
                this.DisplayText = "[" + this.Name + "]";
            }
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (_displayText != value)
                {
                    _displayText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// There is no equality check here, so each assignment raises Accepts. A non-null
        /// collection is re-parented to this placeholder so that its items resolve to it.
        /// </summary>
        public PlaceholderValueDefCollection Accepts
        {
            get
            {
                return _accepts;
            }
            set
            {
                _accepts = value;
                if (_accepts != null)
                {
                    _accepts._itemParent = this;
                }

                OnPropertyChanged("Accepts");
            }
        }

        /// <summary>
        /// Like Accepts, this setter raises the change even when the value is the same.
        /// </summary>
        public bool IsMultiSelect
        {
            get {
                return _isMultiSelect;
            }
            set {
                _isMultiSelect = value;
                OnPropertyChanged("IsMultiSelect");
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            if (Name == null || Name.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Name is required."));
            }
            else
            {
                // char.IsLetterOrDigit accepts any Unicode letter or digit. The loop stops at the
                // first bad character, so "my-name!" yields one error.
                for (var i = 0; i < Name.Length; i++)
                {
                    if (!char.IsLetterOrDigit(Name[i]) && Name[i] != '_')
                    {
                        errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Name must consist of only letters, digits, or '_'."));
                        break;
                    }
                }
                // The reserved-word test is an exact, case-sensitive match, so "Context" passes.
                if (Name == "context")
                {
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Name must not be equal to reserved word 'context'."));
                }
            }
            if (DisplayText == null || DisplayText.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DisplayText is required."));
            }
            if (Accepts == null || Accepts.Count == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "At least one Accepts value is required."));
            }
        }

        /// <summary>
        /// Own errors are reported as "qty: message", and errors from each accepted value as
        /// "qty.&lt;value type&gt;: message". The method returns true only when both lists are
        /// empty.
        /// </summary>
        public bool Validate(out string[] messages)
        {
            List<string> messageList = new List<string>();
            List<CompileError> errors = new List<CompileError>();
            CheckForValidationErrors(errors);
            foreach (CompileError error in errors)
            {
                messageList.Add(Name + ": " + error.Message);
            }
            foreach (PlaceholderValueDef value in Accepts)
            {
                List<CompileError> subErrors = new List<CompileError>();
                value.CheckForValidationErrors(subErrors);
                foreach (CompileError subError in subErrors)
                {
                    messageList.Add(Name + "." + value.PlaceholderValueDefType + ": " + subError.Message);
                }
            }
            messages = messageList.ToArray();
            return messages.Length == 0;
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext results = RuleTextSearchContext.None;
            // do base search
            results = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // do specified search
            if ((searchMode & RuleTextSearchContext.DisplayName) == RuleTextSearchContext.DisplayName)
            {
                // The text is lowered but searchText is not, so callers must pass it already
                // lower-case. A null DisplayText throws here.
                if (DisplayText.ToLower().IndexOf(searchText) > -1)
                {
                    results |= RuleTextSearchContext.DisplayName;
                }
            }
            if ((searchMode & RuleTextSearchContext.Comments) == RuleTextSearchContext.Comments)
            {
                if (Description != null && Description.ToLower().IndexOf(searchText) > -1)
                {
                    results |= RuleTextSearchContext.Comments;
                }
            }
            // do recursive search
            if (recurseIntoChildren)
            {
                // Accepted values are searched with the same mode and text, and their flags are
                // OR'd in.
                foreach (PlaceholderValueDef value in _accepts)
                {
                    results |= value.ContainsText(searchMode, searchText, recurseIntoChildren);
                }
            }
            return results;
        }

        /// <summary>
        /// Only DisplayText and Description are compared, and the base comparison is not consulted.
        /// The edited def must be a TemplatePlaceholderDef, or the cast throws.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool result = false;

            TemplatePlaceholderDef editedTemplate = (TemplatePlaceholderDef)editedDef;

            if (this.DisplayText != editedTemplate.DisplayText)
            {
                result = true;
                AddStandardChangeMessage(messages, "display text", DisplayText, editedTemplate.DisplayText);
            }

            if (this.Description != editedTemplate.Description)
            {
                result = true;
                AddStandardChangeMessage(messages, "description", Description, editedTemplate.Description);
            }

            return result;
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Each accepted value sees the refactor. Unlike TemplateDef, this method takes no
            // action of its own here.
            foreach (PlaceholderValueDef acceptType in _accepts)
            {
                acceptType.HandleRuleRefactor(e);
            }
        }

        /// <summary>
        /// Runs before base.OnRenaming. With a rule app and a TemplateDef parent, an expression
        /// template first gets a function-placeholder rename event. Every template then gets a
        /// PlaceholderNameRefactorEventArgs, which TemplateDef.HandleRuleRefactor uses to rewrite
        /// the owning template's prototype.
        /// </summary>
        internal override void OnRenaming(RuleRepositoryDefRenameEventArgs e, DefNameRefactorEventArgs refactorArgs)
        {
            RuleApplicationDef ruleApp = GetRuleApp();
            if (ruleApp != null)
            {
                TemplateDef template = this.Parent as TemplateDef;
                if (template != null)
                {
                    if (template is ExpressionTemplateDef)
                    {
                        FunctionPlaceholderNameRefactorEventArgs fpargs = new FunctionPlaceholderNameRefactorEventArgs((ExpressionTemplateDef)template,
                                                                                                                       this,
                                                                                                                       e.NewName);
                        ruleApp.HandleRuleRefactor(fpargs);
                    }
                    PlaceholderNameRefactorEventArgs args = new PlaceholderNameRefactorEventArgs(template,
                                                                                                 this,
                                                                                                 e.NewName);
                    ruleApp.HandleRuleRefactor(args);
                }
            }

            base.OnRenaming(e, refactorArgs);
        }

        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[] { Accepts };
        }

        /// <summary>
        /// When exactly one value kind is accepted, its data type becomes the parameter type; with
        /// none or several the type is Any. The parameter always counts as required and positional.
        /// </summary>
        [System.Reflection.Obfuscation]
        RuleFunctionParameter IRuleFunctionParameterProvider.RuleFunctionParameter => new RuleFunctionParameter(name: Name,
                                                                                                                parameterType: Accepts?.Count == 1 ? Accepts[0].RuleFunctionDataType : RuleFunctionDataType.Any,
                                                                                                                documentation: new RuleDocumentation(Description),
                                                                                                                isParamsArray: false,
                                                                                                                isOptional: false,
                                                                                                                isNamed: false);

        /// <summary>
        /// Builds a one-line summary such as "Name: qty, Display Text: [qty], Accepts: A, B", with
        /// accepted kinds in collection order.
        /// </summary>
        internal string ToText()
        {
            var acceptTypeNames = new List<string>();
            foreach (PlaceholderValueDef accept in this.Accepts)
            {
                acceptTypeNames.Add(accept.PlaceholderValueDefType.ToString());
            }
            return string.Format("Name: {0}, Display Text: {1}, Accepts: {2}",
                                 Name,
                                 DisplayText,
                                 string.Join(", ", acceptTypeNames));
        }
    }
}
