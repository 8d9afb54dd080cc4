/*
 * Compiles a do-while loop, whose body runs at least once, into a LINQ expression loop guarded by
 * a boolean flag, and writes it back as do ... while ( condition ); text. The body is compiled
 * while its own break and continue labels are pushed on the compiler, so break and continue inside
 * it target this loop. Validate rejects a missing condition or body, and Recover fills a missing
 * body with an empty block.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using Microsoft.Scripting;

    using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Engine.Logic;
	using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal sealed class DoStatementNode : StatementNode
	{
		private readonly ExpressionNode _condition;
		private StatementNode _stmt;

		public ExpressionNode Condition
		{
			get { return _condition; }
		}

		public StatementNode Stmt
		{
			get { return _stmt; }
		}

		public DoStatementNode(ExpressionNode condition, StatementNode statement)
		{
			_condition = condition;
			_stmt = statement;
		}

		public override bool HasReturnValue
		{
			get { return _stmt.HasReturnValue; }
		}

		[ExcludeFromCodeCoverage]
		public override bool IsNil
		{
			get { return _condition == null || _stmt == null; }
		}

		public override void Validate(SourceSpan span)
		{
			base.Validate(span);
			if (_condition == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementConditionForDoStatementIsInvalid(), span);
			}
			if (_stmt == null)
			{
				throw new ScriptParserException(RuntimeErrorMessageFactory.StatementBodyOfDoStatementIsInvalid(), span);
			}
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			// Each loop gets fresh labels, passed in FlowControlContext's constructor order: break
			// first, then continue.
			FlowControlContext context = new FlowControlContext(Expression.Label(), Expression.Label());
			compiler.PushFlowControlContext(context);
			Expression body = _stmt.GetExpression(compiler);
			// The context is popped before the condition is compiled, which restores the enclosing
			// loop's labels.
			compiler.PopFlowControlContext();

			ParameterExpression enter = Expression.Variable(typeof(bool));
			// enter starts true, so the first test passes without evaluating the condition.
			// Example: with a condition that is false from the start, the body runs once, enter
			// becomes false, and the next pass jumps to BreakLabel.
			Expression initializeEnter = Expression.Assign(enter, Function.TrueExpression);
			// The condition is converted to bool after each pass through the body; a continue
			// jumps to the ContinueLabel just before this step, so the condition is still tested.
			Expression assignEnter = Expression.Assign(enter, Expression.Convert(_condition.GetExpression(compiler), typeof(bool)));
			// The loop's break target is BreakLabel, so the else branch's Goto and any break in
			// the body both leave the loop there.
			Expression loop =
				Expression.Loop(
					Expression.IfThenElse(
						enter,
						Expression.Block(
							body,
							Expression.Label(context.ContinueLabel),
							assignEnter),
						Expression.Goto(context.BreakLabel)),
					context.BreakLabel);
			return Expression.Block(new[] { enter }, new[] { initializeEnter, loop });
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.AppendLine("do");
			this._stmt.ToTScript(buffer, context);
			buffer.Append("while ( ", true);
			this._condition.ToTScript(buffer, context);
			buffer.Append(" );\r\n\r\n");
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitDo(this);
		}

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			if (_stmt == null) _stmt = new BlockStatementNode(new System.Collections.Generic.List<StatementNode>());
		}
	}
}
