using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>Now</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns a system Date/Time value.
	/// </para>
	/// <para>
	/// The function takes no arguments.
	/// </para>
	/// </example>
	internal sealed class NowFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("5d8e061a-3f49-43ae-af42-e7d58d4c5784");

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
			// No argument evaluators are added; the value is produced at evaluation time, so the
			// result type alone describes it.
			fnectx.ResultDataType = engine.DataTypes.DateTime;
			return fnectx;
		}
	}
}
