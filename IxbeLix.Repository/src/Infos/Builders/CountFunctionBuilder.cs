/*
 * Builds the Count aggregate, an integer node whose single argument is the collection built from
 * the function's first argument. BuildEvalToCount is also called directly by
 * ChildEntityExistsFunctionBuilder to produce its count-greater-than-zero tests.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class CountFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("104c0d9f-4006-44a6-bdd9-78605e8ed724");

        #region IFunctionalBuilder Members...

        public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            var functionNode = sourceNode.Assert_FunctionNode(engine, this, 1, 2);

            var collectionEvalInfo = FunctionBuilderArgUtility.MakeCollectionEvalInfo(
                engine, taskFrame, schemaContext, 0, -1, 1, functionNode.Arguments);

            return BuildEvalToCount(engine, schemaContext, collectionEvalInfo);
        }

        #endregion

        /// <summary>
        /// Stores the checked collection's inner node as the one argument; the result type is
        /// Integer whatever the member type is.
        /// </summary>
        public static EvalInfo BuildEvalToCount(BuildEngine engine, EvalSchemaContext schemaContext, CheckedEvalToCollection collectionEvalInfo)
        {
            var aggregateFunctionEvalInfo = engine.NewInfo<AggregateFunctionEvalInfo>();
            aggregateFunctionEvalInfo.FunctionId = FunctionId;
            aggregateFunctionEvalInfo.FunctionSyntax = "Count";
            aggregateFunctionEvalInfo.ResultDataType = engine.DataTypes.Integer;

            aggregateFunctionEvalInfo.Arguments.Add(collectionEvalInfo.InnerEvalInfo);

            return aggregateFunctionEvalInfo;
        }
    }
}
