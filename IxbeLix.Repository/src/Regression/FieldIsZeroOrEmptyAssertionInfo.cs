/*
 * Defines the "field is zero or empty" regression assertion, which checks one field and carries no
 * expected value. DisplayName and GetDisplayText give its UI text, ExpressionTemplate builds a
 * validated template with a single placeholder for schema fields, and ToExpression and
 * FromExpression convert between an AssertionDef's target path and a function node named after
 * AssertionType.FieldIsZeroOrEmpty. The single argument name "name" comes from the static _args
 * array.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsZeroOrEmpty assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsZeroOrEmptyAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsZeroOrEmptyAssertionInfo class</summary>
        public FieldIsZeroOrEmptyAssertionInfo()
            : base(AssertionType.FieldIsZeroOrEmpty)
        { }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is zero or empty";
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Only the target's display name is used; "Balance" gives "Balance is zero or empty".
            return (assertionDef.TargetElementDisplayName + " is zero or empty");
        }

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // A new template is built on each read, so changes to one do not affect later
                // reads.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is zero or empty";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is zero or empty";

                // Expects the base template to contain a placeholder keyed "name"; it is
                // restricted to schema fields before ValidateTemplate runs.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // A null or empty target path yields null instead of an expression node.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // The key "name" is what FromExpression looks for when reading back.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // Rejects nodes whose function name is not "FieldIsZeroOrEmpty".
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // Exactly one argument is allowed, so the loop below runs a single time.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // Other names throw RuleException; FieldIsZeroOrEmpty(name: Account.Balance) sets
                // TargetElementPath to "Account.Balance".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString yields "FieldIsZeroOrEmpty", shared by all instances as the function name.
        /// </summary>
        static readonly string _functionName = AssertionType.FieldIsZeroOrEmpty.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
