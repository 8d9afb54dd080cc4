/*
 * Compiles the instr syntax function by passing the first two resolved arguments, in order, to
 * Expressions.Instr.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class InstrFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = InstrFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Any arguments beyond the second are ignored here.
			return Expressions.Instr(args[0], args[1]);
		}

	}
}
