/*
 * Compiles a square-root call by passing its first argument to the shared Sqrt builder, after
 * flagging the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class SqrtFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = SqrtFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			// Only args[0] is used, so any further arguments are ignored.
			return MathFunctionBase.Expressions.Sqrt(args[0]);
		}
	}
}
