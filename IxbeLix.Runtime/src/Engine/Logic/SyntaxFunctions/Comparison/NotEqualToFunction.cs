/*
 * Compiles not-equal as the negation of EqualToFunction's expression for the same arguments, and
 * reports NotEqualToFunctionBuilder's id.
 */
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal class NotEqualToFunction: EqualToFunction
	{
		public override System.Guid Id
		{
			get { return NotEqualToFunctionBuilder.FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expression.Not(base.EvaluateFromResolvedArguments(info, compileContext, args));
		}
	}
}
