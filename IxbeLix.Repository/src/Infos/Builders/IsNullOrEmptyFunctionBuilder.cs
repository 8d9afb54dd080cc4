/*
 * Builds the single-argument null-or-empty test. The argument is built in the caller's schema
 * context and becomes the only argument of a FunctionEvalInfo with a Boolean result type. Its
 * shape matches the null and not-null-or-empty builders and differs only in FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value,  Boolean> 

	internal sealed class IsNullOrEmptyFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("a077f49c-2e2c-4f99-9ef7-d41425c6ad61");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Arguments[0] is read immediately after, so this call must admit exactly one
            // argument.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();
            result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

            // FunctionId is the only thing that tells this node apart from the otherwise identical
            // null-test nodes.
            result.FunctionId = IsNullOrEmptyFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            result.ResultDataType = engine.DataTypes.Boolean;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
