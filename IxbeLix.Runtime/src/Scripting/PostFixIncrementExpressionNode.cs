/*
 * Compiles a postfix increment (x++) whose value is the operand before it was incremented, and
 * prints it as operand++, in parentheses when nested in another expression.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.ImplicitCasting;
	using Microsoft.Scripting;

	internal class PostFixIncrementExpressionNode : ExpressionNode
	{
		private ExpressionNode _operand;

		public ExpressionNode Operand
		{
			get { return _operand; }
		}

		public PostFixIncrementExpressionNode(ExpressionNode operand)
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
				// copy keeps the old value. For x = 5, copy becomes 5, x is set to 6, and the
				// block yields 5.
				ParameterExpression copy = Expression.Variable(once.Type);
				Expression assign = compiler.Assign(copy, once);
				// Adds the Int32 constant one to the copy through the compiler's operator binding,
				// which is where non-Int32 targets get cast.
				Expression sum = compiler.Operator(ExpressionType.Add, copy, Int32Caster.One);
				Expression assignSum = compiler.Assign(once, sum);
				// copy is declared as a variable of this block and is its last expression, so the
				// block's value is the value from before the increment.
				return Expression.Block(new[] {copy}, new[] {assign, assignSum, copy});
			});
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			// Parentheses are added only when the parent is an expression.
			if (context.ParentIsExpression) buffer.Append("( ");
			this._operand.ToTScript(buffer, context);
			buffer.Append("++");
			if (context.ParentIsExpression) buffer.Append(" )");
		}
	}
}
