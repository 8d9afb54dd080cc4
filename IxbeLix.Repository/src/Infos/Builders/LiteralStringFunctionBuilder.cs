/*
 * Builds evaluations for string literals. Build casts the node to LiteralString, which throws
 * InvalidCastException for any other node kind, then asks the engine to get or create a literal
 * evaluation. That evaluation is keyed by this builder's FunctionId and the literal text and typed
 * as the engine's String data type. The static helpers let other code build string literals,
 * including the empty string, without an expression node.
 */
using System;
using System.Runtime.CompilerServices;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;


namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class LiteralStringFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("85DFB63D-95FC-437B-8ECB-172803627258");

		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var literalStringNode = (LiteralString)sourceNode;
			return BuildEvalToLiteralString(engine, literalStringNode.LiteralStringValue);
		}

		public static LiteralStringEvalInfo BuildEvalToLiteralString(BuildEngine engine, string literalString)
		{
			// The lambda captures literalString and copies it onto the info's StringValue when the
			// engine runs the callback.
			Action<LiteralStringEvalInfo> registrationCallback = (LiteralStringEvalInfo info) => info.StringValue = literalString;
			return engine.GetOrCreateEvalToLiteralEvalInfo(FunctionId, literalString, engine.DataTypes.String, "LiteralString", registrationCallback);
		}

		public static LiteralStringEvalInfo BuildEvalToEmptyLiteralString(BuildEngine engine)
		{
			return BuildEvalToLiteralString(engine, string.Empty);
		}
	}
}
