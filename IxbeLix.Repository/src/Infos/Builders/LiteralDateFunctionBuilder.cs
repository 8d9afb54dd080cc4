/*
 * Builds the eval info for a date literal node through the engine's get-or-create call. It passes
 * this builder's id, the value's ToString() text, the Date data type and an initializer that
 * stores the node's DateValue.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralDateFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("5F63E240-B43F-4c86-BD79-8A245EBA6E43");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            LiteralDate literalValueNode = (LiteralDate)sourceNode;

            // The lambda captures the node, and it reads DateValue when the initializer runs.
            Action<LiteralDateEvalInfo> initializer = info => { info.DateValue = literalValueNode.DateValue; };
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, literalValueNode.DateValue.ToString(), engine.DataTypes.Date, "LiteralDate", initializer);
        }

        #endregion
    }
}
