/*
 * Builds eval infos for boolean literals through the engine's get-or-create call. Each call passes
 * this builder's id, the value's text ("True" or "False"), the Boolean data type and an
 * initializer that stores the value. The static True and False helpers let other builders obtain
 * these literals without a parse node.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralBooleanFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("EFAD7A33-BF6D-4f63-A35C-C09C32539472");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // The cast requires a LiteralBoolean node; any other node throws InvalidCastException.
            LiteralBoolean literalValueNode = (LiteralBoolean)sourceNode;

            return BuildEvalToLiteralBool(engine, literalValueNode.BooleanValue);
        }

        private static LiteralBooleanEvalInfo BuildEvalToLiteralBool(BuildEngine engine, bool booleanValue)
        {
            Action<LiteralBooleanEvalInfo> initializer = info => { info.BooleanValue = booleanValue; };
            // bool.ToString() yields "True" or "False", and that text is what this call receives
            // for the literal.
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, booleanValue.ToString(), engine.DataTypes.Boolean, "LiteralBoolean", initializer);
        }

        public static EvalInfo BuildEvalToLiteralBooleanTrue(BuildEngine engine)
        {
            return BuildEvalToLiteralBool(engine, true);
        }

        public static EvalInfo BuildEvalToLiteralBooleanFalse(BuildEngine engine)
        {
            return BuildEvalToLiteralBool(engine, false);
        }

        #endregion
    }
}
