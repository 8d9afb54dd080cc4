/*
 * Builds the expression that yields an element's position inside the collection holding it, or -1.
 * Build turns the optional argument or the schema context into a container, then asks
 * Try_BuildEvalToMemberIndex_FromContainer for an index expression. That method tries the
 * implicit-parent route, then the context-container route, then climbs parent container fields
 * through Try_BuildEvalToMemberIndexThroughContainerField, wrapping each found expression in the
 * context of the field it climbed through. Every route ends in BuildEvalToIndexOf, which guards
 * the IndexOf call with a null test yielding -1; when no route works and the container is not an
 * entity, the result is a literal -1.
 */
using System;
using Microsoft.CSharp;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetIndex</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>Resolves the collection index position of the element.</para>
	/// <para>
	/// Accepts either zero or one argument. The optional argument must resolve to an authored and
	/// scoped element reference. When no argument provided the context input element is used.
	/// </para>
	/// <para>
	/// If the element is not an element of a collection, then -1 is returned.
	/// </para>
	/// </example>
	internal sealed class GetIndexFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("6015e905-65ca-4cf4-a9e8-da94f9893c25");
		
		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame,  EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 0,1);
			ExpressionNode contextExpression = null;
			if (fn.Arguments.Count == 1)
				contextExpression = fn.Arguments[0];

			EvalInfo evalToTarget;
			if (contextExpression != null)
				evalToTarget = engine.BuildEvalInfo(taskFrame, schemaContext, contextExpression);
			else
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);

			CheckedEvalToContainer checkedEvalToContainer;
			// A container result is used as is. A value result is replaced by its tail container
			// context, so a field reference gets the index of the container holding it. Any other
			// result cannot be placed and fails the build.
			if (evalToTarget.ResultDataType.IsContainer)
			{
				checkedEvalToContainer = new CheckedEvalToContainer(evalToTarget);
			}
			else if (evalToTarget.ResultContext.IsValueInfo)
			{
				checkedEvalToContainer = new CheckedEvalToContainer(evalToTarget.GetEvalToTailContainerContext(engine));
			}
			else
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve to an element which supports collection member index"));
			}
			
			EvalInfo evalToMemberIndex;
			// The member-index expression is built relative to the resolved container, so on
			// success it is evaluated within the context that InnerEvalInfo produces.
			if (Try_BuildEvalToMemberIndex_FromContainer(engine, checkedEvalToContainer.ContainerInfo, out evalToMemberIndex))
			{
				return engine.BuildEvalToContextValueEvalInfo(checkedEvalToContainer.InnerEvalInfo, evalToMemberIndex);
			}
			// An entity container has no parent container field, so no route above reaches its
			// collection: IndexOf gets a null array reference and looks in the collection the entity
			// is a member of at run time; the entity itself stands in for the parent null check.
			if (checkedEvalToContainer.ContainerInfo.ValueClass == ValueClass.EntityContainer)
			{
				evalToMemberIndex = BuildEvalToIndexOf(engine, engine.BuildEvalToCurrentContainer(checkedEvalToContainer.ContainerInfo), LiteralNullFunctionBuilder.BuildEvalToLiteralNull(engine), engine.BuildEvalToCurrentContainer(checkedEvalToContainer.ContainerInfo));
				return engine.BuildEvalToContextValueEvalInfo(checkedEvalToContainer.InnerEvalInfo, evalToMemberIndex);
			}
			// No route to a collection was found at build time, so the whole call folds to a
			// constant -1 with no run-time lookup.
			return BuildEvalToLiteralNegative1(engine);
		}
		
		/// <summary>
		/// Matches a collection-member container whose parent container holds a collection value
		/// with the same InfoId as the container's AnchoredParentCollectionField. On any failed
		/// check it returns false with a null out value.
		/// </summary>
		private static bool Try_BuildEvalToMemberIndex_FromUsingImplicitParent(BuildEngine engine, ContainerInfo fromContainerInfo, out EvalInfo evalToMemberIndex)
		{
			ContainerInfo theContainerInfo = fromContainerInfo;
			if (theContainerInfo.IsCollectionMemberContainer && theContainerInfo.ParentContainerFieldInfo != null)
			{
				ContainerInfo objectContainerInfo = theContainerInfo;
				FieldInfo containerReferenceFieldInfo = objectContainerInfo.ParentContainerFieldInfo;
				if (containerReferenceFieldInfo.DataType.IsContainer)
				{
					ValueInfo arrayMemberValue = containerReferenceFieldInfo.DataType.ToContainerInfo().Values.GetByInfoId(objectContainerInfo.AnchoredParentCollectionField.InfoId);
					if (arrayMemberValue != null && arrayMemberValue.IsCollection)
					{
						ValueEvalInfo evalToOuterArrayField = engine.BuildEvalToValueInfo(objectContainerInfo.ParentContainerFieldInfo);
						// The array reference is the collection value read inside the parent
						// field's context; the parent field itself goes to BuildEvalToIndexOf only
						// for its null test.
						ContextValueEvalInfo evalToArrayReference = engine.BuildEvalToContextValueEvalInfo(evalToOuterArrayField, engine.BuildEvalToGetElement(arrayMemberValue));
						ContainerEvalInfo evalToInnerObject = engine.BuildEvalToCurrentContainer(objectContainerInfo);
						evalToMemberIndex = BuildEvalToIndexOf(engine, evalToOuterArrayField, evalToArrayReference, evalToInnerObject);
						return true;
					}
				}
			}
			evalToMemberIndex = null;
			return false;
		}

		/// <summary>
		/// Tries three routes in order and keeps the first that succeeds. The last route recurses
		/// into this method one level up. Example: for container C whose parent field P leads to
		/// container B that matches the implicit-parent route, the result is B's IndexOf expression
		/// wrapped in the context of P. The climb stops at a level whose parent field is null or
		/// not a container.
		/// </summary>
		private static bool Try_BuildEvalToMemberIndex_FromContainer(BuildEngine engine, ContainerInfo fromContainerInfo, out EvalInfo evalToMemberIndex)
		{
			if (Try_BuildEvalToMemberIndex_FromUsingImplicitParent(engine, fromContainerInfo, out evalToMemberIndex))
			{
				return true;
			}

			if (fromContainerInfo is ContextContainerInfo && Try_BuildEvalToMemberIndex_FromContextContainer(engine, (ContextContainerInfo)fromContainerInfo, out evalToMemberIndex))
			{
				return true;
			}
			
			if (Try_BuildEvalToMemberIndexThroughContainerField(engine, fromContainerInfo.ParentContainerFieldInfo, out evalToMemberIndex))
			{
				return true;
			}
			evalToMemberIndex = null;
			return false;
		}

		/// <summary>
		/// Tries the inner field first, then a direct lookup when the context owner is a collection
		/// and both fields are container-typed, and last the outer field. On failure the out value
		/// is null, set by the last through-field attempt.
		/// </summary>
		private static bool Try_BuildEvalToMemberIndex_FromContextContainer(BuildEngine engine, ContextContainerInfo contextContainerInfo, out EvalInfo evalToMemberIndex)
		{
			FieldInfo innerFieldInfo = contextContainerInfo.ContextChildContainerFieldInfo;
			FieldInfo outerFieldInfo = contextContainerInfo.ContextParentContainerFieldInfo;

			if (Try_BuildEvalToMemberIndexThroughContainerField(engine, innerFieldInfo, out evalToMemberIndex))
			{
				return true;
			}
			if (contextContainerInfo.ContextOwner.IsCollection 
				&& outerFieldInfo != null && innerFieldInfo != null 
				&& outerFieldInfo.DataType.IsContainer && innerFieldInfo.DataType.IsContainer)
			{
				ValueEvalInfo evalToOuterArrayField = engine.BuildEvalToValueInfo(outerFieldInfo);
				ContextValueEvalInfo evalToArrayReference = engine.BuildEvalToContextValueEvalInfo(evalToOuterArrayField, engine.BuildEvalToValueInfo(contextContainerInfo.ContextOwner));
				// The element of the owner collection read through the outer field becomes the
				// IndexOf collection argument, and the inner field's value is the member searched
				// for.
				EvalInfo evalToOuterObjectContainer = engine.BuildEvalToElement(evalToArrayReference);
				ValueEvalInfo evalToMemberContainer = engine.BuildEvalToValueInfo(innerFieldInfo);
				evalToMemberIndex = BuildEvalToIndexOf(engine, evalToOuterArrayField, evalToOuterObjectContainer, evalToMemberContainer);
				return true;
			}
			if (Try_BuildEvalToMemberIndexThroughContainerField(engine, outerFieldInfo, out evalToMemberIndex))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Succeeds only for a non-null, container-typed field whose container yields an index. The
		/// found expression is wrapped in the field's context, so it is evaluated inside that
		/// field's value.
		/// </summary>
		private static bool Try_BuildEvalToMemberIndexThroughContainerField(BuildEngine engine, FieldInfo containerFieldInfo, out EvalInfo evalToMemberIndex)
		{
			EvalInfo evalToContainerMemberIndex;
			if (containerFieldInfo != null && containerFieldInfo.DataType.IsContainer 
				&& Try_BuildEvalToMemberIndex_FromContainer(engine, containerFieldInfo.DataType.ToContainerInfo(), out evalToContainerMemberIndex))
			{
				ValueEvalInfo evalToContainerField = engine.BuildEvalToValueInfo(containerFieldInfo);
				evalToMemberIndex = engine.BuildEvalToContextValueEvalInfo(evalToContainerField, evalToContainerMemberIndex);
				return true;
			}
			evalToMemberIndex = null;
			return false;
		}
		
		/// <summary>
		/// evalToParentContainer is only tested for null. IndexOf receives the collection reference
		/// and the member, and yields an Integer.
		/// </summary>
		private static EvalInfo BuildEvalToIndexOf(BuildEngine engine, EvalInfo evalToParentContainer, EvalInfo evalToArrayElementReference, EvalInfo evalToMemberContainer)
		{
			FunctionEvalInfo fnContext = engine.NewInfo<FunctionEvalInfo>();
			fnContext.FunctionId = FunctionIds.IndexOfArrayElementFunction;
			fnContext.FunctionSyntax = "IndexOf";
			fnContext.Arguments.Add(evalToArrayElementReference);
			fnContext.Arguments.Add(evalToMemberContainer);
			fnContext.ResultDataType = engine.DataTypes.Integer;
			
			// Example: when the parent container evaluates to null, the if-then picks -1;
			// otherwise it picks the IndexOf result.
			return engine.BuildEvalToIfThen(engine.BuildEvalToIsNullFunction(evalToParentContainer), BuildEvalToLiteralNegative1(engine), fnContext);
		}

		private static EvalInfo BuildEvalToLiteralNegative1(BuildEngine engine)
		{
			return LiteralIntegerFunctionBuilder.BuildEvalToLiteralInteger(engine, -1);
		}
	}
}
