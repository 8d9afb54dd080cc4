/*
 * Carries two public boolean flags, both false on a new instance.
 */
namespace IxbeLix.Runtime.Engine.Compiler
{
	internal sealed class CompileState
	{
		public CompileState()
		{
		}

		public bool CheckForMathExceptions;

		public bool ContainsDynamicExpressions;
	}
}
