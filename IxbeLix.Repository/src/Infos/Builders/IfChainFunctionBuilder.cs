/*
 * Builds IfChain from alternating condition and result arguments, with the last argument always
 * treated as a result; conditions must cast to bool and results must be primitive.
 */
using System;
using System.Linq;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IfChainFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("2b743eab-7434-46ff-8399-bb7cd6cd7d70");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 1);

			var result = engine.NewInfo<FunctionEvalInfo>();
			foreach (var arg in functionNode.Arguments)
			{
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, arg));
			}
			// Conditions are even indexes except the last; for five arguments indexes 0 and 2 are
			// conditions and 1, 3 and 4 are results.
			foreach (EvalInfo arg in result.Arguments.Where((EvalInfo arg, int idx) => idx % 2 == 0 && idx < result.Arguments.Count - 1))
			{
				FunctionBuilderArgUtility.VerifyCanCastToBool(engine, arg);
			}
			if (result.Arguments.Where((EvalInfo arg, int idx) => idx % 2 == 1 || idx == result.Arguments.Count - 1).Select((EvalInfo arg) => arg.ResultDataType).Any((DataTypeInfo type) => !type.IsPrimitive))
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("IfChain does not yet support returning non-primitive types."));
			}
			result.FunctionSyntax = "IfChain";
			result.FunctionId = IfChainFunctionBuilder.FunctionId;
			// The result type is String whatever types the branches return.
			result.ResultDataType = engine.DataTypes.String;
			return result;
		}
	}
}
