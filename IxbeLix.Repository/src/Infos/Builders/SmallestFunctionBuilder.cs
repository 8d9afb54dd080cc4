/*
 * Builds a function node over one or more arguments. Each argument is built in the caller's schema
 * context, in source order, and the list is checked together for scalar-comparison support. The
 * node takes its result type from the first argument. It mirrors the Largest builder apart from
 * FunctionId.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;

	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	//EvalType: <Value..,  Value> 

	internal sealed class SmallestFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("3bb4c9c9-4035-4c4c-8b23-f68ca7f168f5");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Only one count value is given. Arguments[0] is read after the loop, so the call
            // relies on at least one argument.
            FunctionNode sourceFunction = sourceNode.Assert_FunctionNode(engine, this, 1);

            var result = engine.NewInfo<FunctionEvalInfo>();

            int argCount = sourceFunction.Arguments.Count;
            for (int index = 0; index < argCount; index++)
            {
                result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Arguments[index]));
            }

            // The whole argument list is checked once, after the loop has built every argument.
            engine.EnsureEvalTypesSupportScalarComparison(result.Arguments);
            result.FunctionId = SmallestFunctionBuilder.FunctionId;
            result.FunctionSyntax = sourceFunction.Name;
            // The type comes from the first argument alone. For arguments typed Number then
            // Integer, the node is typed Number.
            result.ResultDataType = result.Arguments[0].ResultDataType;

            return result;
        }

        //----------------------------------------------------------------------------------

    }

    //--------------------------------------------------------------------------------------------------------------
}
