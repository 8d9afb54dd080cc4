/*
 * Compiles a null test of the first resolved argument by handing it to ExpressionFactory.IsNull;
 * any further arguments are not read.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal sealed class IsNullFunction: PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsNullFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return ExpressionFactory.IsNull(args[0]);
		}
	}
}
