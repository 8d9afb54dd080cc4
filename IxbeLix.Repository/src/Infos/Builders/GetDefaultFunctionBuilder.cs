using System;
using Microsoft.CSharp;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>Default</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>
	/// Obtains the default expression evaluation of the element to which it is scoped.
	/// </para>
	/// <para>
	/// Accepts either zero or one argument. The optional argument must resolve to an authored and
	/// scoped element reference. When no argument is provided the context input element is used.
	/// </para>
	/// <para>
	/// If the default does not evaluation to a value, null is returned. 
	/// </para>
	/// </example>
	internal sealed class GetDefaultFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("21b8c186-695f-485a-9345-8dc6e79d186e");
		
		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this, 0,1);
			ExpressionNode contextExpression = null;
			if (fn.Arguments.Count == 1)
				contextExpression = fn.Arguments[0];

			EvalInfo evalToTarget;
			// Unlike the other element functions, this path keeps the authored-access check on the
			// argument.
			if (contextExpression != null)
				evalToTarget = engine.BuildEvalInfo(taskFrame, schemaContext, contextExpression);
			else
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);
			
			return BuildEvalToGetDefault(engine, evalToTarget);
		}

		/// <summary>
		/// Builds an <see cref="EvalInfo"/> instance which supports evaluating the default value of the
		/// target element.
		/// </summary>
		/// <param name="engine">Build engine instance</param>
		/// <param name="evalToTarget"><see cref="EvalInfo"/> instance which evaluates to the target element reference</param>
		/// <returns>The built <see cref="EvalInfo"/> instance.</returns>
		/// <exception cref="IxbeLix.Repository.Infos.BuildException">Thrown when an exception is encountered during build.</exception>
		public static EvalInfo BuildEvalToGetDefault(BuildEngine engine, EvalInfo evalToTarget)
		{
			// Only a single field carries a default; any other target, such as a container, ends
			// in the build error below.
			if (evalToTarget.ResultContext.IsValueInfo)
			{
				ValueInfo vi = evalToTarget.ResultContext.ToValueInfo();
				if (vi is FieldInfo)
				{
					FieldInfo fi = (FieldInfo)vi;
					// The field's own default evaluator is returned as is, so the call adds no
					// function node of its own.
					if (fi.DefaultValueEvalInfo != null)
						return fi.DefaultValueEvalInfo;
					
					// A field with no default builds to a literal null, not an error.
					return LiteralNullFunctionBuilder.BuildEvalToLiteralNull(engine);
				}
			}
			throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Target expression does not support default value attribute"));
		}
	}
}
