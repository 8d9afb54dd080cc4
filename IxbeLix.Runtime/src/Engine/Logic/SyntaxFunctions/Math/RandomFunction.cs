/*
 * Compiles a random call by handing its first two arguments to the shared Random builder on
 * MathFunctionBase.Expressions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class RandomFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = RandomFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Unlike most math functions here, this one does not set CheckForMathExceptions.
			return MathFunctionBase.Expressions.Random(args[0], args[1]);
		}
	}
}
