using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetEntityId</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns the entity identifier value for a specified element. If the specified element does not support
	/// an entity identifier, the value <b>null</b> (not <c>IsNull</c>) is returned. 
	/// </para>
	/// <para>Accepts zero or one argument. The optional argument must resolve to an element within an
	/// <c>Entity</c>. When no argument is provided the context input element is used.</para>
	/// <para>If the element supports an entity identifier, but it is not set, the result will be null, not <c>IsNull</c>.</para>
	/// </example>
	internal sealed class GetEntityIdFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("b84d84b7-2b82-4e21-b184-2a07c683a252");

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

			// This walk is done only to reject targets with no authored entity above them; the
			// container found is not used afterwards.
			ContainerInfo ci = EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, evalToTarget);
			if (ci == null)
				throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveToElementSupportingEntityIdAttribute());
			
			// The id itself is read from the element at evaluation time, so only the element
			// reference is passed on.
			EvalInfo evalToTargetElementReference = engine.BuildEvalToElement(evalToTarget);
			
			FunctionEvalInfo fnectx = engine.NewInfo<FunctionEvalInfo>();
			fnectx.Arguments.Add(evalToTargetElementReference);
			fnectx.FunctionId = FunctionId;
			fnectx.FunctionSyntax = "GetEntityId";
			fnectx.ResultDataType = engine.DataTypes.String;
			return fnectx;
		}
		
		/// <summary>
		/// Ensures the schema reference traverses through an authored entity container.
		/// </summary>
		/// <param name="engine">Build engine instance</param>
		/// <param name="evalToTarget"><see cref="EvalInfo"/> instance which evaluates to the schema reference</param>
		/// <returns>The <see cref="ContainerInfo"/> instance which is an authored entity container, or null if none is reachable.</returns>
		internal static ContainerInfo EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(BuildEngine engine, EvalInfo evalToTarget)
		{
			// A container target is walked directly; a single value starts from its parent
			// container.
			if (evalToTarget.ResultDataType is ContainerInfo)
			{
				return EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, evalToTarget.ResultDataType.ToContainerInfo());
			}
			else if (evalToTarget.ResultContext.IsValueInfo && ! evalToTarget.ResultDataType.IsCollection)
			{
				return EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, evalToTarget.ResultContext.ToValueInfo().ParentContainer);
			}
			return null;
		}

		/// <summary>
		/// Walks upward until an authored entity is found: first through the parent container
		/// field, then, for a context container, through its child container field. It returns null
		/// when neither link exists.
		/// </summary>
		internal static ContainerInfo EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(BuildEngine engine, ContainerInfo containerInfo)
		{
			if (containerInfo.IsAuthoredEntity)
				return containerInfo;
			if (containerInfo.ParentContainerFieldInfo != null)
			{
				return EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, containerInfo.ParentContainerFieldInfo.DataType.ToContainerInfo());
			}
			if (containerInfo is ContextContainerInfo)
			{
				ContextContainerInfo cci = (ContextContainerInfo)containerInfo;
				if (cci.ContextChildContainerFieldInfo != null)
				{
					return EnsureSchemaReferenceCanGetToAnAuthoredEntityContainer(engine, cci.ContextChildContainerFieldInfo.DataType.ToContainerInfo());
				}
			}
			return null;
		}
	}
}
