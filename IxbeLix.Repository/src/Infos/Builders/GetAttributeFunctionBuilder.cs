using System;
using Microsoft.CSharp;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetAttribute</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Obtains the value of an rule application attribute.
	/// </para>
	/// <para>
	/// Accepts either one or two arguments. The first argument is the name of the <c>Rule Application</c>
	/// attribute. The second argument is an optionally element reference to which the attribute
	/// is bound.
	/// </para>
	/// </example>
	internal sealed class GetAttributeFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("2eeb24fd-9f3d-4b52-a44c-bacf9311cb82");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame,  EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// One or two arguments; index 0 is always present after this check.
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 1, 2);
			ExpressionNode contextExpression = null;
			ExpressionNode attributeNameFunction = fn.Arguments[0];
			if (fn.Arguments.Count == 2)
				contextExpression = fn.Arguments[1];

			// The name must be known at build time because it is resolved while building, not at
			// evaluation.
			if (! attributeNameFunction.IsLiteral)
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Attribute name can not be anything other than a string literal"));
			}
			// The cast is valid only because IsLiteral was checked above.
			string attributeNameArg = ((LiteralNode) attributeNameFunction).LiteralStringValue;
			return BuildEvalToGetAttribute(engine, taskFrame, schemaContext, attributeNameArg, contextExpression);
		}

		/// <summary>
		/// Builds an <see cref="EvalInfo"/> instance which supports evaluating an attribute from the <see cref="RuleAppInfo"/>.
		/// </summary>
		/// <param name="engine">Build engine instance</param>
		/// <param name="taskFrame">Build task frame instance</param>
		/// <param name="schemaContext">Schema context instance</param>
		/// <param name="attributeName">Attribute name</param>
		/// <param name="contextExpression">Context expression specifying the authored element reference to get the attribute from, or null to use the <see cref="RuleAppInfo"/> itself.</param>
		/// <returns>The built <see cref="EvalInfo"/> instance.</returns>
		/// <exception cref="IxbeLix.Repository.Infos.BuildException">Thrown when an exception is encountered during build.</exception>
		internal static EvalInfo BuildEvalToGetAttribute(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, string attributeName, ExpressionNode contextExpression)
		{
			// With no context argument the attribute is read from the current schema context
			// instead, falling back to the rule application's.
			EvalInfo targetContext;
			if (contextExpression != null)
				targetContext = engine.BuildEvalInfo_SkipCheckForAuthoredAccess(taskFrame, schemaContext, contextExpression);
			else
				targetContext = engine.BuildEvalToSchemaContext(schemaContext);

			return engine.BuildEvalToUserAttribute(targetContext, attributeName);
		}
	}
}
