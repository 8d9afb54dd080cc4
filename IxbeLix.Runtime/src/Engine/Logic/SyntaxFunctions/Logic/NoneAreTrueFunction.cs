/*
 * Compiles a none-are-true call by negating the OR chain that AnyAreTrueFunction builds.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class NoneAreTrueFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = NoneAreTrueFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{

			// No length check is done here. With zero arguments, the FalseExpression returned by
			// AnyAreTrue is itself negated.
			return System.Linq.Expressions.Expression.Not(AnyAreTrueFunction.Expressions.AnyAreTrue(args));
		}
	}
}
