/*
 * Builds the two context-switching functions _inward and _outward, both available on every
 * platform. _inward needs two arguments. It builds the first in the current context, opens an
 * inner context from that result, builds the second argument inside it, and hands both to
 * ContextFunctionBuilder. _outward takes one argument and passes the unbuilt node to
 * OuterContextFunctionBuilder, which does the building.
 */
using System;
using ExpressionNode =
	IxbeLix.Repository.Expressions.ExpressionNode;
using FunctionNode =
	IxbeLix.Repository.Expressions.FunctionNode;
using FieldNode =
	IxbeLix.Repository.Expressions.FieldNode;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class _inwardFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("8b7da11b-a258-4f14-bb55-9338d2f98156");
		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			// This must be built first: BeginInnerContext needs its result, and the second
			// argument is resolved against that inner context instead of the caller's.
			EvalInfo fieldEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]);

			EvalSchemaContext innerContext = schemaContext.BeginInnerContext(fieldEvalInfo);
			EvalInfo calcEvalInfo = engine.BuildEvalInfo(taskFrame, innerContext, node.Arguments[1]);

			// The name passed is the fixed text "_inward", not node.Name.
			return ContextFunctionBuilder.BuildEvalToContextValueEvalInfo(
					engine,
					fieldEvalInfo,
					calcEvalInfo,
					"_inward",
					FunctionId);
		}
	}

	internal sealed class _outwardFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0078b714-880b-4775-b7fc-4e6a3d6b5ca3");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 1, 1);
			// The raw argument node is passed on unbuilt, together with the caller's
			// schemaContext, so no EvalInfo is made for it here.
			return OuterContextFunctionBuilder.BuildEvalToEvaluateInOuterContext(engine, taskFrame, node.Name, schemaContext, node.Arguments[0]);
		}
	}
}
