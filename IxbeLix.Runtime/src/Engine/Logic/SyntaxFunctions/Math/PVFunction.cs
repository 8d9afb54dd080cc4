/*
 * Compiles a PV call by passing four arguments in order to the shared MathFunctionBase builder,
 * after flagging the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PVFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = PVFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			// Fewer than four arguments would throw here on the array index.
			return Expressions.PV(args[0], args[1], args[2], args[3]);
		}
	}
}
