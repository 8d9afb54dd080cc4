/*
 * Halts the engine. IntermediateResult starts true and callers may reset it.
 */
using System;

namespace IxbeLix.Runtime
{
	internal class HaltEngineException : ApplicationException
	{
		public HaltEngineException(String message)
			: base(message)
		{
			IntermediateResult = true;
		}

		public bool IntermediateResult { get; set; }
	}
}
