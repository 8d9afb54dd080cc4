/*
 * Returns an ExecutionDelegate that was already built, exactly as it was given, together with its
 * InfoId.
 */
using System;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal sealed class PassthroughExecutionDelegateWrapper : IExecutionDelegateWrapper
	{
		private readonly ExecutionDelegate _executionDelegate;

		public PassthroughExecutionDelegateWrapper(ExecutionDelegate executionDelegate, Int32 infoId)
		{
			_executionDelegate = executionDelegate;
			InfoId = infoId;
		}

		/// <summary>
		/// This is implemented explicitly, so it can only be called through
		/// IExecutionDelegateWrapper.
		/// </summary>
		ExecutionDelegate IExecutionDelegateWrapper.GetExecutionDelegate() { return _executionDelegate; }

		public Int32 InfoId { get; }
	}
}
