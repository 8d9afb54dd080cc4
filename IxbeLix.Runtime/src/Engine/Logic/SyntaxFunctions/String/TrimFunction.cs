/*
 * Compiles the trim function. The first resolved argument goes to Expressions.Trim and that node
 * is returned. The identifier comes from TrimFunctionBuilder, so both share one Guid.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class TrimFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = TrimFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.Trim(args[0]);
		}
	}
}
