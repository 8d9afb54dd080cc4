/*
 * Compiles a postfix decrement (x--) whose value is the operand before it was decremented, and
 * prints it as operand--, in parentheses when nested in another expression.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.ImplicitCasting;

	using Microsoft.Scripting;

	internal class PostFixDecrementExpressionNode : ExpressionNode
	{
		private ExpressionNode _operand;

		public ExpressionNode Operand
		{
			get { return _operand; }
		}

		public PostFixDecrementExpressionNode(ExpressionNode operand)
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
			Expression target;

			if (_operand is AssignableExpressionNode)
			{
				target = (_operand as AssignableExpressionNode).GetAssignableExpression(compiler);
			}
			else
			{
				target = _operand.GetExpression(compiler);
			}

			// EvaluateOnce hands the lambda a target that can be read and then written without
			// recomputing its parts.
			return compiler.EvaluateOnce(target, once =>
			{
				// copy holds the old value. For x = 5, copy becomes 5, x is set to 4, and the
				// block yields 5.
				ParameterExpression copy = Expression.Variable(once.Type);
				Expression assign = compiler.Assign(copy, once);
				// The subtraction goes through compiler.Operator with the Int32 constant one, so
				// reconciling a non-Int32 operand is left to the compiler's operator binding.
				Expression difference = compiler.Operator(ExpressionType.Subtract, copy, Int32Caster.One);
				Expression assignDifference = compiler.Assign(once, difference);
				return Expression.Block(new [] {copy}, new [] { assign, assignDifference, copy });
			});
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			// Parentheses are added only when the parent is an expression.
			if (context.ParentIsExpression) buffer.Append("( ");
			this._operand.ToTScript(buffer, context);
			buffer.Append("--");
			if (context.ParentIsExpression) buffer.Append(" )");
		}
	}
}
