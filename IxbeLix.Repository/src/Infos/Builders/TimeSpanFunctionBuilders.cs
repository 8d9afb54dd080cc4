/*
 * Builds evaluation info for eight two-argument functions named AddDays through AddYears, which
 * all share one shape. Each builder demands exactly two arguments and builds both with the same
 * schema context in source order. It returns a FunctionEvalInfo typed DateTime, stamped with the
 * builder's own FunctionId and the call name as written. No builder here checks the argument
 * types, and all are offered on every target platform, so the classes differ in code only by their
 * FunctionId.
 */
using System;
using ExpressionNode =
	IxbeLix.Repository.Expressions.ExpressionNode;
using FunctionNode =
	IxbeLix.Repository.Expressions.FunctionNode;
using FieldNode =
	IxbeLix.Repository.Expressions.FieldNode;

namespace IxbeLix.Repository.Infos.Builders
{
	#region AddDays
	internal sealed class AddDaysFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// Stamped into each built AddDays info; since the builders in this file are otherwise
		/// alike, this value is what distinguishes their results.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("f40d433c-fd71-4422-9e6d-536e157447d1");
		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Bounds of two and two, so the next lines may index Arguments[0] and Arguments[1]
			// without a count check of their own.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddHours
	internal sealed class AddHoursFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("dc367b80-b239-4598-9440-800d053c3c59");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			// The first argument is added before the second, so Arguments keeps the source order;
			// swapping these lines would swap the operands seen by whatever consumes the info.
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			// DateTime is set regardless of the first argument's type, so a Date passed in still
			// yields a DateTime-typed call.
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddMilliseconds
	internal sealed class AddMillisecondsFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("aaaa6b8b-ae2e-49bc-8a0c-415605d1773b");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddMinutes
	internal sealed class AddMinutesFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("28c3f7d1-4ee3-4a19-b8a7-3625e086a2c4");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			// node.Name is stored as spelled in the source, so the recorded syntax follows the
			// call text, not a fixed literal.
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddMonths
	internal sealed class AddMonthsFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("e05c6986-4b2f-4af9-8712-eb8271ba2b55");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddSeconds
	internal sealed class AddSecondsFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("c5ceb3aa-cecd-4d49-a580-a4a84c7ec1be");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			// AllPlatforms, unlike ToXml, ToInnerXml and ToJson, which are limited to the IxbeLix
			// platform.
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddWeekdays
	internal sealed class AddWeekdaysFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("e15a792f-bab1-4306-9002-58a1f5952a5f");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Both arguments are built with the caller's schema context; no inner context is
			// opened, unlike _inward.
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

	#region AddYears
	internal sealed class AddYearsFunctionBuilder : IFunctionBuilder
	{
		public static readonly Guid FunctionId = new Guid("0ca3cd56-a389-46db-a8d8-2abde0af9755");

		public IxbeLix.Repository.Platforms.TargetPlatform TargetPlatforms
		{
			get { return Platforms.TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode node = sourceNode.Assert_FunctionNode(engine, this, 2, 2);
			FunctionEvalInfo info = engine.NewInfo<FunctionEvalInfo>();
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[0]));
			info.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, node.Arguments[1]));
			info.FunctionId = FunctionId;
			info.FunctionSyntax = node.Name;
			// No argument type is inspected before the info is returned, so any check of operand
			// types is not made by this builder.
			info.ResultDataType = engine.DataTypes.DateTime;
			return info;
		}
	}
	#endregion

}
