/*
 * Builds the single-argument numeric test, which is limited to one target platform. The argument
 * is built in the caller's schema context and stored as the only entry of a FunctionEvalInfo with
 * a Boolean result type. This builder does not check the argument's type, so whether the argument
 * is numeric is left to whatever evaluates the node.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value,  Boolean> 

	internal sealed class IsNumericFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("5aed77bf-95bb-4cb9-818e-56b4643a9abd");

		/// <summary>
		/// Offered only on the IxbeLix platform, unlike the all-platform null checks.
		/// </summary>
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // The next line indexes Arguments[0], so this call must admit exactly one argument.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();
            result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

            result.FunctionId = IsNumericFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result is Boolean whatever the argument's data type, so a non-numeric argument
            // still yields a Boolean-typed node.
            result.ResultDataType = engine.DataTypes.Boolean;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
