/*
 * Builds the single-argument not-null-or-empty test. The argument is built in the caller's schema
 * context and becomes the only entry of a FunctionEvalInfo with a Boolean result type. Unlike the
 * comparison builders, this builder applies no type check to the argument.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value,  Boolean> 

	internal sealed class IsNotNullOrEmptyFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("441b4155-5390-460f-a93b-1c4a6fa32fb9");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Arguments[0] is read on the next line, so this call must admit exactly one argument.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();
            result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[0]));

            result.FunctionId = IsNotNullOrEmptyFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result type is Boolean whatever the argument's own type is, so it does not
            // depend on what the argument evaluates to.
            result.ResultDataType = engine.DataTypes.Boolean;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
