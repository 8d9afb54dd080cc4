using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class IfChainFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IfChainFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		/// <summary>
		/// Arguments are (condition, result) pairs with an optional trailing default. For example,
		/// 3 arguments are cond, value, default.
		/// </summary>
		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			#region building value

			Expression result = null;

			//this is the result value for when all cases are false
			if (args.Length % 2 == 1)
			{
				result = args[args.Length - 1];
			}

			//create a variable to hold our return value
			var returnValueVariable = Expression.Variable(typeof (object));

			//used for breaking out of our nested conditional blocks
			LabelTarget breakLabel = Expression.Label("exit");

			//now build a list of expressions
			var resultingExpressions = new List<Expression>();

			//build up our if chain
			for (int i = 0; i < args.Length - 1; i += 2)
			{
				//get our condition to check
				Expression expr = args[i];

				//if match, go and see what our value should be
				Expression ifTrue = args[i + 1];

				//our expression to execute if our case matches
				var ifBlock =
					Expression.Block(
						Expression.Assign(returnValueVariable, ifTrue.EnsureObjectResult()), Expression.Goto(breakLabel));

				// Conditions are tested in order, and the first true one wins; a later condition
				// is evaluated only when all earlier ones were false.
				var condition = Expression.Condition(expr.EnsureCastToBool(), ifBlock, Expression.Empty());

				//add our condition to our resulting list of expressions
				resultingExpressions.Add(condition);
			}

			//if we have a result expression, add it to the result variable
			if (result == null)
			{
				// With no default argument, a chain where every condition is false yields the
				// default for object.
				result = new DefaultValueExpression(typeof (object));
			}

			resultingExpressions.Add(Expression.Assign(returnValueVariable, result.EnsureObjectResult()));
			// Jumps land here, past the default assignment, so the chosen result is kept.
			resultingExpressions.Add(Expression.Label(breakLabel));
			resultingExpressions.Add(returnValueVariable);

			return Expression.Block(new[] { returnValueVariable }, resultingExpressions);

			#endregion
		}
	}
}
