/*
 * Compiles upper-casing. The first resolved argument goes to Expressions.ToUpper and that node is
 * returned. The identifier comes from ToUpperFunctionBuilder, so both share one Guid.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class ToUpperFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = ToUpperFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext,
			Expression[] args)
		{
			return Expressions.ToUpper(args[0]);
		}
	}
}
