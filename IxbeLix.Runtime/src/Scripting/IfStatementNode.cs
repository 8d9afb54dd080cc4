/*
 * Compiles an if statement, with an optional else clause, into a conditional expression whose
 * branches both pass through EnsureObjectResult. It prints the statement back, indenting clauses
 * that are not blocks. Validate requires a condition and an if clause, and the else clause may be
 * null.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using Microsoft.Scripting;

    using IxbeLix.Runtime.Engine.Compiler;
	
    internal class IfStatementNode : StatementNode
	{
		private ExpressionNode _condition;
		private StatementNode _ifClause;
		private StatementNode _elseClause;

		public IfStatementNode(ExpressionNode condition, StatementNode ifClause)
		{
			_condition = condition;
			_ifClause = ifClause;
		}

		public IfStatementNode(ExpressionNode condition, StatementNode ifClause, StatementNode elseClause)
		{
			_condition = condition;
			_ifClause = ifClause;
			_elseClause = elseClause;
		}

		public override bool HasReturnValue
		{
			get
			{
				// Reports a return value if either branch has one. Without an else, only the if
				// clause counts.
				return _elseClause == null
				       	? _ifClause.HasReturnValue
				       	: _ifClause.HasReturnValue || _elseClause.HasReturnValue;
			}
		}

		public override void Validate(SourceSpan span)
		{
			base.Validate(span);
			if (_condition == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementConditionForIfStatementIsInvalid(), span);
			}
			if (_ifClause == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementBodyOfIfStatementIsInvalid(), span);
			}
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
		    Expression ifExpr = _ifClause.GetExpression(compiler);
            // With no else, the false branch is the default of the if branch's type.
            Expression elseExpr = _elseClause == null
		                              ? Expression.Default(ifExpr.Type)
		                              : _elseClause.GetExpression(compiler);

		    // The condition is converted to bool. EnsureObjectResult is applied to both branches
		    // because Expression.Condition requires the two branches to have the same type.
		    return Expression.Condition(
				Expression.Convert(_condition.GetExpression(compiler), typeof(bool)),
				BindingUtils.EnsureObjectResult(ifExpr), 
                BindingUtils.EnsureObjectResult(elseExpr));
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.Append("if ( ", true);
			this._condition.ToTScript(buffer, context);
			buffer.Append(" )\r\n");
			// Block clauses print their own braces, and other clauses are indented under the
			// header.
			if (_ifClause is BlockStatementNode)
			{
				this._ifClause.ToTScript(buffer, context);
			}
			else
			{
				buffer.Indent();
				this._ifClause.ToTScript(buffer, context);
				buffer.Outdent();
			}
			if (this._elseClause != null)
			{
				// else goes on its own line, and the else clause follows with the same formatting
				// rule.
				buffer.AppendLine("else");
				if (_elseClause is BlockStatementNode)
				{
					this._elseClause.ToTScript(buffer, context);
				}
				else
				{
					buffer.Indent();
					this._elseClause.ToTScript(buffer, context);
					buffer.Outdent();
				}
			}
		}
	}
}
