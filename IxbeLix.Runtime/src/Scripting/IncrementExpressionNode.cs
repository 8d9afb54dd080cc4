/*
 * Compiles a prefix increment (++x) into an add-and-assign on its operand. It prints the operand
 * as ++operand, in parentheses when nested in another expression.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.ImplicitCasting;

	using Microsoft.Scripting;

	internal class IncrementExpressionNode : ExpressionNode
	{
		private ExpressionNode _operand;

		public ExpressionNode Operand
		{
			get { return _operand; }
		}

		public IncrementExpressionNode(ExpressionNode operand)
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

			// Assignable operands supply a writable target. Any other operand is compiled as a
			// plain expression and passed on to Assign as it is.
			if (_operand is AssignableExpressionNode) 
			{
				target = (_operand as AssignableExpressionNode).GetAssignableExpression(compiler);
			}
			else
			{
				target = _operand.GetExpression(compiler);
			}

			// Prefix form: the target is written first and then read back, so the block's value is
			// the incremented value. Its object and index are evaluated once.
			return compiler.EvaluateOnce(target, once => compiler.Assign(once, compiler.Operator(ExpressionType.Add, once, Int32Caster.One)));
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			// Parentheses are added only when the parent is an expression, so ++x inside a product
			// prints as ( ++x ).
			if (context.ParentIsExpression) buffer.Append("( ");
			buffer.Append("++");
			this._operand.ToTScript(buffer, context);
			if (context.ParentIsExpression) buffer.Append(" )");
		}
	}
}
