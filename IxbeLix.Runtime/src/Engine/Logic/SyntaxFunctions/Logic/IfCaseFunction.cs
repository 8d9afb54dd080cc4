using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using Expression = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class IfCaseFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IfCaseFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		/// <summary>
		/// args[0] is the value to match, followed by (case, result) pairs, with an optional
		/// trailing default. For example, 4 arguments are value, case1, result1, default.
		/// </summary>
		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			#region building value

			Expression result = null;

			//this is the result value for when all cases are false
			if (args.Length % 2 == 0)
			{
				result = args[args.Length - 1];
			}

			//create variables that will ensure that we don't resolve our passed
			//in expressions more than once
			var mainExpressionVariable = Expression.Variable(args[0].Type);
			// Typed object so that results of different types can share one variable; each result
			// is boxed through EnsureObjectResult.
			var returnValueVariable = Expression.Variable(typeof (object));

			//used for breaking out of our nested conditional blocks
			LabelTarget breakLabel = Expression.Label("exit");

			//now build a list of expressions...first, we'll assign our value to our variable
			var resultingExpressions = new List<Expression> { Expression.Assign(mainExpressionVariable, args[0]) };

			//build up our if chain
			for (int i = 1; i < args.Length - 1; i += 2)
			{
				//get our state to compare against
				Expression state = args[i];

				//if match, go and see what our value should be
				Expression ifTrue = args[i + 1];

				//condition will be checked against our main expression and the specified value
				var state0 = new EqualToExpression(mainExpressionVariable, state);

				//our expression to execute if our case matches
				var ifBlock =
					Expression.Block(Expression.Assign(returnValueVariable, ifTrue.EnsureObjectResult()), Expression.Goto(breakLabel));

				// The first matching case assigns its result and jumps to the exit label, so later
				// cases are skipped.
				var condition = Expression.Condition(state0, ifBlock, Expression.Empty());

				//add our condition to our resulting list of expressions
				resultingExpressions.Add(condition);
			}

			//if we have a result expression, add it to the result variable
			if (result == null)
			{
				// With no default argument, an unmatched value yields the default for object.
				result = new DefaultValueExpression(typeof (object));
			}

			resultingExpressions.Add(Expression.Assign(returnValueVariable, result.EnsureObjectResult()));
			// The label sits after the default assignment, so a matched case never gets
			// overwritten by the default.
			resultingExpressions.Add(Expression.Label(breakLabel));
			resultingExpressions.Add(returnValueVariable);

			return Expression.Block(new[] { mainExpressionVariable, returnValueVariable }, resultingExpressions);

			#endregion
		}
	}
}
