using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Returns a value list built out of a subset of values from a specified collection
	/// </summary>
	internal sealed class ToListFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0aa464a2-649c-467a-a9ea-23a8913ceb23");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Two or three arguments: the collection member reference, the starting value
			// expression, and an optional maximum count.
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs:3);
			
			var result = engine.NewInfo<AggregateFunctionEvalInfo>();
			const int startWithArgIndex = 1;
			const int maxCountArgIndex = 2;

			// Unlike Max, Min and Sum, the third index is -1 here, so this function reads no
			// argument at index 2.
			CheckedEvalToCollection checkedCollectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(engine, taskFrame, schemaContext,
				 0, -1, -1, functionNode.Arguments);
			EvalSchemaContext subContext = FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, checkedCollectionEvalInfo);
			result.Arguments.Add(checkedCollectionEvalInfo.InnerEvalInfo);
			result.Arguments.Add(engine.BuildEvalInfo(taskFrame, subContext, functionNode.Arguments[startWithArgIndex]));
			// The maximum count is added only when supplied, so the result holds either two or
			// three arguments, and whatever reads it must check the count.
			if (functionNode.Arguments.Count > maxCountArgIndex)
			{
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, subContext, functionNode.Arguments[maxCountArgIndex]));
			}

			result.FunctionId = FunctionId;
			result.FunctionSyntax = functionNode.Name;
			// The result is always a value list, whatever the element type.
			result.ResultDataType = engine.DataTypes.ValueList;
			return result;
		}
	}
}
