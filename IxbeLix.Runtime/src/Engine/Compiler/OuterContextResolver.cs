/*
 * Tracks, as a stack, the invocation details of the lambdas currently being compiled.
 * StartLambdaCompile and EndLambdaCompile must be called in pairs.
 */
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal sealed class OuterContextResolver
	{
		private readonly Stack<LambdaInvocationDetails> _details = new Stack<LambdaInvocationDetails>();
		private readonly Stack<LambdaInvocationDetails> _breadCrumbs = new Stack<LambdaInvocationDetails>();

		public void StartLambdaCompile(LambdaInvocationDetails details) { _details.Push(details); }

		public void EndLambdaCompile() { _details.Pop(); }

		public void TrackOuterContextForDynamicInvocation()
		{
			if (_details.Any()) _details.Peek().RequiresOuterContext = true;
		}

		public void StartOuterContextScope()
		{
			if (!_details.Any()) return;

			// The current lambda is set aside, so its enclosing lambda becomes the top until
			// EndOuterContextScope pushes the current one back. For example, with outer A and
			// inner B, this leaves A on top and marks B.
			var details = _details.Pop();
			details.RequiresOuterContext = true;
			_breadCrumbs.Push(details);
		}

		public void EndOuterContextScope()
		{
			if (_breadCrumbs.Any()) _details.Push(_breadCrumbs.Pop());
		}
	}
}
