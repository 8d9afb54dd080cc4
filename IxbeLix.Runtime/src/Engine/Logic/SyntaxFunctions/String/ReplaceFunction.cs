/*
 * Compiles the replace syntax function by passing three resolved arguments, in order, to
 * Expressions.Replace.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class ReplaceFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = ReplaceFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// This call has no case-sensitivity operand, unlike the regex-based replace.
			return Expressions.Replace(args[0], args[1], args[2]);
		}

	}
}
