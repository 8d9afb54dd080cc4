/*
 * Builds IfCase: argument 0 is the tested value, odd positions are case values, and even positions
 * from 2 plus the last argument are results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class IfCaseFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("4b54750e-6a59-4e12-8c25-a9cb0283d324");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode functionNode = sourceNode.Assert_FunctionNode(engine, this, minArgs: 2);

			var result = engine.NewInfo<FunctionEvalInfo>();
			foreach (var arg in functionNode.Arguments)
			{
				result.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, arg));
			}
			// Result positions are even indexes from 2 plus the last index; for IfCase(x, 1, "a",
			// 2, "b", "c") they are 2, 4 and 5, and any non-primitive one fails the build.
			if (result.Arguments.Where((EvalInfo arg, int idx) => idx >= 2 && idx % 2 == 0 || idx == result.Arguments.Count - 1).Select((EvalInfo arg) => arg.ResultDataType).Any((DataTypeInfo type) => !type.IsPrimitive))
			{
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("IfCase does not yet support returning non-primitive types."));
			}

			List<EvalInfo> comparisonArguments = new List<EvalInfo>
			{
				result.Arguments[0],
			};
			// The loop stops before the last argument; for six arguments it collects 1 and 3,
			// which join argument 0 in one equality check.
			for (int i = 1; i < result.Arguments.Count - 1; i+=2)
			{
				comparisonArguments.Add(result.Arguments[i]);
			}
			engine.EnsureEvalTypesSupportEqualityComparison(comparisonArguments);
			result.FunctionSyntax = "IfCase";
			result.FunctionId = IfCaseFunctionBuilder.FunctionId;
			result.ResultDataType = result.Arguments[result.Arguments.Count - 1].ResultDataType;
			return result;
		}
	}
}
