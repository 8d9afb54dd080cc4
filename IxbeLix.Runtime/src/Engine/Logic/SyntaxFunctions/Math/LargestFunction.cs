/*
 * Compiles the maximum of all arguments: each is cast to decimal, packed into a new array and
 * passed to Enumerable.Max.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class LargestFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = LargestFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// An empty argument list makes Max throw InvalidOperationException at run time.
			return Expressions.Largest(args);
		}
	}
}
