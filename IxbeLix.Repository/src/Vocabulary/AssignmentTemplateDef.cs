/*
 * Defines an assignment template whose target and value are formula prototypes containing
 * placeholders. The prototypes are stored through the shared syntax helpers and checked for
 * presence and placeholder use during validation. They are also searched as expression text,
 * compared against an edited copy, and rewritten when rules are refactored. BuildActionDef turns a
 * TemplateValueDef into a SetValueActionDef by filling both prototypes from its placeholder
 * values. When the value sits in a referenced context, it also wraps them in context functions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class AssignmentTemplateDef : DefTemplateBaseDef
    {
        /// <summary>
        /// Each prototype has its own error flag, and the field and flag are passed together by ref
        /// to GetSyntaxInvariant and SetSyntaxInvariant with the Formula parse format.
        /// </summary>
        string _targetExpressionPrototype;
        string _valueExpressionPrototype;
        bool _targetPrototypeError;
        bool _valuePrototypeError;

        /// <summary>
        /// Public parameterless constructor, which XmlSerializer needs to create the type.
        /// </summary>
        public AssignmentTemplateDef() { }

        public string TargetExpressionPrototype
        {
            get { return GetSyntaxInvariant(ref _targetExpressionPrototype, ref _targetPrototypeError, FormulaParseFormat.Formula); }
            // The change notification is raised on every set, with no check that the value
            // differs.
            set
            {
                SetSyntaxInvariant(ref _targetExpressionPrototype, ref _targetPrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("TargetExpressionPrototype");
            }
        }

        public string ValueExpressionPrototype
        {
            get { return GetSyntaxInvariant(ref _valueExpressionPrototype, ref _valuePrototypeError, FormulaParseFormat.Formula); }
            set
            {
                SetSyntaxInvariant(ref _valueExpressionPrototype, ref _valuePrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("ValueExpressionPrototype");
            }
        }

        /// <summary>
        /// Runs the base refactoring first, then rewrites both prototypes; the fields are passed by
        /// ref so the backing fields themselves change rather than going through the property
        /// setters.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            base.HandleRuleRefactor(e);
            ChangePrototypeAsNeeded(ref _targetExpressionPrototype, e);
            ChangePrototypeAsNeeded(ref _valueExpressionPrototype, e);
        }

        /// <summary>
        /// Each empty prototype adds a required-field error. A non-empty one is parsed as a
        /// PlaceholderExpression and its placeholder usages are checked under the label shown. Both
        /// prototypes are always examined and errors accumulate in the shared list.
        /// </summary>
        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
            if (String.IsNullOrEmpty(TargetExpressionPrototype))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "TargetExpressionPrototype is required."));
            else
                ValidatePlaceholderUsages("Target Expression", new PlaceholderExpression(TargetExpressionPrototype), false, errors);

            if (String.IsNullOrEmpty(ValueExpressionPrototype))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "ValueExpressionPrototype is required."));
            else
                ValidatePlaceholderUsages("Value Expression", new PlaceholderExpression(ValueExpressionPrototype), false, errors);
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext r = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // Each prototype is lower-cased and searched as a substring, and a hit in either one
            // sets the Expressions flag on the result the base produced.
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (TargetExpressionPrototype.ToLower().IndexOf(searchText) > -1)
                    r |= RuleTextSearchContext.Expressions;
            }
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (ValueExpressionPrototype.ToLower().IndexOf(searchText) > -1)
                    r |= RuleTextSearchContext.Expressions;
            }
            return r;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool modified = base.FindModifiedDifferences(editedDef, messages);
            // The cast assumes editedDef is an AssignmentTemplateDef and throws
            // InvalidCastException otherwise; each differing prototype adds one change message
            // after those from the base.
            AssignmentTemplateDef actual = (AssignmentTemplateDef) editedDef;

            if (TargetExpressionPrototype != actual.TargetExpressionPrototype)
            {
                modified = true;
                AddStandardChangeMessage(messages, "target expression prototype", TargetExpressionPrototype, actual.TargetExpressionPrototype);
            }
            if (ValueExpressionPrototype != actual.ValueExpressionPrototype)
            {
                modified = true;
                AddStandardChangeMessage(messages, "value expression prototype", ValueExpressionPrototype, actual.ValueExpressionPrototype);
            }
            return modified;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            SetValueActionDef svAction = new SetValueActionDef();
            svAction.Name = valueDef.Name;
            svAction.Guid = valueDef.Guid;

            // FillFromArguments must run before UnwrapPlaceholderContexts, which rewrites the
            // placeholder values already set on the expression.
            PlaceholderExpression targetExpression = new PlaceholderExpression(TargetExpressionPrototype);
            targetExpression.FillFromArguments(valueDef.PlaceholderValues);

            PlaceholderExpression valueExpression = new PlaceholderExpression(ValueExpressionPrototype);
            valueExpression.FillFromArguments(valueDef.PlaceholderValues);

            string context;
            // In a referenced context each filled placeholder value is wrapped in the
            // outward-context function, then the whole text in the inward-context function with
            // the context. For example, context Order and filled target T give the inward function
            // name followed by (Order, the delimiter, T and a closing parenthesis.
            if (valueDef.IsInReferencedContext(out context))
            {
                UnwrapPlaceholderContexts(targetExpression);
                svAction.ElementName = WrapContext(context, targetExpression.ToString());
                UnwrapPlaceholderContexts(valueExpression);
                svAction.ValueExpression = WrapContext(context, valueExpression.ToString());
            }
            else
            {
                svAction.ElementName = targetExpression.ToString();
                svAction.ValueExpression = valueExpression.ToString();
            }

            return svAction;
        }

        public override TemplateType TemplateType { get { return TemplateType.Assignment; } }
    }
}
