/*
 * Builds an aggregate eval info with three arguments in order: an index finder from
 * GetMemberByIndexFunctionBuilder, a value expression built against the found member, and a
 * default whose type must reconcile with that value's type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Gets the value or field required at a specific index in a collection.
	/// </summary>
	internal sealed class GetMemberValueByIndexFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("23635e22-0a93-493d-a428-9ed309002094");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// The call takes four to six arguments: collection, match filter, value, default, then
			// an optional sort and direction, which stay null when absent and are passed on as
			// null.
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 4, maxArgs: 6);
			var collectionRefNode = functionNode.Arguments[0];
			var collectionMatchRefNode = functionNode.Arguments[1];
			var valueComparisonNode = functionNode.Arguments[2];
			var defaultValueNode = functionNode.Arguments[3];
			var sortRefNode = functionNode.Arguments.Count > 4 ? functionNode.Arguments[4] : null;
			var directionNode = functionNode.Arguments.Count > 5 ? functionNode.Arguments[5] : null;

			var result = engine.NewInfo<AggregateFunctionEvalInfo>();
			result.FunctionSyntax = "GetMemberValueByIndex";
			// The id comes from GetMemberValueFunctionBuilder, not this class's own FunctionId,
			// while FunctionSyntax names GetMemberValueByIndex.
			result.FunctionId = GetMemberValueFunctionBuilder.FunctionId;
			var indexFinder = GetMemberByIndexFunctionBuilder.BuildEvalToGetMemberByIndex(engine, taskFrame, schemaContext,
				collectionRefNode, collectionMatchRefNode, sortRefNode, directionNode, nullIfNoMember: true);
			result.Arguments.Add(indexFinder);
			// Only the value expression sees the context whose active item is the finder; the
			// default at the next step is built in the outer context.
			var targetMemberEvalSchemaContext = schemaContext.ChangeActiveContext(indexFinder);
			var memberValueEvalInfo = engine.BuildEvalInfo(taskFrame, targetMemberEvalSchemaContext, valueComparisonNode);
			result.Arguments.Add(memberValueEvalInfo);
			var defaultEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, defaultValueNode);
			DataTypeInfo resultDataType;
			if (!EvalInfo.TryReconcileMultiplePotentialResultDataTypes(engine, memberValueEvalInfo.ResultDataType, defaultEvalInfo.ResultDataType, out resultDataType))
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("GetMemberValueByIndex() only supports returning default values which are compatible with the result value"));
			}
			result.Arguments.Add(defaultEvalInfo);
			result.ResultDataType = resultDataType;
			return result;
		}
	}
}
