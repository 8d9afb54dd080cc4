/*
 * Builds a function node over one or more arguments. Each argument is built in the caller's schema
 * context, in source order. All of them are then checked together for scalar-comparison support.
 * The node's result type is copied from the first argument.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value..,  Value> 

	internal sealed class LargestFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("98a2524a-6623-49ab-aa0a-7feda3b8a8b4");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Only one count value is passed. The loop can add any number of arguments, but
            // Arguments[0] is read below, so the call needs at least one.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();

            int argCount = sourceFunction.Arguments.Count;
            for (int index = 0; index < argCount; index++)
            {
                result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index]));
            }

            // The whole argument list is checked at once, after the loop has built every argument.
            engine.EnsureEvalTypesSupportScalarComparison(result.Arguments);
            result.FunctionId = LargestFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The result type comes from the first argument only. With arguments typed Integer
            // then Number, the node is typed Integer, whatever the check above accepts.
            result.ResultDataType = result.Arguments[0].ResultDataType;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
