/*
 * Builds the single-argument null test. The argument is built in the caller's schema context and
 * stored as the only entry of a FunctionEvalInfo with a Boolean result type. No type check is
 * applied to the argument here.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value,  Boolean> 

	internal sealed class IsNullFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("13096c40-7d55-41ed-b7d3-8f043f2cd9db");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The next line indexes Arguments[0] directly, so this call must let through only
			// calls with exactly one argument.
			FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

			result.FunctionId = IsNullFunctionBuilder.FunctionId;
			result.FunctionSyntax = sourceFunction.Name;
			// The result type is fixed to Boolean and is not taken from the argument, unlike the
			// Largest and Smallest builders.
			result.ResultDataType = engine.DataTypes.Boolean;

			return result;
		}

		//----------------------------------------------------------------------------------

	}

	//--------------------------------------------------------------------------------------------------------------
}
