/*
 * Compiles the to-JSON function. It serializes a StateContainer through
 * StateContainer.Expressions.GetJson, or yields a null string when the container is null.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Conversion
{
	
	internal class ToJsonFunction : PreResolvedArgumentsFunction
	{
		public static System.Guid FunctionId = Repository.Infos.Builders.ToJsonFunctionBuilder.FunctionId;
		public override System.Guid Id
		{
			get
			{
				return FunctionId;
			}
		}


		protected override System.Linq.Expressions.Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, System.Linq.Expressions.Expression[] args)
		{
			// With no arguments, the current compile context expression is serialized.
			System.Linq.Expressions.Expression expression = ((args.Length == 0) ? compileContext.ContextExpr : args[0]);
			// The value goes into a StateContainer local so it is evaluated once.
			// Expression.Assign requires the value's type to be assignable to StateContainer,
			// otherwise building the tree throws.
			ParameterExpression parameterExpression = System.Linq.Expressions.Expression.Variable(typeof(StateContainer));
			return System.Linq.Expressions.Expression.Block(new ParameterExpression[1] { parameterExpression }, new System.Linq.Expressions.Expression[2]
			{
			System.Linq.Expressions.Expression.Assign(parameterExpression, expression),
			System.Linq.Expressions.Expression.Condition(parameterExpression.IsNull(), System.Linq.Expressions.Expression.Default(typeof(string)), StateContainer.Expressions.GetJson(compileContext, parameterExpression))
			});
		}
	}
}
