/*
 * Compiles a test that is true when the first resolved argument is neither null nor empty,
 * delegating the expression to the Expressions helpers reached through StringFunctionBase.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal sealed class IsNotNullOrEmptyFunction : StringFunctionBase
	{
		public static Guid FunctionId = IsNotNullOrEmptyFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.IsNotNullOrEmpty(args[0]);
		}
	}
}
