/*
 * Turns one use of a method-call template into a concrete ExecuteMethodActionDef, and keeps the
 * template's alias, method name, parameter list and return assignment. BuildActionDef copies
 * identity from the TemplateValueDef and the alias and method name from the template. It then
 * fills the return assignment and each parameter expression from the value's PlaceholderValues.
 * When the value carries a "context" entry, each filled expression is unwrapped and then wrapped
 * again with that context. The remaining members connect the template to the repository's shared
 * machinery: change notification, difference reporting against an edited copy, validation, and
 * rename refactoring that follows a renamed assembly alias and forwards every event to each
 * parameter.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Templates;
using IxbeLix.Shared;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary.DefTemplates
{
    /// <summary>
    /// Implementing IExecuteMethodDef lets BuildTargetAndParameterValues write into any def that
    /// exposes ParameterValues, not only into this template.
    /// </summary>
    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    // Execute Method Action with parameters
    public class ExecuteMethodTemplateDef : DefTemplateBaseDef, IExecuteMethodDef
    {
        public override TemplateType TemplateType => TemplateType.ExecuteMethod;


        /// <summary>
        /// Name and Guid come from the value, not the template, so the built action keeps the
        /// identity of the value it stands for. AliasName and MethodName are copied verbatim with
        /// no placeholder substitution. Only the return assignment and the parameter expressions
        /// are filled from the value's placeholders.
        /// </summary>
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            ExecuteMethodActionDef actionDef = new ExecuteMethodActionDef();
            actionDef.Name = valueDef.Name;
            actionDef.Guid = valueDef.Guid;

            actionDef.AliasName = AliasName;
            actionDef.MethodName = MethodName;

            BuildReturnValue(valueDef, actionDef);
            BuildTargetAndParameterValues(valueDef, actionDef);

            return actionDef;
        }

        private void BuildReturnValue(TemplateValueDef valueDef, ExecuteMethodActionDef actionDef)
        {
            // In a referenced context, nested context placeholders are unwrapped and, like
            // parameters, the result is wrapped again with the context; an empty target stays
            // empty, so the result is not assigned.
            if (valueDef.IsInReferencedContext(out string context))
            {
                // -- We need to fill the assignment expression, then unwrap any internal referenced context placeholders, and rewrap them properly
                PlaceholderExpression expression = new PlaceholderExpression(MethodReturnAssignTo.ArgExpression);
                // Substitutes the value's placeholder entries into the template's
                // return-assignment expression before it is rendered to text.
                expression.FillFromArguments(valueDef.PlaceholderValues);
                UnwrapPlaceholderContexts(expression);
                string target = expression.ToString();
                actionDef.MethodReturnAssignTo = String.IsNullOrWhiteSpace(target) ? target : WrapContext(context, target);
            }
            else
            {
                // Without a context the filled text is used as is, so a template with no return
                // assignment yields a blank MethodReturnAssignTo on the action.
                PlaceholderExpression expression = new PlaceholderExpression(MethodReturnAssignTo.ArgExpression);
                expression.FillFromArguments(valueDef.PlaceholderValues);
                actionDef.MethodReturnAssignTo = expression.ToString();
            }
        }

        /// <summary>
        /// Appends one new param def per template parameter, in template order, to
        /// actionDef.ParameterValues. It expects a freshly built action, because calling it twice
        /// on the same def would list the parameters twice. Name, type names, assembly and IsOut
        /// are copied unchanged; only the argument expression is filled.
        /// </summary>
        private void BuildTargetAndParameterValues(TemplateValueDef valueDef, IExecuteMethodDef actionDef)
        {
            if (valueDef.IsInReferencedContext(out string context))
            {
                foreach (ExecuteMethodActionParamDef param in ParameterValues)
                {
                    // -- We need to fill the expression, then unwrap any internal referenced context placeholders, and rewrap them properly
                    PlaceholderExpression expression = new PlaceholderExpression(param.ArgExpression);
                    expression.FillFromArguments(valueDef.PlaceholderValues);
                    UnwrapPlaceholderContexts(expression);
                    // Unlike the return value, the parameter expression is passed to WrapContext
                    // whether or not the filled text is blank.
                    actionDef.ParameterValues.Add(new ExecuteMethodActionParamDef(WrapContext(context, expression.ToString()), param.ArgName, param.FullTypeName, param.FullDisplayTypeName, param.AssemblyName, param.IsOut));
                }
            }
            else
            {
                foreach (ExecuteMethodActionParamDef param in ParameterValues)
                {
                    PlaceholderExpression expression = new PlaceholderExpression(param.ArgExpression);
                    expression.FillFromArguments(valueDef.PlaceholderValues);
                    actionDef.ParameterValues.Add(new ExecuteMethodActionParamDef(expression.ToString(), param.ArgName, param.FullTypeName, param.FullDisplayTypeName, param.AssemblyName, param.IsOut));
                }
            }
        }

        private string _aliasName;
        public string AliasName
        {
            get => _aliasName;
            set
            {
                if (value != _aliasName)
                {
                    _aliasName = value;
                    OnPropertyChanged("AliasName");
                }
            }
        }

        private string _methodName;
        public string MethodName
        {
            get => _methodName;
            set
            {
                if (value != _methodName)
                {
                    _methodName = value;
                    OnPropertyChanged("MethodName");
                }
            }
        }

        private ExecuteMethodActionParamDefCollection _parameterValues;
        public ExecuteMethodActionParamDefCollection ParameterValues
        {
            // Created lazily with this template as its parent, so the getter returns a collection
            // even after deserialization leaves the field unset.
            get => _parameterValues ?? (_parameterValues = new ExecuteMethodActionParamDefCollection(this));
            set
            {
                // Assigning _itemParent re-parents the incoming collection's items to this
                // template. A null value is stored as is, and the next get replaces it with a
                // fresh empty collection.
                _parameterValues = value;
                if (_parameterValues != null)
                    _parameterValues._itemParent = this;
                OnPropertyChanged("ParameterValues");
            }
        }

        private ReturnValueDef _methodReturnAssignTo;
        public ReturnValueDef MethodReturnAssignTo
        {
            get
            {
                // Created on first read, so callers such as BuildReturnValue and
                // FindModifiedDifferences can read ArgExpression without a null check.
                if (_methodReturnAssignTo == null)
                {
                    _methodReturnAssignTo = new ReturnValueDef();
                }
                return _methodReturnAssignTo;
            }
            set
            {
                if (value != _methodReturnAssignTo)
                {
                    _methodReturnAssignTo = value;
                    OnPropertyChanged("MethodReturnAssignTo");
                }
            }
        }

        RuleRepositoryDefBase IExecuteMethodDef.ThisDefBase => this;

        /// <summary>
        /// The base comparison runs first, and its result is kept and extended. The cast requires
        /// editedDef to be an ExecuteMethodTemplateDef. The return assignment is compared only by
        /// ArgExpression. Parameters are compared through their collection's ToString text, so any
        /// difference in that text produces one "parameter values" message, not one per parameter.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool hasChanges = base.FindModifiedDifferences(editedDef, messages);

            ExecuteMethodTemplateDef otherTemplateDef = (ExecuteMethodTemplateDef)editedDef;
            if (AliasName != otherTemplateDef.AliasName)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "alias name", AliasName, otherTemplateDef.AliasName);
            }

            if (MethodName != otherTemplateDef.MethodName)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "method name", MethodName, otherTemplateDef.MethodName);
            }

            if (MethodReturnAssignTo.ArgExpression != otherTemplateDef.MethodReturnAssignTo.ArgExpression)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "return value assignment", MethodReturnAssignTo.ArgExpression, otherTemplateDef.MethodReturnAssignTo.ArgExpression);
            }

            string paramValues = this.ParameterValues.ToString();
            string otherParamValues = otherTemplateDef.ParameterValues.ToString();

            if (paramValues != otherParamValues)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "parameter values", paramValues, otherParamValues);
            }

            return hasChanges;
        }

        /// <summary>
        /// An empty alias or method name each adds its own error. Each parameter first runs its own
        /// checks; an empty expression then adds a missing-expression error, while a non-empty one
        /// has its placeholder usages validated under "Parameters".
        /// </summary>
        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

            if (string.IsNullOrEmpty(AliasName))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Function Library/Entity is required."));
            if (string.IsNullOrEmpty(MethodName))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Method is required."));

            foreach (ExecuteMethodActionParamDef paramDef in ParameterValues)
            {
                paramDef.CheckForValidationErrors(errors);
                if (string.IsNullOrEmpty(paramDef.ArgExpression))
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, string.Format("Missing required Expression for parameter '{0}'.", paramDef.ArgName)));
                else
                    ValidatePlaceholderUsages("Parameters", new PlaceholderExpression(paramDef.ArgExpression), false, errors);
            }
        }

        /// <summary>
        /// After the base handling, a rename updates AliasName only when the renamed def is an
        /// AssemblyDef whose old name equals the current alias. Every event, of any refactor type,
        /// is then passed to each parameter.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            base.HandleRuleRefactor(e);
            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    {
                        DefNameRefactorEventArgs evt = (DefNameRefactorEventArgs)e;
                        if (AliasName == evt.OldName && evt.Def is AssemblyDef)
                            AliasName = evt.NewName;
                        break;
                    }
            }
            foreach (ExecuteMethodActionParamDef paramDef in ParameterValues)
            {
                paramDef.HandleRuleRefactor(e);
            }
        }

    }
}
