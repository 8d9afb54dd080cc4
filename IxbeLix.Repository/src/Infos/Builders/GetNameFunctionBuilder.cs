using System;
using Microsoft.CSharp;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Supports the built-in <c>GetName</c> function.
	/// </summary>
	/// <example>
	/// <b>Function Description</b>
	/// <para>Obtains the name of an element. All elements support a name.</para>
	/// <para>
	/// Accepts either zero or one argument. The optional argument must resolve to an authored and
	/// scoped element reference. When no argument is defined, the name of the context input element is
	/// returned.
	/// </para>
	/// </example>
	internal sealed class GetNameFunctionBuilder : IFunctionBuilder
	{
		/// <summary>
		/// The id is the key the evaluator uses to pick this function, so changing it breaks rules
		/// already built against it.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("7402f5df-2a5a-4f3f-8e7f-f525d446de17");

		public TargetPlatform TargetPlatforms
		{
			get { return TargetPlatform.IxbeLix; }
		}

		public EvalInfo Build(BuildEngine engine, BuildTaskFrame taskFrame, EvalSchemaContext schemaContext, ExpressionNode sourceNode)
		{
			FunctionNode fn = sourceNode.Assert_FunctionNode(engine, this,0,1);
			ExpressionNode contextExpression = null;
			if (fn.Arguments.Count == 1)
				contextExpression = fn.Arguments[0];

			EvalInfo evalToTarget;
			if (contextExpression != null)
				evalToTarget = engine.BuildEvalInfo_SkipCheckForAuthoredAccess(taskFrame, schemaContext, contextExpression);
			else
				evalToTarget = engine.BuildEvalToSchemaContext(schemaContext);

			return BuildEvalToMetaAttribute_Name(engine, evalToTarget);
		}

		/// <summary>
		/// The name comes from the schema, so it is fixed at build time and emitted as a string
		/// literal rather than a function call.
		/// </summary>
		private EvalInfo BuildEvalToMetaAttribute_Name(BuildEngine engine, EvalInfo evalToTarget)
		{
			// The value check comes first, so a value whose type is a container reports the
			// value's name, not the container's.
			if (evalToTarget.ResultContext.IsValueInfo)
			{
				ValueInfo vi = evalToTarget.ResultContext.ToValueInfo();
				return LiteralStringFunctionBuilder.BuildEvalToLiteralString(engine, vi.Name);
			}
			else if (evalToTarget.ResultDataType is ContainerInfo)
			{
				ContainerInfo ci = evalToTarget.ResultDataType.ToContainerInfo();
				return LiteralStringFunctionBuilder.BuildEvalToLiteralString(engine, ci.Name);
			}
			throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unable to resolve to an element which supports name attribute"));
		}
	}
}
