/*
 * Defines the "field is not null" regression assertion, which takes one field and no expected
 * value. GetDisplayText and DisplayName supply UI text, ExpressionTemplate builds the editing
 * template, and ToExpression and FromExpression convert between an AssertionDef's target path and
 * a function node named after AssertionType.FieldIsNotNull. The static _args array holds the
 * single argument name, "name", so the template and both conversions agree on it.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsNotNull assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsNotNullAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsNotNullAssertionInfo class</summary>
        public FieldIsNotNullAssertionInfo()
            : base(AssertionType.FieldIsNotNull)
        { }
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Only the target's display name is used, since there is no expected value; "Age"
            // gives "Age is not null".
            return (assertionDef.TargetElementDisplayName + " is not null");
        }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is not null";

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // A fresh template is built on every read, so edits to a returned template do not
                // reach the next call.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is not null";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is not null";

                // The lookup by "name" expects the base template to already hold that placeholder;
                // it is then limited to schema fields.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // Without a target path there is nothing to test, so callers get null instead of a
            // node.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // The key "name" must match the one FromExpression checks when reading the node back.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // Exactly one argument is allowed, so the loop below runs once.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // For FieldIsNotNull(name: Customer.Age) this sets TargetElementPath to
                // "Customer.Age"; any other argument name throws RuleException.
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString gives the member name, "FieldIsNotNull", which names the function in both
        /// directions.
        /// </summary>
        static readonly string _functionName = AssertionType.FieldIsNotNull.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
