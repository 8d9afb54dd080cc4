/*
 * Registers the equality function under the builder's id. It wraps its two resolved arguments in
 * an EqualToExpression, which picks the comparison when the tree is reduced.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	
	internal class EqualToFunction : PreResolvedArgumentsFunction
	{
		public override System.Guid Id
		{
			get
			{
				return EqualToFunctionBuilder.FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			return new EqualToExpression(args[0], args[1]);
		}
	}
}
