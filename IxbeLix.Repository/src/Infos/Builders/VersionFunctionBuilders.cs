/*
 * Compiles version-related calls. Two builders turn literal date arguments into numbered version
 * dates for a call that yields an integer version index; a third picks among value expressions by
 * a version index. The index builders share GetLiteralDate, which accepts only literal date or
 * date-time nodes. Both call SetVersionDateEvalsFromContext last, once VersionDates is filled. The
 * versioned-value builder takes its result context from its first value.
 */
using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Infos.Builders
{
	internal sealed class GetEffectiveCreatedVersionIndexFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("a774e28e-be1e-4e0c-8d37-b2bd27418322");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0);

			var versionIndexInfo = engine.InfoProvider.NewInfo<GetVersionIndexEvalInfo>();

			// Arguments are read in pairs, and each pair becomes one version date numbered i / 2 +
			// 1; four arguments give version 1 from arguments 0 and 1 and version 2 from arguments
			// 2 and 3.
			for (int i = 0; i < functionNode.Arguments.Count; i += 2)
			{
				versionIndexInfo.VersionDates.Add(VersionDateInfo.Build(engine, i / 2 + 1, GetEffectiveVersionIndexFunctionBuilder.GetLiteralDate(functionNode.Arguments[i]), GetEffectiveVersionIndexFunctionBuilder.GetLiteralDate(functionNode.Arguments[i + 1])));
			}

			versionIndexInfo.FunctionId = FunctionId;
			versionIndexInfo.FunctionSyntax = functionNode.Name;
			versionIndexInfo.ResultDataType = engine.DataTypes.Integer;
			versionIndexInfo.SetVersionDateEvalsFromContext(engine, taskFrame, schemaContext);

			return versionIndexInfo;
		}
	}

	internal sealed class GetEffectiveVersionIndexFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("b0b93827-c733-496f-8269-ef478df4f770");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 0);

			var versionIndexInfo = engine.InfoProvider.NewInfo<GetVersionIndexEvalInfo>();

			// Each argument becomes one version date numbered from 1; an empty argument list
			// leaves VersionDates empty.
			for (var i = 0; i < functionNode.Arguments.Count; i++)
			{
				versionIndexInfo.VersionDates.Add(VersionDateInfo.Build(engine, i + 1, GetLiteralDate(functionNode.Arguments[i])));
			}

			versionIndexInfo.FunctionId = FunctionId;
			versionIndexInfo.FunctionSyntax = functionNode.Name;
			versionIndexInfo.ResultDataType = engine.DataTypes.Integer;
			versionIndexInfo.SetVersionDateEvalsFromContext(engine, taskFrame, schemaContext);

			return versionIndexInfo;
		}

		/// <summary>
		/// Reads a date only from a literal node: a LiteralDate yields its DateValue, a
		/// LiteralDateTime yields its DateTimeValue, and any other expression, such as a field
		/// reference, fails the build.
		/// </summary>
		public static DateTime GetLiteralDate(Expressions.ExpressionNode dateNode)
		{
			if (dateNode is LiteralDate)
			{
				return ((LiteralDate)dateNode).DateValue;
			}
			
			if (dateNode is LiteralDateTime)
			{
				return ((LiteralDateTime)dateNode).DateTimeValue;
			}
			
			throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Invalid literal date expression for version."));
		}
	}

	internal sealed class GetVersionedValueFunctionBuilder : IFunctionBuilder
	{
		public TargetPlatform TargetPlatforms => TargetPlatform.AllPlatforms;

		public static readonly Guid FunctionId = new Guid("f53e5e9c-9aa3-4b01-8304-acf66003ba48");

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			var functionNode = sourceNode.Assert_FunctionNode(engine, this, 2);

			var versionedValueInfo = engine.InfoProvider.NewInfo<GetVersionedValueEvalInfo>();
			versionedValueInfo.FunctionId = FunctionId;
			versionedValueInfo.FunctionSyntax = functionNode.Name;
			// Argument 0 is the index expression and arguments 1 onward fill VersionValues in
			// order, so VersionValues[0] holds argument 1.
			versionedValueInfo.VersionIndexEvalInfo = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[0]);

			var firstVersionedValueEval = engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[1]);
			versionedValueInfo.VersionValues.Add(firstVersionedValueEval);

			for (int i = 2; i < functionNode.Arguments.Count; i++)
			{
				versionedValueInfo.VersionValues.Add(engine.BuildEvalInfo(taskFrame, schemaContext, functionNode.Arguments[i]));
			}

			// This is not a valid context for navigating further expressions. That would amount to double versioning.
			versionedValueInfo.ResultContext = firstVersionedValueEval.ResultContext;

			return versionedValueInfo;
		}
	}
}
