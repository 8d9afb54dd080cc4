/*
 * Returns the Expressions.IsDateTime helper applied to the first resolved argument; args[0] is
 * read without a length check, so the call needs at least one argument.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class IsDateTimeFunction : DateFunctionBase
	{
		public static Guid FunctionId = IsDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.IsDateTime(args[0]);
		}
	}
}
