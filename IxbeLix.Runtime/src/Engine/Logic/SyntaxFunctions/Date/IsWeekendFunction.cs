/*
 * Defines a weekend as the logical negation of Expressions.IsWeekday on the first argument. Any
 * day that helper rejects counts as a weekend, so the two functions always give opposite answers
 * for the same value.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsWeekendFunction : DateFunctionBase
	{
		public static Guid FunctionId = IsWeekendFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return Expression.Not(Expressions.IsWeekday(args[0]));
        }
	}
}
