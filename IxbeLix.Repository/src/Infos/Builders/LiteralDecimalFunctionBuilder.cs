/*
 * Builds eval infos for decimal literals through the engine's get-or-create call. It passes this
 * builder's id, the value's text, the Decimal data type and an initializer that stores the value.
 * The public static helper lets other builders create decimal literals directly.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralDecimalFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("FE537BDD-559E-42c5-868A-25D21F5DFA0F");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            LiteralDecimal literalValueNode = (LiteralDecimal)sourceNode;

            return BuildEvalToLiteralDecimal(engine, literalValueNode.DecimalValue);
        }

        public static LiteralDecimalEvalInfo BuildEvalToLiteralDecimal(BuildEngine engine, decimal literalDecimal)
        {
            Action<LiteralDecimalEvalInfo> initializer = info => { info.DecimalValue = literalDecimal; };

            // decimal.ToString() keeps trailing zeros, so 1.50m gives the text "1.50" and 1.5m
            // gives "1.5". Equal values can therefore be passed with different text.
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, literalDecimal.ToString(), engine.DataTypes.Decimal, "LiteralDecimal", initializer);
        }

        #endregion
    }
}
