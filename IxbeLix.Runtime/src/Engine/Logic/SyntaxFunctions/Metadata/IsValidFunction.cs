/*
 * Compiles the valid check as the logical negation of the first argument cast to bool. It mirrors
 * IsInvalidFunction, which returns that cast unchanged, so a true argument yields false here.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Metadata
{
	internal sealed class IsValidFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsValidFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expression.Not(args[0].EnsureCastToBool());
		}
	}
}
