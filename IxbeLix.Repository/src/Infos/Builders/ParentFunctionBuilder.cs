/*
 * Builds the parent-access function, which is limited to one target platform. If the function node
 * has no Context expression, the active schema context is asked for an eval to its logical parent.
 * If it has one, that expression is built and two shapes are accepted. A value-info result leads
 * to its tail container eval, wrapped with the value's logical parent when that parent is itself a
 * ValueInfo. A container-typed result that has a parent container field leads to a context-value
 * node that reads that field. Any other shape, and a failed logical-parent lookup, raises a
 * BuildException saying the parent context is not accessible.
 */
namespace IxbeLix.Repository.Infos.Builders
{
	using System;
	using IxbeLix.Repository.Expressions;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Platforms;

	//--------------------------------------------------------------------------------------------------------------

	internal sealed class ParentFunctionBuilder : IFunctionBuilder
	{
        public static readonly Guid FunctionId = new Guid("b782e4d2-46eb-4566-932d-bba3129e8ef6");

		/// <summary>
		/// Offered only on the IxbeLix platform.
		/// </summary>
		public TargetPlatform TargetPlatforms => TargetPlatform.IxbeLix;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			return BuildEvalToParentFunction(engine, taskFrame, schemaContext, sourceNode);
		}

		public static EvalInfo BuildEvalToParentFunction(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// A null Context selects the path that relies on the active schema context alone.
			FunctionNode sourceFunction = sourceNode as FunctionNode;
			if (sourceFunction.Context == null)
			{
				return BuildEvalToParentWithNoContext(engine, schemaContext);
			}

            var result = engine.BuildEvalInfo(taskFrame, schemaContext, sourceFunction.Context);
            if (result.ResultContext.IsValueInfo)
            {
                ValueInfo dataType = result.ResultContext.ToValueInfo();
                // Built before the parent check because both outcomes need it: it is either the
                // context of the parent-value node or the value returned as is.
                EvalInfo container = result.GetEvalToTailContainerContext(engine);
                if (dataType.LogicalParentContainer is ValueInfo)
                {
                    ValueInfo parentMetadata = (ValueInfo)dataType.LogicalParentContainer;
                    // The parent ValueInfo becomes the field read from the tail container, through
                    // the engine's context-value builder.
                    return engine.BuildEvalToContextValueEvalInfo(container, engine.BuildEvalToValueInfo(parentMetadata));
                }

                // When the logical parent is not a ValueInfo, the tail container eval itself is
                // returned as the parent.
                return container;
            }
            else if (result.ResultDataType as ContainerInfo != null)
            {
                // Reached only for non-value result contexts whose data type is a ContainerInfo.
                // Without a ParentContainerFieldInfo, control falls through to the exception.
                ContainerInfo container = (ContainerInfo)result.ResultDataType;
                if (container.ParentContainerFieldInfo != null)
                {
                    // The built context expression itself is the context, and the parent field is
                    // the value read from it.
                    return engine.BuildEvalToContextValueEvalInfo(result, engine.BuildEvalToValueInfo(container.ParentContainerFieldInfo));
                }
            }

            // Reached for a container with no parent field, and for results that are neither value
            // infos nor containers.
            throw new BuildException(AuthoringErrorMessages.Factory.ParentContextIsNotAccessable());
		}

		private static EvalInfo BuildEvalToParentWithNoContext(BuildEngine engine, EvalSchemaContext schemaContext)
		{
            EvalInfo result;
            // Failure comes back through the return value and is turned into the same exception
            // that the context path raises.
            if (schemaContext.ActiveContext.TryBuildEvalToLogicalParent(engine, out result))
            {
                return result;
            }

            throw new BuildException(AuthoringErrorMessages.Factory.ParentContextIsNotAccessable());
        }
    }

	//--------------------------------------------------------------------------------------------------------------
}
