namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;

	internal sealed class ContinueStatementNode : StatementNode
	{
		public override bool HasReturnValue
		{
			get { return false; }
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			// Targets the ContinueLabel of the innermost loop context; a switch that no loop
			// encloses has none, which is the same error as no context.
			var continueLabel = compiler.FlowControlContext.ContinueLabel;
			if (continueLabel == null)
				throw new System.NotSupportedException(RuntimeErrorMessageFactory.InvalidUseOfBreakContinueStatement().ErrorMessage);
			return Expression.Continue(continueLabel);
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.AppendLine("continue;");
		}
	}
}
