/*
 * Compiles the absolute-value function. The first resolved argument is handed to Expressions.Abs
 * and the resulting node is returned. Any further arguments are ignored.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class AbsFunction : MathFunctionBase
	{
		/// <summary>
		/// The Guid is read from AbsFunctionBuilder, so this function and its builder share one
		/// identifier.
		/// </summary>
		public static Guid FunctionId = AbsFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.Abs(args[0]);
		}
	}
}
