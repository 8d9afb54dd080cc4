using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic
{
	/// <summary>
	/// Runs a rule set: its variables are initialized first, then every child logic element runs
	/// in order, and the rule set yields true.
	/// </summary>
	internal class ExecuteRuleSetFunction : Function
	{
		public static Guid FunctionId = FunctionIds.RuleSetFunction;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var info = (IRuleSetInfo)targetInfo;

			var statements = new List<Expression>();

			foreach (var initializeVariableEval in info.InitializeVariablesEvals)
			{
				statements.Add(compileContext.BuildFunctionArgument(initializeVariableEval));
			}

			foreach (var logicInfo in info.ChildLogic)
			{
				statements.Add(RuleEngine.Expressions.Execute(compileContext, logicInfo));
			}

			statements.Add(TrueExpression);

			return Expression.Block(statements);
		}
	}
}
