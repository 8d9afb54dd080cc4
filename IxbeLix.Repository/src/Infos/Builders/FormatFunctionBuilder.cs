using System;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Builds Format calls from exactly two arguments; unlike most builders here it targets only
	/// the IxbeLix platform.
	/// </summary>
	internal sealed class FormatFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The function identifier associated with this function builder.
		/// </summary>
		public static readonly Guid FunctionId = Guid.Parse("9251bb74-ae8c-4b48-ad5a-c9ba9117b25c");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms => IxbeLix.Repository.Platforms.TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine,
							  BuildTaskFrame taskFrame,
							  EvalSchemaContext schemaContext,
							  IxbeLix.Repository.Expressions.ExpressionNode sourceNode)
		{
			// Exactly two arguments are required, so both indexes below are always valid.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			var result = engine.NewInfo<FunctionEvalInfo>();
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]));
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]));
			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			result.ResultDataType = engine.DataTypes.String;

			return result;
		}
	}
}
