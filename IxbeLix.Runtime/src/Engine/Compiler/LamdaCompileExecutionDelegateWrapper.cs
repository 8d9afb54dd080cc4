/*
 * Wraps a lambda expression, compiles it into an ExecutionDelegate the first time one is
 * requested, and reuses that delegate afterwards.
 */
using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal sealed class LamdaCompileExecutionDelegateWrapper : IExecutionDelegateWrapper
	{
		private readonly LambdaExpression _lambda;
		private ExecutionDelegate _executionDelegate;

		public LamdaCompileExecutionDelegateWrapper(LambdaExpression lambda, Int32 infoId)
		{
			_lambda = lambda;
			InfoId = infoId;
		}

		public ExecutionDelegate GetExecutionDelegate()
		{
			// The cast fails at run time unless the lambda's delegate type is ExecutionDelegate.
			if (_executionDelegate == null)
				_executionDelegate = (ExecutionDelegate) this._lambda.Compile();
			return _executionDelegate;
		}

		public Int32 InfoId { get; }
	}
}
