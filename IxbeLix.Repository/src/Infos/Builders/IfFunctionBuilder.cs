/*
 * Builds If from two or three arguments: a bool-castable condition, a then value, and an optional
 * else value whose type must reconcile with the then value's type.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IfFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("e4cd1e7b-3628-49c5-ba57-70cb744bfdc1");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2, maxArgs: 3);

			var result = engine.NewInfo<FunctionEvalInfo>();
			foreach (var arg in functionNode.Arguments)
			{
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, arg));
			}
			// Only argument 0 is checked as a condition; the branches may be of any type.
			FunctionBuilderArgUtility.VerifyCanCastToBool(engine, result.Arguments[0]);
			var ifResultType = result.Arguments[1].ResultDataType;
			var reconciledResultType = ifResultType;
			// With two arguments the then value's type is used unchanged; with three, the
			// reconciled type of both branches becomes the result type, and a pair that cannot be
			// reconciled stops the build with a BuildException.
			if (result.Arguments.Count > 2)
			{
				DataTypeInfo otherResultType = result.Arguments[2].ResultDataType;
				if (!EvalInfo.TryReconcileMultiplePotentialResultDataTypes(engine, ifResultType, otherResultType, out reconciledResultType))
				{
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("If function only supports returning values which are compatible with each other"));
				}
			}
			result.FunctionSyntax = "If";
			result.FunctionId = IfFunctionBuilder.FunctionId;
			result.ResultDataType = reconciledResultType;
			return result;
		}
	}
}
