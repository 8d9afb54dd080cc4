/*
 * Compiles the Concat syntax function by passing every resolved argument, in their original order,
 * to Expressions.Join, so no fixed argument count is enforced here.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String
{
	internal sealed class ConcatFunction : StringFunctionBase
	{
		public static readonly Guid FunctionId = ConcatFunctionBuilder.FunctionId;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, 
			Expression[] args)
		{
			return Expressions.Join(args);
		}
	}
}
