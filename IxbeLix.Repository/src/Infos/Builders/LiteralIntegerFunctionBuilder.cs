/*
 * Builds eval infos for integer literals through the engine's get-or-create call. It passes this
 * builder's id, the value's text, the Integer data type and an initializer that stores the value.
 * The static helper takes a long, so any parsed IntegerValue is accepted; 42 passes the text "42".
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralIntegerFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("E7F56B70-5932-494e-BBBC-E2111C4F6EB2");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            LiteralInteger literalValueNode = (LiteralInteger)sourceNode;

            return BuildEvalToLiteralInteger(engine, literalValueNode.IntegerValue);
        }

        public static EvalInfo BuildEvalToLiteralInteger(BuildEngine engine, long literalValue)
        {
            Action<LiteralIntegerEvalInfo> initializer = info => { info.IntegerValue = literalValue; };
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, literalValue.ToString(), engine.DataTypes.Integer, "LiteralInteger", initializer);
        }

        #endregion
    }
}
