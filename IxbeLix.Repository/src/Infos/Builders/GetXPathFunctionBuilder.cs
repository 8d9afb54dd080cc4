using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetXPath</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Obtains the canonical XPath value for an element. All element types support an <c>XPath</c> value.
	/// </para>
	/// <para>
	/// Accepts either zero or one argument. The optional argument must resolve to an authored and
	/// scoped element reference. When no argument is defined the XPath value of the context input
	/// element is returned.
	/// </para>
	/// </example>
	internal sealed class GetXPathFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("1b92869e-aad5-4384-b6fd-c4a5fc5dead6");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame,  EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 0,1);
			ExpressionNode contextExpression = null;
			if (fn.Arguments.Count == 1)
				contextExpression = fn.Arguments[0];

			EvalInfo evalToTarget;
			if (contextExpression != null)
				evalToTarget = engine.BuildEvalInfo_SkipCheckForAuthoredAccess(taskFrame, schemaContext, contextExpression);
			else
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);

			// Unlike GetName, the path is read from the element at evaluation time, so a function
			// node is built around the element reference.
			return BuildEvalToGetXPath(engine, engine.BuildEvalToElement(evalToTarget));
		}

		private static EvalInfo BuildEvalToGetXPath(BuildEngine engine, EvalInfo evalToTargetElementReference)
		{
			FunctionEvalInfo fn = engine.NewInfo<FunctionEvalInfo>();
			fn.Arguments.Add(evalToTargetElementReference);
			fn.FunctionId = FunctionId;
			fn.FunctionSyntax = "GetXPath";
			fn.ResultDataType = engine.DataTypes.String;
			return fn;
		}
	}
}
