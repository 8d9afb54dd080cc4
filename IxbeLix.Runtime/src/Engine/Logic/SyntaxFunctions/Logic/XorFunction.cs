/*
 * Compiles xor over arguments that are already resolved. One argument is just cast to bool, and
 * two use a bitwise ExclusiveOr. With any other count, a loop counts true arguments and the result
 * is true only when exactly one is true. Evaluation stops early once a second true is found.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class XorFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = XorFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			switch (args.Length)
			{
				// With a single argument, xor reduces to that argument's truth value.
				case 1:
					return args[0].EnsureCastToBool();
				case 2:
					return Expression.ExclusiveOr(args[0].EnsureCastToBool(), args[1].EnsureCastToBool());

			}

			// The label carries the bool result. Breaking to it skips every later argument, so
			// those are not evaluated.
			LabelTarget exitTarget = Expression.Label(typeof(bool));

			// Block variables start at zero, so the count begins empty. With zero arguments the
			// loop adds nothing and the result is false.
			var innerList = Expression.Variable(typeof(int));
			var expressions = new System.Collections.Generic.List<Expression>();

			for (int i = 0; i < args.Length; ++i)
			{
				Expression expr1 = args[i].EnsureCastToBool();
				var increaseTotalExpr = Expression.AddAssign(innerList, Int32Caster.One);
				// For example, with true, true, false the count reaches 2 on the second argument,
				// so the block exits with false and the third argument is never evaluated.
				var breakExpr = Expression.Condition(Expression.GreaterThan(innerList, Int32Caster.One),
					Expression.Break(exitTarget, Function.FalseExpression),
					Expression.Empty()
				);
				expressions.Add(
					Expression.Condition(expr1,
						Expression.Block(
							increaseTotalExpr,
							breakExpr
						),
						Expression.Empty()));
			}
			// This point is reached only when no break happened. With false, true, false the count
			// is 1, so the result is true.
			expressions.Add(Expression.Label(
				exitTarget,
				Expression.Equal(innerList, Int32Caster.One)
			));

			return Expression.Block(new[] { innerList }, expressions);
		}
	}
}
