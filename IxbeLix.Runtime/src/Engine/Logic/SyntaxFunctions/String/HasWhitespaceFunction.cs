/*
 * Compiles the whitespace-check syntax function by passing its single resolved argument to
 * Expressions.HasWhitespace.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class HasWhitespaceFunction : StringFunctionBase
	{
		/// <summary>
		/// Taken from the builder, so the builder and this runtime class share one identifier for
		/// the function.
		/// </summary>
		public static readonly Guid FunctionId = HasWhitespaceFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.HasWhitespace(args[0]);
		}

	}
}
