/*
 * Compiles a break statement into a jump to the break label of the innermost flow-control context
 * on the compiler, and prints it back as break;.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;

	internal sealed class BreakStatementNode : StatementNode
	{
		public override bool HasReturnValue
		{
			get { return false; }
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			return Expression.Break(compiler.FlowControlContext.BreakLabel, Expression.Empty());
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.AppendLine("break;");
		}
	}
}
