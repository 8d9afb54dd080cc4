/*
 * Compiles unary minus as multiplication by the Int32 constant -1 through the compiler's operator
 * binding, and prints it as -operand.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using Microsoft.Scripting;

	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.ImplicitCasting;

	internal class UnaryMinusExpressionNode : ExpressionNode
	{
		private ExpressionNode _operand;

		public ExpressionNode Operand
		{
			get { return _operand; }
		}

		public UnaryMinusExpressionNode(ExpressionNode operand)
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
			// For an operand of 7 the result is 7 * -1 = -7. For operands that are not Int32,
			// reconciling the two types is left to Operator.
			return compiler.Operator(
				ExpressionType.Multiply, 
                this._operand.GetExpression(compiler), 
                Expression.Constant(-1));
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			// Parentheses are added only when the parent is an expression, so -x inside a sum
			// prints as ( -x ).
			if (context.ParentIsExpression) buffer.Append("( ");
			buffer.Append("-");
			this._operand.ToTScript(buffer, context);
			if (context.ParentIsExpression) buffer.Append(" )");
		}
	}
}
