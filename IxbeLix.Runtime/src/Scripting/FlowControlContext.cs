/*
 * Immutable pair of label targets that loop compilation pushes on the compiler. Break statements
 * jump to BreakLabel, and continue statements to ContinueLabel, of the innermost context.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Linq.Expressions;

	internal sealed class FlowControlContext
	{
		private readonly LabelTarget _breakLabel;
		private readonly LabelTarget _continueLabel;

		public FlowControlContext(LabelTarget breakLabel, LabelTarget continueLabel)
		{
			_breakLabel = breakLabel;
			_continueLabel = continueLabel;
		}

		public LabelTarget ContinueLabel
		{
			get { return _continueLabel; }
		}

		public LabelTarget BreakLabel
		{
			get { return _breakLabel; }
		}
	}
}
