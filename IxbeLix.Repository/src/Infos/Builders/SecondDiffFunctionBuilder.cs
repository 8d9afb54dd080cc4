using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>SecondDiff</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns the quantity of second differences between two
	/// Date/Time values.
	/// </para>
	/// <para>
	/// The function takes two required arguments. When one
	/// argument are the Date/Time values.
	/// </para>
	/// </example>
	internal sealed class SecondDiffFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("3f3c3c24-21e0-415c-a8ab-a2dd6caf92e4");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Exactly two arguments are required, which makes the fixed indexes 0 and 1 below
			// safe.
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 2, 2);

			FunctionEvalInfo fnectx = engine.NewInfo<FunctionEvalInfo>();
			// Argument order is kept as written, so swapping the two evaluators would flip the
			// sign of the difference.
			fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, fn.Arguments[0]));
			fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, fn.Arguments[1]));
			fnectx.FunctionId = FunctionId;
			fnectx.FunctionSyntax = fn.Name;
			fnectx.ResultDataType = engine.DataTypes.Integer;
			return fnectx;
		}
	}
}
