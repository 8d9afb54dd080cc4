/*
 * Builds the not-equal operator for two spellings, "<>" and "!=". Each is compared ordinally and
 * case-insensitively against the operator node's syntax. For either spelling, left and right are
 * built in the same schema context and checked for equality-comparison support. The engine is then
 * asked for an operator node with a Boolean result, this builder's FunctionId and the spelling
 * actually written. Any other syntax raises a BuildException that names the unexpected expression.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value, Value>

	internal sealed class NotEqualToFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("48ba0398-751e-4220-90ae-a512975d0274");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The syntax is read through As<OperatorNode>() before any assertion runs. The
			// spelling is chosen first, and Assert_OperatorNode runs only inside the branch that
			// matched.
			string sourceSyntax = sourceNode.As<OperatorNode>().Syntax;
			// For a source written as "a <> b", this branch is taken. The two branches differ only
			// in the spelling they test, so a change to one must be copied to the other.
			if (FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(sourceSyntax, "<>") == 0)
			{
				OperatorNode sourceOperator = sourceNode.Assert_OperatorNode(engine, this);

				EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.LeftNode);
				EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.RightNode);
				engine.EnsureEvalTypesSupportEqualityComparison(left, right);

				// sourceOperator.Syntax is passed on, so the node records "<>" here and "!=" in
				// the branch below, even though both carry the same FunctionId.
				return engine.GetOrCreateEvalToOperatorEvalInfo(NotEqualToFunctionBuilder.FunctionId, sourceOperator.Syntax, engine.DataTypes.Boolean, left, right);
			}

			if (FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(sourceSyntax, "!=") == 0)
			{
				OperatorNode sourceOperator = sourceNode.Assert_OperatorNode(engine, this);

				EvalInfo left = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.LeftNode);
				EvalInfo right = engine.BuildEvalInfo(taskFrame, schemaContext, sourceOperator.RightNode);
				engine.EnsureEvalTypesSupportEqualityComparison(left, right);

				return engine.GetOrCreateEvalToOperatorEvalInfo(NotEqualToFunctionBuilder.FunctionId, sourceOperator.Syntax, engine.DataTypes.Boolean, left, right);
			}

			// Reached only when the syntax matches neither spelling, for example a node whose
			// syntax is "=".
			throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedExpressionSyntax(sourceNode.ToString()));
		}
	}
	
	//--------------------------------------------------------------------------------------------------------------
}
