using System;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>Eval</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Dynamically evaluates an <c>IxbeLix</c> expression as text. <c>Eval</c> allows you to 
	/// compose expressions as text at runtime and then evaluate it.
	/// </para>
	/// <para>Accepts one argument. The argument must resolve to a String value.</para>
	/// <para>The value is expected to be a syntactically valid expression. If the syntax is invalid, 
	/// the expression will be invalid and the rule will halt. You can use the <c>IsEvalExpressionValid</c>
	/// function to check the validity of the expression. An invalid expression is only invalid at the 
	/// time the product rule is authored or deployed and therefore availble for checking at runtime.</para>
	/// <para>Any errors in the eval expression will cause the expression to halt and 
	/// notify the error to the rule property.</para>
	/// </example>
	internal sealed class EvalFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("0a43b179-2059-4c7c-8719-998588dfce18");

		public TargetPlatform TargetPlatforms
		{
			// Only this platform is listed, so Eval is not offered on the other targets.
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 1, 1);

			FunctionEvalInfo fnectx = engine.NewInfo<FunctionEvalInfo>();
			fnectx.Arguments.Add(engine.BuildEvalInfo(taskFrame,schemaContext, fn.Arguments[0]));
			// The syntax is fixed to "Eval" rather than copied from the call's name, unlike the
			// date builders.
			fnectx.FunctionSyntax = "Eval";
			fnectx.FunctionId = FunctionId;
			
			// The text is only parsed at evaluation time, so no result type can be known while
			// building.
			fnectx.ResultDataType = engine.DataTypes.UnknownDataType;
			// Marks the whole rule application as holding Eval expressions so later stages can
			// account for text compiled at run time.
			engine.RuleAppInfo.HasEvalExpressions = true;
			return fnectx;
		}
	}
}
