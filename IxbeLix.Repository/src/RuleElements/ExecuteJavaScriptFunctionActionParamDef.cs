/*
 * Represents one argument of an execute-JavaScript-function action as an optional name plus a
 * value expression. ArgExpression is a convenience view over ArgValue.FormulaText that raises
 * PropertyChanged when the text changes. The owning collection listens for that event. Difference
 * checks compare the name and the expression, and text search reports matches inside the
 * expression. The def omits its own Guid and revisions.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.UDFs;

namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Defines an individual JavaScript function argument(name and value)
    /// </summary>
    [Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ExecuteJavaScriptFunctionActionParamDef : RuleRepositoryDefBase
    {
        // Public Ctor(s) ===============================================
        public ExecuteJavaScriptFunctionActionParamDef() { }
        /// <summary>
        /// Unnamed argument: the name is left null and only the expression is set.
        /// </summary>
        public ExecuteJavaScriptFunctionActionParamDef(string argExpression)
            : this(argExpression, null) { }

        public ExecuteJavaScriptFunctionActionParamDef(string argExpression, string name)
        {
            Name = name;
            // Reading ArgValue here creates the CalcDef on first use, parented to this def.
            ArgValue.FormulaText = argExpression;
        }

        // Public Properties ============================================

        /// <summary>
        /// ExecuteJavaScriptFunctionActionParamDef doesn't have a Guid of it's own, instead it refers parent guid.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal override RevisionsAndGuidOmission RevisionsAndGuidOmissionOmitted
        {
            // Both revision flags and the Guid are reported as omitted for this def type.
            get { return RevisionsAndGuidOmission.RevisionAndPublicRevision | RevisionsAndGuidOmission.Guid; }
        }

        [XmlIgnore]
        public override bool IsTestableNode
        {
            get { return true; }
        }

        public CalcDef ArgValue
        {
            get
            {
                // Lazily created with this def as parent. Like the setter, it keeps the CalcDef's
                // parent pointing here.
                if (_argValue == null)
                    _argValue = new CalcDef(this);

                return _argValue;
            }
            set
            {
                _argValue = value;
                if (_argValue != null)
                {
                    _argValue.SetParent(this);
                }
            }
        }
        private CalcDef _argValue;

        [XmlIgnore]
        public string ArgExpression
        {
            get { return ArgValue.FormulaText; }

            set
            {
                // Only an actual change of text raises PropertyChanged. The parameter collection
                // turns that event into a Reset notification.
                if (value != ArgValue.FormulaText)
                {
                    ArgValue.FormulaText = value;
                    OnPropertyChanged(nameof(ArgExpression));
                }
            }
        }

        // Protected Methods ============================================

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,
            RuleRepositoryDifferenceMessageCollection messages)
        {
            var isModified = false;

            // Assumes editedDef is the same type. The name and the expression text are each
            // compared with ordinal string equality.
            var otherDef = (ExecuteJavaScriptFunctionActionParamDef)editedDef;

            if (Name != otherDef.Name)
            {
                isModified = true;
                AddStandardChangeMessage(messages, "argument name", Name, otherDef.Name);
            }

            if (ArgValue.FormulaText != otherDef.ArgValue.FormulaText)
            {
                isModified = true;
                AddStandardChangeMessage(messages, "value", ArgValue.FormulaText, otherDef.ArgValue.FormulaText);
            }

            return isModified;
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            var methodResult = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                // The formula text is lowercased and then searched for searchText as passed in. A
                // hit adds the Expressions flag to the base result.
                if (ArgValue.FormulaText.ToLower().IndexOf(searchText) > -1)
                {
                    methodResult |= RuleTextSearchContext.Expressions;
                }
            }

            return methodResult;
        }
	}
}
