/*
 * Compiles the add-days function. The first argument is the date, and the second, converted with
 * EnsureCastToInt32, is the day count; both go to Expressions.DateTimeAddDays, so at least two
 * arguments are required.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class AddDaysFunction : DateFunctionBase
	{
		public static Guid FunctionId = AddDaysFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.DateTimeAddDays(args[0], args[1].EnsureCastToInt32());
		}
	}
}
