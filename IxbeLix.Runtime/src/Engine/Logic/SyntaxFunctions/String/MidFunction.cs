/*
 * Compiles the mid syntax function, whose length argument is optional, by choosing between two
 * expression builders.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class MidFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = MidFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Three arguments call Mid with the length, as in Mid(s, 3, 2). Two arguments call
			// MidNoLength instead, as in Mid(s, 3).
			return args.Length > 2 ? Expressions.Mid(args[0], args[1], args[2]) : Expressions.MidNoLength(args[0], args[1]);
		}

	}
}
