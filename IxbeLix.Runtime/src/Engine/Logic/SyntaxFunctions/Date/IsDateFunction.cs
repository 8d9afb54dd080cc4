/*
 * Returns the Expressions.IsDate helper applied to the first resolved argument; args[0] is read
 * without a length check, so at least one argument is required.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsDateFunction : DateFunctionBase
	{
		public static Guid FunctionId = IsDateFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.IsDate(args[0]);
		}
	}
}
