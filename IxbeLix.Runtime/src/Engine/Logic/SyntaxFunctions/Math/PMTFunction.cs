/*
 * Compiles a PMT call by passing three arguments in order to the shared MathFunctionBase builder,
 * after marking the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PMTFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = PMTFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// The flag is set on the compile context's shared state before the expression is
			// built.
			compileContext.State.CheckForMathExceptions = true;
			return MathFunctionBase.Expressions.PMT(args[0], args[1], args[2]);
		}
	}
}
