using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>Year</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Returns the year value from a Date/Time value.
	/// </para>
	/// <para>
	/// The function takes either 0 or one argument. When one
	/// argument is provided it is the Date/Time value. When zero 
	/// arguments are provided the function will use the current
	/// date/time in the evaluation.
	/// </para>
	/// </example>
	internal sealed class YearFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("9dc8a90d-d2cf-4fb3-bf56-18b49391604a");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.AllPlatforms; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			// Zero or one argument is allowed; with zero the evaluator is left to supply the
			// current date/time.
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 0, 1);

			FunctionEvalInfo fnectx = engine.NewInfo<FunctionEvalInfo>();
			// The loop adds exactly as many evaluators as were written, so an empty list tells the
			// evaluator to use the current time.
			for (int x = 0; x < fn.Arguments.Count; x++)
			{
				fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame, schemaContext, fn.Arguments[x]));
			}
			fnectx.FunctionId = FunctionId;
			fnectx.FunctionSyntax = fn.Name;
			fnectx.ResultDataType = engine.DataTypes.Integer;
			return fnectx;
		}
	}
}
