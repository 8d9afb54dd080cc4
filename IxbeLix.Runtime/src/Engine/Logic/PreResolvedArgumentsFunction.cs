using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic
{
	/// <summary>
	/// Represents a syntax function that derives its value solely on the inputs provided by resolving its function arguments.
	/// </summary>
	internal abstract class PreResolvedArgumentsFunction : Function
	{
		/// <summary>
		/// Receives one built expression per argument, in declaration order.
		/// </summary>
		protected abstract Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args);

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			// The info must be a FunctionEvalInfo; any other type throws an invalid cast.
			var info = (FunctionEvalInfo)targetInfo;

			var builtArgs = new List<Expression>();
			for (int i = 0; i < info.Arguments.Count; i++)
			{
				// The argument's position is passed along with it when it is built.
				builtArgs.Add(ExpressionBuilder.BuildFunctionArgument(compileContext, info.Arguments[i], i));
			}

			return EvaluateFromResolvedArguments(targetInfo, compileContext, builtArgs.ToArray());
		}

		// This method is only used for testing
		internal Expression EvaluateForTest(FunctionCompileContext compileContext, params Expression[] args)
		{
			// Passes a null info, so overrides used this way must not read it.
			return EvaluateFromResolvedArguments(null, compileContext, args);
		}
	}
}
