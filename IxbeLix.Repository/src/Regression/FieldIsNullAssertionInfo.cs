/*
 * Defines the "field is null" regression assertion, which checks one field and carries no expected
 * value. DisplayName and GetDisplayText give its UI text, ExpressionTemplate produces a validated
 * template with a single field placeholder, and ToExpression and FromExpression translate between
 * an AssertionDef's target path and a function node named after AssertionType.FieldIsNull. The
 * argument name "name" comes from the static _args array in every one of these members.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsNull assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsNullAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsNullAssertionInfo class</summary>
        public FieldIsNullAssertionInfo()
            : base(AssertionType.FieldIsNull)
        { }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is null";
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Built from the target's display name alone; "Phone" gives "Phone is null".
            return (assertionDef.TargetElementDisplayName + " is null");
        }

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // A new template is created on each read of this property.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is null";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is null";

                // Indexing by "name" expects the base template to hold that placeholder; it is
                // narrowed to schema fields before ValidateTemplate checks the result.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // No target path means no expression; the caller receives null.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // The key "name" is the one FromExpression looks for when parsing.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // Fails fast with RuleException if the node belongs to another assertion type.
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // Only one argument is accepted, so the loop body runs once.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // Any other argument name throws; FieldIsNull(name: Customer.Phone) sets
                // TargetElementPath to "Customer.Phone".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString returns "FieldIsNull", used as the function name when building and when
        /// checking nodes.
        /// </summary>
        static readonly string _functionName = AssertionType.FieldIsNull.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
