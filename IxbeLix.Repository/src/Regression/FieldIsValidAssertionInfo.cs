/*
 * Defines the "field is valid" regression assertion over a single field with no user-entered
 * expected value. DisplayName and GetDisplayText provide its labels, ExpressionTemplate builds a
 * validated template whose one placeholder takes schema fields, and ToExpression and
 * FromExpression map an AssertionDef's target path to and from a function node named after
 * AssertionType.FieldIsValid. FromExpression also sets the definition's expected value to "True".
 */
using System;
using System.ComponentModel;

using IxbeLix.Common.Exceptions;

using IxbeLix.Repository.Templates;
using static IxbeLix.Repository.Templates.TemplateCategories;

using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Vocabulary;


namespace IxbeLix.Repository.Regression
{
	/// <summary>Describes the FieldIsValid assertion</summary>
	[System.Xml.Serialization.XmlType (Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldIsValidAssertionInfo : AssertionInfoWithNoExpectedValueBase
	{
		/// <summary>Creates an instance of the FieldIsValidAssertionInfo class</summary>
		public FieldIsValidAssertionInfo ()
			: base (AssertionType.FieldIsValid)
		{ }
		/// <summary>Gets the display name for the assertion</summary>
		public override string DisplayName
		{
			get { return "Is valid"; }
		}
		/// <summary>Returns a human readable representation fo the assertion information</summary>
		/// <param name="assertionDef">Definition that provides information about the actual use of this type of assertion</param>
		public override string GetDisplayText (AssertionDef assertionDef)
		{
			// Text comes from the target's display name alone; "Email" gives "Email is valid".
			return (assertionDef.TargetElementDisplayName + " is valid");
		}

		internal override string CustomFunctionName {
			get { return _functionName; }
		}
		internal override string[] Args {
			get { return _args; }
		}

		/// <summary>Gets the expression template that corresponds to this assertion type</summary>
		[EditorBrowsable (EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get {
				// Each read creates a new template, which is configured and validated before
				// return.
				var template = this.CreateBaseTemplate ();
				template.DisplayName = "Field is valid";
				template.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is valid";

				// Assumes the base template holds a placeholder keyed "name" and limits it to
				// schema fields.
				template.Placeholders[_args[0]].Accepts.AddCategory(SchemaElement.Field);
				this.ValidateTemplate (template);
				return template;
			}
		}

		internal override FunctionNode ToExpression (AssertionDef sourceDef)
		{
			// No target path means no expression; callers receive null.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
				return null;

			var assertionValue = new FunctionNode(this.CustomFunctionName);

			var nameNode = new FieldNode (sourceDef.TargetElementPath);
            // The argument key "name" matches the one FromExpression requires.
            assertionValue.Arguments.Add(_args[0], nameNode);
			
			return (assertionValue);
		}
		internal override void FromExpression (FunctionNode sourceExpression, AssertionDef targetDef)
		{
			// A node for a different assertion type throws RuleException before targetDef is
			// touched.
			if (sourceExpression.Name != this.CustomFunctionName)
				throw new RuleException ("Invalid source expression; expected function named '" + this.CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");

			if (sourceExpression.Arguments.Count != _args.Length)
				throw new RuleException (string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

			for (int i = 0; i < sourceExpression.Arguments.Count; ++i)
            {
				string argName = sourceExpression.Arguments.MemberNames[i];
				// Since the count check allows one argument, this branch sets TargetElementPath
				// once; FieldIsValid(name: User.Email) gives "User.Email".
				if (argName == _args[0])
                {
					var nameNode = sourceExpression.Arguments[i];
					targetDef.TargetElementPath = nameNode.ToTrimmedString();
				}
				else
					throw new RuleException ("Unexpected argument named '" + argName + "'");
			}

			// Reached only after every check passes; it replaces any earlier expected value with
			// bool.TrueString, "True".
			targetDef.ExpectedValue = bool.TrueString;
		}

		static readonly string _functionName = AssertionType.FieldIsValid.ToString ();
		static readonly string[] _args = new string[] {"name"};
	}
}
