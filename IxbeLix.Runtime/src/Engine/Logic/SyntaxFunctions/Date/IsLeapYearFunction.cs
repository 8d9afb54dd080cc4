/*
 * Tests the year rather than the whole date: the first argument is reduced with Expressions.Year,
 * and only that year value is passed to Expressions.IsLeapYear, so every day of one year gets the
 * same answer.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsLeapYearFunction : DateFunctionBase
	{
		public static Guid FunctionId = IsLeapYearFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return Expressions.IsLeapYear(Expressions.Year(args[0]));
        }
	}
}
