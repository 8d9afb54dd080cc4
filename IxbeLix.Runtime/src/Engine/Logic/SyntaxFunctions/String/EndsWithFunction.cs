/*
 * Compiles the EndsWith syntax function by passing the first two resolved arguments and a case
 * flag to Expressions.StringEndsWith.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class EndsWithFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = EndsWithFunctionBuilder.FunctionId;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// An optional third argument is cast to bool and selects case-insensitive matching;
			// with only two arguments the flag is false, so matching is case-sensitive.
			var ignoreCase = args.Length > 2 ? args[2].EnsureCastToBool() : FalseExpression;
			
			return Expressions.StringEndsWith(args[0], args[1], ignoreCase);
		}
	}
}
