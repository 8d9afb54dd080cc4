/*
 * Defines a template for an action that calls a REST operation. It stores the operation name, a
 * list of named input argument expressions and a calculated target for the return value.
 * BuildActionDef combines the template with one TemplateValueDef to make a concrete
 * ExecuteRestServiceActionDef, filling each input expression from the value's PlaceholderValues.
 * The other overrides keep the template in step with the repository: comparison against an edited
 * copy, validation, and refactoring when a REST operation or another referenced definition is
 * renamed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteRestServiceTemplateDef : DefTemplateBaseDef, IExecuteRestServiceActionDef
    {
        private string _operation;
        private CalcDef _assignReturnValueToField;
        private ExecuteRestServiceActionParameterValueDefCollection _inputValues;

        /// <summary>
        /// Both child objects are created here and point back to this template: the collection
        /// through its _itemParent field and the CalcDef through its constructor. A new template
        /// therefore already has an empty input list and a return-value target.
        /// </summary>
        public ExecuteRestServiceTemplateDef()
        {
            InputValues = new ExecuteRestServiceActionParameterValueDefCollection();
            InputValues._itemParent = this;
            AssignReturnValueToField = new CalcDef(this);
        }

        public override TemplateType TemplateType
        {
            get { return TemplateType.ExecuteRestService; }
        }

        /// <summary>
        /// Setters in this class raise a change notification only when the value actually changes.
        /// The CalcDef and the collection are compared by reference, so assigning an equal but
        /// distinct instance still notifies.
        /// </summary>
        public string Operation
        {
            get { return _operation; }
            set
            {
                if (_operation != value)
                {
                    _operation = value;
                    OnPropertyChanged("Operation");
                }
            }
        }

        /// <summary>
        /// Passes straight through to the FormulaText of AssignReturnValueToField and raises no
        /// notification of its own. Both the diff and the built action read the return target
        /// through this text.
        /// </summary>
        public string AssignReturnValueToName
        {
            get { return AssignReturnValueToField.FormulaText; }
            set { AssignReturnValueToField.FormulaText = value; }
        }

        public CalcDef AssignReturnValueToField
        {
            get { return _assignReturnValueToField; }
            set
            {
                if (!ReferenceEquals(_assignReturnValueToField, value))
                {
                    _assignReturnValueToField = value;
                    OnPropertyChanged("AssignReturnValueToField");
                }
            }
        }

        public ExecuteRestServiceActionParameterValueDefCollection InputValues
        {
            get { return _inputValues; }
            set
            {
                if (!ReferenceEquals(_inputValues, value))
                {
                    _inputValues = value;
                    OnPropertyChanged("InputValues");
                }
            }
        }

        /// <summary>
        /// Input values are matched by Name between this template and the edited copy. For example,
        /// if this holds {a, b} and the edited copy holds {b, c}, then c is reported as inserted
        /// and a as deleted. The pair for b is compared by its own FindDifferences, which receives
        /// the same messages collection.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            var modified = base.FindModifiedDifferences(editedDef, messages);
            var otherDef = (ExecuteRestServiceTemplateDef)editedDef;

            if (Operation != otherDef.Operation)
            {
                modified = true;
                AddStandardChangeMessage(messages, "operation", Operation, otherDef.Operation);
            }

            var insertedInputValues = otherDef.InputValues.Where(otherInput => !InputValues.Select(thisInput => thisInput.Name).Contains(otherInput.Name)).ToList();
            var deletedInputValues = InputValues.Where(thisInput => !otherDef.InputValues.Select(otherInput => otherInput.Name).Contains(thisInput.Name)).ToList();
            // This is a cross join filtered on equal names. If a name appears more than once on
            // either side, every combination of those entries is compared.
            var modifiedInputValues = otherDef.InputValues.SelectMany(otherInput => InputValues, (otherInput, thisInput) => new {otherInput, thisInput})
                                .Where(a => a.otherInput.Name == a.thisInput.Name)
                                .Select(a => new {EditedDef = a.otherInput, ThisDef = a.thisInput})
                                .ToList();

            if (insertedInputValues.Any())
            {
                foreach (var inputValueDef in insertedInputValues)
                    AddStandardInsertMessage(messages, inputValueDef, this);
                modified = true;
            }

            if (deletedInputValues.Any())
            {
                foreach (var inputValueDef in deletedInputValues)
                    AddStandardDeleteMessage(messages, inputValueDef);
                modified = true;
            }

            foreach (var a in modifiedInputValues)
            {
                a.ThisDef.FindDifferences(a.EditedDef, messages);
            }

            // The return target is compared as formula text, not as CalcDef objects.
            if (AssignReturnValueToName != otherDef.AssignReturnValueToName)
            {
                modified = true;
                AddStandardChangeMessage(messages, "field name", AssignReturnValueToName, otherDef.AssignReturnValueToName);
            }

            return modified;
        }

        /// <summary>
        /// Problems are added to errors rather than thrown. An empty Operation gives one error, and
        /// each input's argument expression is checked for placeholder usages under the label
        /// "input values".
        /// </summary>
        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

            if (string.IsNullOrEmpty(Operation))
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "REST operation is required."));
            }

            foreach (ExecuteRestServiceActionParameterValueDef parameterValue in InputValues)
            {
                ValidatePlaceholderUsages("input values", new PlaceholderExpression(parameterValue.ArgExpression), false, errors);
            }
        }

        /// <summary>
        /// Each call creates a new action whose input collection is parented to that action. The
        /// template's own InputValues are not added to it; instead, new parameter-value objects are
        /// built from their argument names and filled expressions.
        /// </summary>
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            var executeRestServiceActionDef = new ExecuteRestServiceActionDef
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                Operation = Operation,
                AssignReturnValueToName = AssignReturnValueToName,
                AssignReturnValueToField = AssignReturnValueToField,
            };

            executeRestServiceActionDef.InputValues = new ExecuteRestServiceActionParameterValueDefCollection { _itemParent = executeRestServiceActionDef };
            foreach (ExecuteRestServiceActionParameterValueDef inputValueDef in InputValues)
            {
                var prototypeExpr = new PlaceholderExpression(inputValueDef.ArgExpression);
                // The expression is parsed from the template's prototype text and filled with this
                // value's placeholder values. Its string form becomes the action's argument
                // expression.
                prototypeExpr.FillFromArguments(valueDef.PlaceholderValues);

                executeRestServiceActionDef.InputValues.Add(new ExecuteRestServiceActionParameterValueDef(inputValueDef.ArgName, prototypeExpr.ToString()));
            }

            return executeRestServiceActionDef;
        }

        /// <summary>
        /// The return-value calc is updated first, for every event type. Operation is renamed only
        /// on a DefRenaming event whose renamed definition is a RestOperationDef and whose old name
        /// equals Operation exactly. Every input value then receives the same event.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            ChangeCalcExpressionAsNeeded(AssignReturnValueToField, e);

            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    var renameDefEvent = (DefNameRefactorEventArgs)e;
                    if (Operation == renameDefEvent.OldName && renameDefEvent.Def is RestOperationDef)
                    {
                        Operation = renameDefEvent.NewName;
                    }
                    break;
            }

            foreach (ExecuteRestServiceActionParameterValueDef parameterValue in InputValues)
            {
                parameterValue.HandleRuleRefactor(e);
            }
        }
    }
}
