/*
 * Defines the "field is true" regression assertion, which names one field and needs no expected
 * value. GetDisplayText and DisplayName supply its UI text, ExpressionTemplate builds a template
 * with a single placeholder limited to schema fields, and ToExpression and FromExpression convert
 * an AssertionDef's target path to and from a function node named after AssertionType.FieldIsTrue.
 * The argument is always called "name", taken from the static _args array.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the IsTrue assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsTrueAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsTrueAssertionInfo class</summary>
        public FieldIsTrueAssertionInfo()
            : base(AssertionType.FieldIsTrue)
        { }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Uses only the target's display name; "Active" gives "Active is true".
            return (assertionDef.TargetElementDisplayName + " is true");
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is true";

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // A new template is built on each read, so returned templates are not shared.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is true";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is true";

                // The "name" placeholder is expected to exist in the base template; here it
                // accepts only schema fields before validation.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // Returns null when no target path is set, so no expression is produced.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // Keyed by "name", the same key FromExpression checks.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // Rejects a node from another assertion type before changing targetDef.
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // One argument is required, so the loop body executes once.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // Other argument names throw RuleException; FieldIsTrue(name: Account.Active) sets
                // TargetElementPath to "Account.Active".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString yields "FieldIsTrue", the function name used when building and checking
        /// nodes.
        /// </summary>
        static readonly string _functionName = AssertionType.FieldIsTrue.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
