/*
 * Compiles a templated logic element into one block expression that runs each inner logic item in
 * order and then yields true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic
{
	internal class ExecuteTemplatedLogicFunction : Function
	{
		public static Guid FunctionId = FunctionIds.TemplatedLogicFunction;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var info = (ITemplatedLogicInfo)targetInfo;

			var statements = new List<Expression>();

			foreach (var templatedLogicInfo in info.InnerLogic)
			{
				statements.Add(RuleEngine.Expressions.Execute(compileContext, templatedLogicInfo));
			}
			
			//Now it's completed...
			statements.Add(TrueExpression);

			// Expression.Block takes its value and type from its last expression, so the block
			// yields bool true; with no inner logic it is just the constant true.
			return Expression.Block(statements);
		}
	}
}
