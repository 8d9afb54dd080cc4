/*
 * Compiles a PPMT call from four arguments in order through the shared builder, and flags the
 * compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PPMTFunction : MathFunctionBase
	{
		/// <summary>
		/// Reads the builder's id directly instead of keeping a static copy.
		/// </summary>
		public override Guid Id => PPMTFunctionBuilder.FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			return Expressions.PPMT(args[0], args[1], args[2], args[3]);
		}
	}
}
