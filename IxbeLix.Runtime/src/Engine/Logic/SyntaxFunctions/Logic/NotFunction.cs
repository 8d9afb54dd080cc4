/*
 * Compiles a not call that casts its argument to bool and negates it.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal sealed class NotFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = NotFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Only args[0] is read, so any extra arguments are ignored and an empty array throws.
			return System.Linq.Expressions.Expression.Not(args[0].EnsureCastToBool());
		}
	}
}
