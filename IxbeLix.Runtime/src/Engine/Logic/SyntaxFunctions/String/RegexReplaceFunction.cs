/*
 * Compiles the regex-replace syntax function from a subject, a pattern, a replacement and an
 * optional case-sensitivity argument.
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
	internal sealed class RegexReplaceFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = RegexReplaceFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// The flag is the fourth argument here, not the third. When it is present it is cast
			// to bool; otherwise FalseExpression is used.
			Expression caseSensitiveExpression = (args.Length > 3 ? args[3].EnsureCastToBool() : FalseExpression);
			return Expressions.RegexReplace(args[0], args[1], args[2], caseSensitiveExpression);
		}

	}
}
