/*
 * Compiles the left syntax function by passing the first two resolved arguments, in order, to
 * Expressions.Left.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class LeftFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = LeftFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// The first argument is the source; the second goes through without any cast.
			return Expressions.Left(args[0], args[1]);
		}

	}
}
