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
			// Targets the ContinueLabel of the innermost loop context.
			return Expression.Continue(compiler.FlowControlContext.ContinueLabel);
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.AppendLine("continue;");
		}
	}
}
