/*
 * Builds an Integer-typed function node over zero or more arguments. Each argument is built in the
 * caller's schema context and passed through VerifyCanCastToBool, and the returned eval is stored
 * in source order. It mirrors the number-of-false builder apart from FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value..,  Integer> 

	internal sealed class NumberOfTrueFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("e4c44fc9-8d4d-4a68-84fe-366dee8ead5a");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The count value 0 and the loop bound below let a call with no arguments build a node
			// with an empty argument list.
			FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 0);

			var result = engine.NewInfo<FunctionEvalInfo>();

			int argCount = sourceFunction.Arguments.Count;
			for (int index = 0; index < argCount; index++)
			{
				// Arguments are built and checked one after another, and the entry stored is the
				// eval that VerifyCanCastToBool returns.
				result.Arguments.Add(FunctionBuilderArgUtility.VerifyCanCastToBool(engine, engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index])));
			}

			result.FunctionId = NumberOfTrueFunctionBuilder.FunctionId;
			result.FunctionSyntax = sourceFunction.Name;
			// The result type is Integer, while each argument has passed the bool check.
			result.ResultDataType = engine.DataTypes.Integer;

			return result;
		}

		//----------------------------------------------------------------------------------

	}

	//--------------------------------------------------------------------------------------------------------------
}
