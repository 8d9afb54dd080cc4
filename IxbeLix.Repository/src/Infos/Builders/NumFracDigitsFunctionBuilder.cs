/*
 * Builds the single-argument fractional-digit-count function for one target platform. The argument
 * is built in the caller's schema context and placed as the only entry of a FunctionEvalInfo with
 * an Integer result type. It matches the digit-count builders apart from FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Number,  Integer> 

	internal sealed class NumFracDigitsFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("8db58a32-c182-438c-b74d-05f78ca96c5d");

		/// <summary>
		/// Offered only on the IxbeLix platform.
		/// </summary>
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // The next line indexes Arguments[0] directly, so this call must let only
            // single-argument calls through.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();
            result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

            result.FunctionId = NumFracDigitsFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result type is fixed at Integer, whatever type the argument evaluates to.
            result.ResultDataType = engine.DataTypes.Integer;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
