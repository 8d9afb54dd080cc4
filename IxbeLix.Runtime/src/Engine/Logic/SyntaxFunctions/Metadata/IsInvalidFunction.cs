/*
 * Compiles the invalid check. The first argument is converted with EnsureCastToBool and returned
 * unchanged, so a true argument means invalid. IsValidFunction returns the negation of the same
 * cast.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Metadata
{
	internal sealed class IsInvalidFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsInvalidFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return args[0].EnsureCastToBool();
		}
	}
}
