/*
 * Builds a Boolean-typed function node from one or more arguments. Each argument is built in the
 * same schema context and kept in source order. After all of them are built, the engine checks the
 * whole list together for equality-comparison support, and then the id, the syntax and the Boolean
 * result type are set.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <String,  String> 

	internal sealed class IsMatchFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("65c2e5ba-f113-4af8-b8a2-ea4c819c4619");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Only one count value is passed here, unlike the two-value form used by the
            // single-argument builders. Arguments[0] is read right after, so the call relies on at
            // least one argument being present.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();
            // The first argument is added before the loop and the loop starts at 1. Together they
            // keep every argument at its source position: three arguments land at indexes 0, 1 and
            // 2.
            result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

            int argCount = sourceFunction.Arguments.Count;
            for (int index = 1; index < argCount; index++)
            {
                result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index]));
            }

            // The check runs once over the complete list, after every argument has been built,
            // rather than pair by pair inside the loop.
            engine.EnsureEvalTypesSupportEqualityComparison(result.Arguments);
            result.FunctionId = IsMatchFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            result.ResultDataType = engine.DataTypes.Boolean;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
