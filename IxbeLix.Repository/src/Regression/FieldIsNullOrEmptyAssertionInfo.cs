/*
 * Defines the "field is null or empty" regression assertion, which has one field argument and no
 * expected value. DisplayName and GetDisplayText supply its labels, ExpressionTemplate builds a
 * template whose only placeholder takes schema fields, and ToExpression and FromExpression move an
 * AssertionDef's target path into and out of a function node named after
 * AssertionType.FieldIsNullOrEmpty. The static _args array fixes the argument name as "name" for
 * all of them.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the FieldIsNullOrEmpty assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class FieldIsNullOrEmptyAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the FieldIsNullOrEmptyAssertionInfo class</summary>
        public FieldIsNullOrEmptyAssertionInfo()
            : base(AssertionType.FieldIsNullOrEmpty)
        { }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Is null or empty";
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // Only the target's display name is shown; "Notes" gives "Notes is null or empty".
            return (assertionDef.TargetElementDisplayName + " is null or empty");
        }

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // Every read builds and validates a new template, so nothing is cached between
                // calls.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Field is null or empty";
                template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is null or empty";

                // Expects the base template to already have a placeholder keyed "name"; this
                // restricts it to schema fields.
                template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // A null or empty target path yields null, as there is no field to check.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            // The field node goes under "name", matching the key FromExpression accepts.
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // Any node whose name differs from "FieldIsNullOrEmpty" is rejected with
            // RuleException.
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // A count other than one is rejected, so the loop below handles exactly one argument.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // An unexpected argument name throws; FieldIsNullOrEmpty(name: Order.Notes) sets
                // TargetElementPath to "Order.Notes".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString gives "FieldIsNullOrEmpty", shared by every instance as the function name.
        /// </summary>
        static readonly string _functionName = AssertionType.FieldIsNullOrEmpty.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
