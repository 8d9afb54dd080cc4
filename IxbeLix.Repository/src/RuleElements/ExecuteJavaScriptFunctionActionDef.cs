/*
 * Defines a rule action that calls a named JavaScript function with a list of argument
 * expressions. It can assign the return value to a target and can be marked async. Arguments live
 * in a lazily created collection that is parented to this action. Refactoring renames the function
 * name and the return target when a matching def in the same rule set or a UDF is renamed. When a
 * UDF named like FunctionName changes its arguments, the argument list is rebuilt to match them.
 * Validation requires a function name, and the action supports only the JavaScript and Universal
 * platforms. An extension method renders the call as a readable signature.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.UDFs;

namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// A rule which executes a JavaScript function so long as all the conditions it contains evaluate to true for a given object
    /// </summary>        
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteJavaScriptFunctionActionDef : RuleActionDef, IExecuteJavaScriptFunctionDef
    {
        // Public Ctor(s) ===============================================

        public ExecuteJavaScriptFunctionActionDef() { }
        public ExecuteJavaScriptFunctionActionDef(string name):base(name) { }

        // Public Properties ============================================

        [EditorBrowsable(EditorBrowsableState.Never), XmlIgnore]
        public override bool IsAllowedInParentContext
		{
			// Allowed when the action has no containing rule set, or when that rule set is neither
			// optimized nor equivalence-restricted.
			get { return ThisRuleSet == null || !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet; }
		}

        [XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteJavaScriptFunction; }
		}

        [ModelProperty]
        public string FunctionName
        {
            get { return _functionName; }
            set
            {
                // Setting the same value again raises no PropertyChanged event.
                if (value == _functionName) return;
                _functionName = value;
                OnPropertyChanged(nameof(FunctionName));
            }
        }
        private string _functionName = string.Empty;

        [ModelProperty]
        public string FunctionReturnAssignTo
        {
            // Reads back as an empty string when the field was set to null, so comparisons and
            // renames never see null from the getter.
            get { return _functionReturnAssignTo ?? string.Empty; }
            set
            {
                if (value == _functionReturnAssignTo) return;
                _functionReturnAssignTo = value;
                OnPropertyChanged(nameof(FunctionReturnAssignTo));
            }
        }
        private string _functionReturnAssignTo = "";

        [ModelProperty]
        public ExecuteJavaScriptFunctionActionParamDefCollection ParameterValues
        {
            // Created on first read, with this action as owner. The setter re-points _itemParent
            // of an assigned collection to this action.
            get { return _parameterValues ?? (_parameterValues = new ExecuteJavaScriptFunctionActionParamDefCollection(this)); }
            set
            {
                _parameterValues = value;
                if (_parameterValues != null)
                    _parameterValues._itemParent = this;
            }
        }
        private ExecuteJavaScriptFunctionActionParamDefCollection _parameterValues;

        [ModelProperty]
        public bool IsAsync
        {
            get { return _IsAsync; }
            set
            {
                if (_IsAsync == value) return;
                _IsAsync = value;
                OnPropertyChanged(nameof(IsAsync));
            }
        }

        private bool _IsAsync;

        // Protected Methods ============================================

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,
            Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            var isModified = false;

            // The cast assumes editedDef is the same def type. Each differing field adds one
            // change message, and the method returns true if any field differed.
            var otherDef = (ExecuteJavaScriptFunctionActionDef) editedDef;

            if (FunctionName != otherDef.FunctionName)
            {
                isModified = true;
                AddStandardChangeMessage(messages, "method", FunctionName,
                    otherDef.FunctionName);
            }
            if (FunctionReturnAssignTo != otherDef.FunctionReturnAssignTo)
            {
                isModified = true;
                AddStandardChangeMessage(messages, "'assign return to'", FunctionReturnAssignTo,
                    otherDef.FunctionReturnAssignTo);
            }

            if (IsAsync != otherDef.IsAsync)
            {
                isModified = true;
                // Booleans are rendered as the words true and false for the message.
                AddStandardChangeMessage(messages, "'is async'", IsAsync ? "true" : "false", 
                    otherDef.IsAsync ? "true" : "false");
            }

            return isModified;
        }

        /// <summary>
        /// Handle any renaming/refactoring coming down from levels above.
        /// </summary>
        /// <param name="e"></param>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    // Handle Refactor/Rename expressions...
                    DefNameRefactorEventArgs thisE = (DefNameRefactorEventArgs)e;

                    // Renames are matched by exact old name. The renamed def must sit directly in
                    // this rule set, or be a UDF. The backing fields are written directly, so no
                    // PropertyChanged is raised for these renames.
                    if (thisE.Def.Parent.Guid == ThisRuleSet.Guid)
                    {
                        if (_functionReturnAssignTo == thisE.OldName) _functionReturnAssignTo = thisE.NewName;
                        if (_functionName == thisE.OldName) _functionName = thisE.NewName;
                    }
                    else if (thisE.Def is UdfDef)
                    {
                        if (_functionReturnAssignTo == thisE.OldName) _functionReturnAssignTo = thisE.NewName;
                        if (_functionName == thisE.OldName) _functionName = thisE.NewName;
                    }
                    
                    // The return target and every argument expression are also rewritten by the
                    // shared helpers, which handle references embedded in the text rather than
                    // whole-name matches.
                    ChangeStringExpressionAsNeeded(ref _functionReturnAssignTo, e);
                    foreach (ExecuteJavaScriptFunctionActionParamDef param in ParameterValues)
                    {
                        ChangeCalcExpressionAsNeeded(param.ArgValue, e);
                    }
                    break;
            }

            // When the UDF this action calls changes its arguments, the argument list is rebuilt
            // in the UDF's argument order.
            if (e.RefactorType == RuleRefactorType.UdfArgumentsChanged)
            {
                UdfArgumentsRefactorEventArgs refactorE = (UdfArgumentsRefactorEventArgs)e;

                if (refactorE.Def.Name == FunctionName)
                {
                    // No Undo here
                    ExecuteJavaScriptFunctionActionParamDef existingArgDef;
                    ExecuteJavaScriptFunctionActionParamDefCollection newArgDefList = new ExecuteJavaScriptFunctionActionParamDefCollection();
                    // Existing arguments are matched by name and copied with their Guids, so their
                    // values survive. New UDF arguments get an empty expression. Arguments the UDF
                    // no longer has are dropped. For example, old args a and b with new UDF args b
                    // and c give b (kept) and c (empty).
                    foreach (UdfArgumentDef udfArgDef in refactorE.Def.FunctionArguments)
                    {
                        if (ParameterValues.TryGetValue(udfArgDef.Name, out existingArgDef))
                        {
                            newArgDefList.Add(existingArgDef.CopyWithSameGuids());
                        }
                        else
                        {
                            newArgDefList.Add(new ExecuteJavaScriptFunctionActionParamDef(null, udfArgDef.Name));
                        }
                    }

                    // Replacing the collection through the setter re-parents the new list to this
                    // action.
                    ParameterValues = newArgDefList;
                }
            }

            // Check for any changes to IParameterAssignments (args),
            // which all ExecuteActions currently support
            for (int c = 0; c < ParameterValues.Count; c++)
            {
                ExecuteJavaScriptFunctionActionParamDef argDef = ParameterValues[c];

                // PruneSyntax clears every argument expression. Every other refactor type lets the
                // helper rewrite each expression.
                if (e.RefactorType == RuleRefactorType.PruneSyntax)
                    argDef.ArgValue.FormulaText = string.Empty;
                else
                {
                    ChangeCalcExpressionAsNeeded(argDef.ArgValue, e);
                }
            }
            
            // Each stored version of this rule element gets the same refactor.
            foreach (RuleElementVersion version in Versions)
            {
                version.HandleRuleRefactor(e);
            }
        }

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Execute JavaScript Function"; }
		}

		internal override void CheckForValidationErrors(System.Collections.Generic.List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			// Checks the element name, then requires a non-blank function name. Whitespace-only
			// counts as missing.
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);

			if (String.IsNullOrWhiteSpace(FunctionName))
			{
				errors.Add(RepositoryValidationErrors.MethodNameIsRequired(this));
			}
		}

        RuleRepositoryDefBase IExecuteJavaScriptFunctionDef.ThisDefBase => this;

        internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            // Only JavaScript and Universal validation succeed. Any other platform gets a
            // not-supported error naming this element.
            if ((platform == PlatformValidation.JavaScript) || (platform == PlatformValidation.Universal))
            {
                error = null;
                return true;
            }
            error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(Name, PlatformValidation.IxbeLix.ToString());
            return false;
        }
    }

    /// <summary>
    /// Extensions methods for the ExecuteJavaScriptFunctionActionDef
    /// </summary>
    public static class ExecuteJavaScriptFunctionActionDefExtensions
    {
        /// <summary>
        /// Obtains a representative method signature with formula arguments
        /// </summary>
        /// <param name="def">The Execute JavaScript Function Action instance for which to obtain a method signature.</param>
        /// <returns>A string containing a method signature.</returns>
        public static string GetMethodNameWithSig(this ExecuteJavaScriptFunctionActionDef def)
        {
            StringBuilder sb = new StringBuilder(100);

            // Builds FunctionName followed by the argument expressions, comma-separated, in
            // parentheses. For example, function calc with arguments a and b+1 gives "calc(a,
            // b+1)". With no arguments it gives "calc()".
            sb.Append(def.FunctionName);

            string[] zzInner = new string[def.ParameterValues.Count];
            for (int z = 0; z < zzInner.Length; z++)
            {
				// Each slot starts as null, and appending to null yields just the expression text.
				zzInner[z] += def.ParameterValues[z].ArgExpression;
			}

            sb.Append("(" + String.Join(", ", zzInner) + ")");

            return sb.ToString();
        }
    }
}
