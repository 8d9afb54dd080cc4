using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetEntityName</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns the entity name value for a specified element.
	/// </para>
	/// <para>Accepts zero or one arguments. When zero arguments are provided, 
	/// the authored entity container is searched starting from the current context input element.
	/// When one argument is provided, the authored entity container is evaluated from the 
	/// argument element reference.</para>
	/// <para>If the element evaluation fails, an exception is raised and the expression is halted.</para>
	/// </example>
	internal sealed class GetEntityNameFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("690feadb-1e68-4da3-a938-95d282e0e848");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this,0,1);
			ExpressionNode contextExpression = null;
			if (fn.Arguments.Count == 1)
				contextExpression = fn.Arguments[0];

			EvalInfo evalToTarget;
			if (contextExpression != null)
				evalToTarget = engine.BuildEvalInfo_SkipCheckForAuthoredAccess(taskFrame, schemaContext, contextExpression);
			else
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);

			// Stays null if the target is neither a container nor a value.
			ContainerInfo ci = null;
			if (evalToTarget.ResultDataType is ContainerInfo)
			{
				ci = evalToTarget.ResultDataType.ToContainerInfo();
			}
			else if(evalToTarget.ResultContext.IsValueInfo)
			{
				ci = evalToTarget.ResultContext.ToValueInfo().ParentContainer;
			}

			// The helper reads members of ci without a null check, so it is only called when ci is set
			// and the null case above reaches the build error below.
			if (ci != null)
				ci = GetEntityIdFunctionBuilder.EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, ci);
			if (ci != null)
			{
				// The entity name is fixed at build time and emitted as a string literal, so no
				// lookup happens during evaluation.
				return LiteralStringFunctionBuilder.BuildEvalToLiteralString(engine, ci.Name);
			}
			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveToElementSupportingEntityNameAttribute());
		}

		/// <summary>
		/// Resolves a context element reference to an authored entity container reference.
		/// </summary>
		/// <param name="engine">Build engine instance</param>
		/// <param name="containerInfo">Context container info</param>
		/// <returns>Resolved container info, or null if none is reachable.</returns>
		internal static ContainerInfo ResolveContainerToAuthoredEntityContainer(BuildEngine engine, ContainerInfo containerInfo)
		{
			if (containerInfo.IsAuthoredEntity)
				return containerInfo;
			if (containerInfo.ParentContainerFieldInfo != null)
			{
				return ResolveContainerToAuthoredEntityContainer(engine, containerInfo.ParentContainerFieldInfo.DataType.ToContainerInfo());
			}
			if (containerInfo is ContextContainerInfo)
			{
				ContextContainerInfo cci = (ContextContainerInfo)containerInfo;
				if (cci.ContextChildContainerFieldInfo != null)
				{
					return ResolveContainerToAuthoredEntityContainer(engine, cci.ContextChildContainerFieldInfo.DataType.ToContainerInfo());
				}
			}
			return null;
		}
	}
}
