/*
 * Defines the "field is not valid" regression assertion over a single field. DisplayName and
 * GetDisplayText give its UI text, ExpressionTemplate builds a template whose one placeholder
 * accepts schema fields, and ToExpression and FromExpression map an AssertionDef's target path to
 * and from a function node named after AssertionType.FieldIsNotValid. When reading a node back,
 * FromExpression also sets the definition's expected value to the string "True".
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsNotValid assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsNotValidAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsNotValidAssertionInfo class</summary>
        public FieldIsNotValidAssertionInfo()
            : base(AssertionType.FieldIsNotValid)
        { }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is not valid";
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // No expected value appears in the text; a target shown as "Email" yields "Email is
            // not valid".
            return (assertionDef.TargetElementDisplayName + " is not valid");
        }

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // Each read builds a new template, so callers never share one instance.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is not valid";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is not valid";

                // Requires the base template to contain a placeholder keyed "name", which is
                // restricted to schema fields here before validation.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // An empty or null target path produces no expression at all.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // Stores the field under the key "name", which FromExpression requires on the way
            // back.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // A node for a different assertion type is rejected before targetDef is changed.
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // With one allowed argument, the loop below runs exactly once.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // Any argument not named "name" throws RuleException; FieldIsNotValid(name:
                // Order.Email) sets TargetElementPath to "Order.Email".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }

            // Runs only once the name, count and argument checks have all passed, overwriting any
            // expected value targetDef held with bool.TrueString, which is "True".
            targetDef.ExpectedValue = bool.TrueString;
        }

        static readonly string _functionName = AssertionType.FieldIsNotValid.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
