/*
 * Defines the "notification fired" regression assertion, whose single argument names a
 * notification and which has no expected value. DisplayName and GetDisplayText give its labels,
 * ExpressionTemplate builds a template whose one placeholder accepts notification names rather
 * than schema fields, and ToExpression and FromExpression map an AssertionDef's target path to and
 * from a function node named after AssertionType.NotificationFired. The argument is always keyed
 * "name", from the static _args array.
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression {
    /// <summary>Describes the NotificationFired assertion</summary>
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public class NotificationFiredAssertionInfo : AssertionInfoWithNoExpectedValueBase {
        /// <summary>Creates an instance of the NotificationFiredAssertionInfo class</summary>
        public NotificationFiredAssertionInfo()
            : base(AssertionType.NotificationFired)
        { }
        /// <summary>Gets the display name for the assertion</summary>
        public override string DisplayName => "Notification fired";
        /// <summary>Returns a human readable representation fo the assertion information</summary>
        /// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
        public override string GetDisplayText(AssertionDef assertionDef) {
            // The target's display name is followed by " fired"; "LowStock" gives "LowStock
            // fired".
            return (assertionDef.TargetElementDisplayName + " fired");
        }

        internal override string CustomFunctionName => _functionName;
        internal override string[] Args => _args;

        /// <summary>Gets the expression template that corresponds to this assertion type</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override ExpressionTemplateDef ExpressionTemplate {
            get {
                // Each read builds a fresh template, configured and validated before it is
                // returned.
                var template = this.CreateBaseTemplate();
                template.DisplayName = "Notification fired";
                template.BusinessLanguagePrototype = "Notification $" + _args[0] + "$ fired";

                // Unlike the field assertions, this placeholder accepts the notification-name
                // category; it expects the base template to hold a "name" placeholder.
                template.Placeholders[_args[0]].Accepts.AddCategory(DefName.RuleName.NotificationName);
                this.ValidateTemplate(template);
                return template;
            }
        }

        internal override FunctionNode ToExpression(AssertionDef sourceDef) {
            // With no target path set, no expression is built and null is returned.
            if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
                return null;

            var assertionValue = new FunctionNode(this.CustomFunctionName);

            // The notification's path is wrapped in a FieldNode, the same node type the field
            // assertions use, and stored under "name".
            var nameNode = new FieldNode(sourceDef.TargetElementPath);
            assertionValue.Arguments.Add(_args[0], nameNode);

            return (assertionValue);
        }
        internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef) {
            // A node for any other assertion type is rejected with RuleException.
            if (sourceExpression.Name != this.CustomFunctionName)
                throw new RuleException("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

            // Only one argument is permitted, so the loop body runs once.
            if (sourceExpression.Arguments.Count != _args.Length)
                throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

            for (int i = 0; i < sourceExpression.Arguments.Count; ++i) {
                string argName = sourceExpression.Arguments.MemberNames[i];
                // Other argument names throw; NotificationFired(name: LowStock) sets
                // TargetElementPath to "LowStock".
                if (argName == _args[0]) {
                    var nameNode = sourceExpression.Arguments[i];
                    targetDef.TargetElementPath = nameNode.ToTrimmedString();
                }
                else
                    throw new RuleException("Unexpected argument named '" + argName + "'");
            }
        }

        /// <summary>
        /// Enum ToString gives "NotificationFired", used as the function name in both conversions.
        /// </summary>
        static readonly string _functionName = AssertionType.NotificationFired.ToString();
        static readonly string[] _args = new string[] { "name" };
    }
}
