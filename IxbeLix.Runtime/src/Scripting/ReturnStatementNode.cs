namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;

	using IxbeLix.Runtime.Engine.Compiler;

	internal class ReturnStatementNode : StatementNode
	{
		private ExpressionNode _expr;

		public ReturnStatementNode(ExpressionNode expr)
		{
			_expr = expr;
		}

		public override bool HasReturnValue
		{
			get { return _expr != null; }
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			if (_expr == null)
			{
				// A bare return jumps to the function label with the default of its type (null for
				// a function that returns a value elsewhere).
				return Expression.Return(compiler.FunctionReturnLabel, Expression.Default(compiler.FunctionReturnLabel.Type));
			}
			// The value is boxed to object to match the function's return label.
			return Expression.Return(compiler.FunctionReturnLabel, BindingUtils.EnsureObjectResult(_expr.GetExpression(compiler)));
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.Append("return ", true);
			if (_expr != null)
			{
				_expr.ToTScript(buffer, context);
			}
			buffer.Append(";\r\n");
		}
	}
}
