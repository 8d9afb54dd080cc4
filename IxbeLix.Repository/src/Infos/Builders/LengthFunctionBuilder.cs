/*
 * Accepts a call spelled Length or Len and builds it from one argument into an Integer-typed
 * FunctionEvalInfo. Both spellings produce the same FunctionId, and FunctionSyntax keeps the
 * spelling actually used.
 */
using System;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LengthFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("83b8ed3e-c7b2-4b01-95e9-86422a9a1432");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			// The direct cast runs before any Assert check. A node that is not a FunctionNode
			// therefore throws InvalidCastException here rather than a BuildException.
			var name = ((IxbeLix.Repository.Expressions.FunctionNode)sourceNode).Name;

			// A Compare result of 0 means the utility's comparer treats the two names as equal.
			if(FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(name, "Length") == 0)
			{
				var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

				var result = engine.NewInfo<FunctionEvalInfo>();
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
				result.FunctionId = FunctionId;
				result.FunctionSyntax = functionNode.Name;
				result.ResultDataType = engine.DataTypes.Integer;

				return result;
			}

			// The steps match the Length branch exactly; only the accepted name differs.
			if(FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(name, "Len") == 0)
			{
				var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

				var result = engine.NewInfo<FunctionEvalInfo>();
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
				result.FunctionId = FunctionId;
				result.FunctionSyntax = functionNode.Name;
				result.ResultDataType = engine.DataTypes.Integer;

				return result;
			}

			// Any name that neither comparison accepts, such as "Lengths", ends here with an
			// unexpected-syntax BuildException built from the node's text.
			throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedExpressionSyntax(sourceNode.ToString()));
		}
	}
}
