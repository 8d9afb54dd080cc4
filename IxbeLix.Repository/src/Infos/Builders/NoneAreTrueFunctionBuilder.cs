/*
 * Builds a Boolean function node over zero or more arguments. Each argument is built in the
 * caller's schema context and sent through VerifyCanCastToBool before it is stored, in source
 * order. It has the same structure as the none-are-false builder and differs only in FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value..,  Boolean> 

	internal sealed class NoneAreTrueFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("e9fb7a2f-3d8d-4eb2-9f5c-41e7998b0228");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // The count value 0 and the bounded loop below allow an empty call. With no arguments,
            // the node's argument list simply stays empty.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 0);

            var result = engine.NewInfo<FunctionEvalInfo>();

            int argCount = sourceFunction.Arguments.Count;
            for (int index = 0; index < argCount; index++)
            {
                // Each argument is built and checked before the next one is built. What is stored
                // is the eval returned by VerifyCanCastToBool.
                result.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine, engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index])));
            }

            result.FunctionId = NoneAreTrueFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result stays Boolean for every argument count, including zero.
            result.ResultDataType = engine.DataTypes.Boolean;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
