/*
 * Compiles a smallest call by handing the whole argument array to the shared Smallest builder on
 * MathFunctionBase.Expressions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class SmallestFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = SmallestFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Every argument is forwarded, and CheckForMathExceptions is left unchanged.
			return Expressions.Smallest(args);
		}
	}
}
