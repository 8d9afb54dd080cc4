/*
 * Creates guid literal eval infos only through the static helpers, because Build rejects guid
 * literals written in an expression. The helpers pass this builder's id, the guid's text, the Guid
 * data type and an initializer that stores the value to the engine's get-or-create call.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
    internal sealed class LiteralGuidFunctionBuilder : IFunctionBuilder
    {
        public static readonly Guid FunctionId = new Guid("C8FED166-1DA9-4782-BB63-F3C6B877744F");

        #region IFunctionBuilder Members

        public TargetPlatform TargetPlatforms
        {
            get { return TargetPlatform.AllPlatforms; }
        }

        public static LiteralGuidEvalInfo BuildEvalToLiteralGuid(BuildEngine engine, Guid guidValue)
        {
            Action<LiteralGuidEvalInfo> initializer = info => { info.GuidValue = guidValue; };
            return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, guidValue.ToString(), engine.DataTypes.Guid, "LiteralGuid", initializer);
        }

        /// <summary>
        /// Gives callers a Guid.Empty literal without parsing one from an expression.
        /// </summary>
        public static EvalInfo BuildEvalToLiteralEmptyGuid(BuildEngine engine)
        {
            return BuildEvalToLiteralGuid(engine, Guid.Empty);
        }

        public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
        {
            // Build throws for every node, so a guid literal in source text always fails to build.
            throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Guid literals are not supported"));
        }

        #endregion
    }
}
