namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using IxbeLix.Runtime.Engine.Compiler;
	using Microsoft.Scripting;

	internal class TypeOfExpressionNode : ExpressionNode
	{
		private ExpressionNode _operand;

		public ExpressionNode Operand
		{
			get { return _operand; }
		}

		public TypeOfExpressionNode(ExpressionNode operand)
		{
			_operand = operand;
		}

		public override void Validate(SourceSpan span)
		{
			base.Validate(span);
			if (_operand == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.ExpressionOperandIsInvalid(), span);
			}
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			// The result is the runtime GetType of the operand's value, called on it as an object,
			// so a script object's own members are not searched for it.
			return BindingUtils.EnsureObjectResult(Expression.Call(BindingUtils.EnsureObjectResult(_operand.GetExpression(compiler)), typeof(object).GetMethod("GetType")));
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			if (context.ParentIsExpression) buffer.Append("( ");
			// Written with a trailing space so the operand text does not run into the keyword.
			buffer.Append("typeof ");
			this._operand.ToTScript(buffer, context);
			if (context.ParentIsExpression) buffer.Append(" )");
		}
	}
}
