/*
 * Compiles the wildcard-match syntax function from a subject, a wildcard pattern and an optional
 * case-sensitivity argument into an expression tree.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class IsWildcardMatchFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = IsWildcardMatchFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// A third argument, when present, is cast to bool. Otherwise FalseExpression stands
			// in, so two-argument calls also get a flag.
			Expression caseSensitiveExpression = (args.Length > 2 ? args[2].EnsureCastToBool() : FalseExpression);
			return Expressions.IsWildcardMatch(args[0], args[1], caseSensitiveExpression);
		}

	}
}
