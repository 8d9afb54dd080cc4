/*
 * Resolves a field reference, with or without a context expression in front, into an eval info.
 * Without a prefix, the name is looked up in the current schema context. With a prefix, the prefix
 * is built and must support local child name resolution; the name is then looked up in it,
 * access-checked and wrapped as a context value. If either lookup fails and an outer context
 * exists, the outer-context builder takes over; otherwise the build fails.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class _fieldNodeFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("ca57f77c-b51f-4250-847e-56d7d44dffac");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FieldNode node = (FieldNode)sourceNode;

			if (node.Context == null)
			{
				if (schemaContext.TryResolveName(engine, taskFrame, node.Name, false, out EvalInfo resolvedEvalInfo))
				{
					return resolvedEvalInfo;
				}
			}
			else
			{
				// do not offer search to outer contexts from here
				// this remains pure.  Outer context searching needs
				// to be optional and handled separately from here on
				EvalInfo evalToContext = engine.BuildEvalInfo(taskFrame, schemaContext, node.Context);

				if (!evalToContext.ResultContext.SupportsLocalChildNameResolution)
				{
					throw new BuildException(AuthoringErrorMessages.Factory.ContextExpressionDoesNotResolveToAValidContainer(node.Context.ToString()));
				}

				if (TryResolveNameLocalToContext(engine, taskFrame, schemaContext, evalToContext, node.Name, out EvalInfo fieldNodeEvalInfo))
				{
					return fieldNodeEvalInfo;
				}
			}


			// outer context may not support local child resolution, but might
			if (schemaContext.HasOuterContext)
			{
				// Both failed lookups, prefixed or not, reach this fallback.
				return OuterContextFunctionBuilder.BuildEvalToEvaluateInOuterContext(engine, taskFrame, schemaContext, sourceNode);
			}

			throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveNameInContext(node.ToTrimmedString(), schemaContext.ActiveContext.ToString(), ""));
		}

		private bool TryResolveNameLocalToContext(BuildEngine buildEngine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, EvalInfo evalToContext, string name, out EvalInfo evalInfo)
		{
			// scope to the evalInfo of the result of the prepended context expression
			if (schemaContext.ChangeActiveContext(evalToContext).TryResolveName(buildEngine, taskFrame, name, true, out EvalInfo fieldEvalInfo))
			{
				EnsureAuthoredAccessIsPermitted(schemaContext, fieldEvalInfo);

				// The result is the wrapper built from both the context eval and the field eval,
				// not the field eval alone.
				evalInfo = ContextFunctionBuilder.BuildEvalToContextValueEvalInfo(buildEngine, evalToContext, fieldEvalInfo);
				return true;

			}

			evalInfo = null;
			return false;
		}

		/// <summary>
		/// Only value eval infos are access-checked; any other kind of resolved eval passes through
		/// with no check.
		/// </summary>
		private void EnsureAuthoredAccessIsPermitted(EvalSchemaContext schemaContext, EvalInfo fieldEvalInfo)
		{
			if (fieldEvalInfo is ValueEvalInfo)
			{
				ValueEvalInfo fieldValueInfo = (ValueEvalInfo)fieldEvalInfo;
				schemaContext.EnsureAuthoredValueAccessPermitted(fieldValueInfo.ValueInfo);
			}
		}
	}
}
