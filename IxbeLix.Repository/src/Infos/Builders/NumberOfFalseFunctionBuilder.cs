/*
 * Builds an Integer-typed function node over any number of arguments, including none. Each
 * argument is built in the caller's schema context and stored in source order as the eval returned
 * by VerifyCanCastToBool. It shares the shape of the none-are builders, but its result type is
 * Integer instead of Boolean.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value..,  Integer> 

	internal sealed class NumberOfFalseFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("be904284-b3f1-46d6-9571-227c279206ce");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // A count value of 0 and the loop below mean that an empty call adds nothing. The node
            // is then built with an empty argument list.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 0);

            var result = engine.NewInfo<FunctionEvalInfo>();

            int argCount = sourceFunction.Arguments.Count;
            for (int index = 0; index < argCount; index++)
            {
                // Each argument is built and checked in turn. The eval stored is
                // VerifyCanCastToBool's return value, not the one built from the source node.
                result.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine, engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index])));
            }

            result.FunctionId = NumberOfFalseFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result is Integer-typed while every argument has passed the bool check, so each
            // argument is checked as a bool even though the result is a number.
            result.ResultDataType = engine.DataTypes.Integer;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
