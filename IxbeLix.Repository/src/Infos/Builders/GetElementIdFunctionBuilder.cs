using System;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetElementId</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Obtains an element's identifier. If the element does  not support an identifier, the value
	/// <b>null</b> (not <c>IsNull</c>) is returned.
	/// </para>
	/// <para>
	/// Accepts either zero or one argument. The optional argument must resolve to an authored and
	/// scoped element reference. When no argument is defined, id of the context input element is
	/// returned.
	/// </para>
	/// <para>
	/// If the element supports an identifier, but it is not set, the result will be null, not <c>IsNull</c>.
	/// </para>
	/// </example>
	internal sealed class GetElementIdFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("4975aa1a-9779-4d41-8f7b-dce5cfd79224");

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

			// The target is turned into an element reference because the id is read from the
			// element at evaluation time, not from the schema.
			EvalInfo evalToTargetElementReference = engine.BuildEvalToElement(evalToTarget);
			return BuildEvalToGetElementId(engine, evalToTargetElementReference);
		}

		/// <summary>
		/// Builds an <see cref="EvalInfo"/> instance which supports evaluating the element id of the
		/// target element.
		/// </summary>
		/// <param name="engine">Build engine instance</param>
		/// <param name="evalToTargetElementReference"><see cref="EvalInfo"/> instance which evaluates to the authored element reference</param>
		/// <returns>The built <see cref="EvalInfo"/> instance.</returns>
		/// <exception cref="IxbeLix.Repository.Infos.BuildException">Thrown when an exception is encountered during build.</exception>
		private static EvalInfo BuildEvalToGetElementId(BuildEngine engine, EvalInfo evalToTargetElementReference)
		{
			FunctionEvalInfo fn = engine.NewInfo<FunctionEvalInfo>();
			fn.Arguments.Add(evalToTargetElementReference);
			fn.FunctionId = FunctionId;
			fn.FunctionSyntax = "GetElementId";
			fn.ResultDataType = engine.DataTypes.String;
			return fn;
		}
	}
}
