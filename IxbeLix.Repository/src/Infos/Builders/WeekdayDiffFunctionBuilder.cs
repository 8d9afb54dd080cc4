using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>WeekdayDiff</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns the difference between two Date/Time values.
	/// </para>
	/// <para>
	/// The function takes two required arguments. The arguments
	/// are the Date/Time values to perform the day calculation on.
	/// </para>
	/// </example>
	internal sealed class WeekdayDiffFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("7e94328a-456d-4f9e-a008-2b87035f665d");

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
			// Argument order is kept as written; the evaluator receives the first date first.
			fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, fn.Arguments[0]));
			fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, fn.Arguments[1]));
			fnectx.FunctionId = FunctionId;
			fnectx.FunctionSyntax = fn.Name;
			fnectx.ResultDataType = engine.DataTypes.Integer;
			return fnectx;
		}
	}
}
