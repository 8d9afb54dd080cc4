/*
 * Builds the evaluation node for the Average aggregate, accepting the name Average or Avg in any
 * letter case. Each branch builds argument 0 into a collection, derives the schema context of one
 * collection member from it, and builds argument 1 in that member context. Field names in the
 * value expression therefore refer to members, not the outer record. The result is an aggregate
 * node with this builder's function id, the name as written, a Decimal result type, and its two
 * arguments in collection-then-value order.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class AverageFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("6b438735-161d-44bc-b9ad-40e6a5241462");

        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionName = ((FunctionNode)sourceNode).Name;
            // Names are compared ordinally ignoring case, so "average" and "AVERAGE" take this
            // branch and "Avg" falls to the next; any other name reaches the exception at the end.
            if (FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(functionName, "Average") == 0)
            {
                var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

                var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

                //For Average expression: First argument is the col name.
                var collectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(engine, taskFrame, schemaContext, 0, -1, 2, functionNode.Arguments);
                // Must follow the collection build: the member context comes from the collection's
                // result, and argument 1 below cannot be resolved without it.
                var memberContext = FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, collectionEvalInfo);

                functionEvalInfo.Arguments.Add(collectionEvalInfo.InnerEvalInfo);

                // Second argument is the expression for the property used in calculating the average
                functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberContext, functionNode.Arguments[1]));
                functionEvalInfo.FunctionId = FunctionId;
                functionEvalInfo.FunctionSyntax = functionNode.Name;
                // Decimal is set whatever the value expression's own type is, so an average of
                // integers is still typed Decimal.
                functionEvalInfo.ResultDataType = engine.DataTypes.Decimal;
                return functionEvalInfo;
            }
            else if (FunctionBuilderArgUtility.OrdinalCaseInsensitiveComparer.Compare(functionName, "Avg") == 0)
            {
                var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2, 3);

                var functionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();

                //For Avg expression: First argument is the col name.
                var collectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(engine, taskFrame, schemaContext, 0, -1, 2, functionNode.Arguments);
                var memberContext = FunctionBuilderArgUtility.GetMemberSchemaContext(schemaContext, collectionEvalInfo);

                functionEvalInfo.Arguments.Add(collectionEvalInfo.InnerEvalInfo);

                // Second argument is the expression for the property used in calculating the average
                functionEvalInfo.Arguments.Add(engine.BuildEvalInfo(taskFrame, memberContext, functionNode.Arguments[1]));
                functionEvalInfo.FunctionId = FunctionId;
                functionEvalInfo.FunctionSyntax = functionNode.Name;
                functionEvalInfo.ResultDataType = engine.DataTypes.Decimal;
                return functionEvalInfo;
            }

            throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedExpressionSyntax(sourceNode.ToString()));
        }
    }
}
