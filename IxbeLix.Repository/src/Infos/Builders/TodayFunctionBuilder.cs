using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>Today</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns a date from the system Date/Time value.
	/// </para>
	/// <para>
	/// The function takes no arguments.
	/// </para>
	/// </example>
	internal sealed class TodayFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("4bdca0d0-edf1-4532-ace7-f769da868ab9");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Both bounds are zero, so any call with an argument is rejected before anything is
			// built.
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 0, 0);

			FunctionEvalInfo fnectx = engine.NewInfo<FunctionEvalInfo>();
			fnectx.FunctionId = FunctionId;
			fnectx.FunctionSyntax = fn.Name;
			// Date rather than DateTime, which marks the result as carrying no time part.
			fnectx.ResultDataType = engine.DataTypes.Date;
			return fnectx;
		}
	}
}
