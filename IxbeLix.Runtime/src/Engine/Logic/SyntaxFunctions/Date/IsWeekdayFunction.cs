/*
 * Returns the Expressions.IsWeekday helper applied to the first resolved argument; which days
 * count is decided entirely by that helper, and IsWeekendFunction negates the same call.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsWeekdayFunction : DateFunctionBase
	{
		public static Guid FunctionId = IsWeekdayFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.IsWeekday(args[0]);
		}
	}
}
