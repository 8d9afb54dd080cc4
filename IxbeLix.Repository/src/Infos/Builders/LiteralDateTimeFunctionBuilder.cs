/*
 * Builds the eval info for a date-time literal node through the engine's get-or-create call. It
 * passes this builder's id, the value's ToString() text, the DateTime data type and an initializer
 * that stores the node's DateTimeValue.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralDateTimeFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("D29E9714-4222-4168-8c8b-2e2fc8bca63f");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            LiteralDateTime literalValueNode = (LiteralDateTime)sourceNode;

            // The lambda captures the node, and it reads DateTimeValue when the initializer runs.
            Action<LiteralDateTimeEvalInfo> initializer = info => { info.DateTimeValue = literalValueNode.DateTimeValue; };
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, literalValueNode.DateTimeValue.ToString(), engine.DataTypes.DateTime, "LiteralDateTime", initializer);
        }

        #endregion
    }
}
