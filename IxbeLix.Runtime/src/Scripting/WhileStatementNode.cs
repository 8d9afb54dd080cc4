/*
 * A while loop node. It compiles to `Expression.Loop`, whose body tests the condition on each pass
 * and either runs the statement or jumps to the break label. The continue label returns control to
 * the test. It prints "while ( condition )" followed by the body, indenting bodies that are not
 * blocks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal sealed class WhileStatementNode : StatementNode
	{
		private readonly ExpressionNode _condition;
		private StatementNode _stmt;

		#region Readonly Properties

		public ExpressionNode Condition
		{
			get { return _condition; }
		}

		public StatementNode Stmt
		{
			get { return _stmt; }
		}

		#endregion

		#region Constructor

		public WhileStatementNode( ExpressionNode condition, StatementNode statement )
		{
			_condition = condition;
			_stmt = statement;
		}

		#endregion

		#region Properties

		public override bool HasReturnValue
		{
			// A body reporting a return value makes the loop report one too. A null body throws,
			// which `Validate` rejects earlier.
			get { return _stmt.HasReturnValue; }
		}

		#endregion

		#region Methods

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if( _condition == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementConditionForWhileLoopIsInvalid(), span );
			}

			if( _stmt == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementBodyOfWhileLoopIsInvalid(), span );
			}
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// Unlike switch, both a break label and a continue label are created.
			var flowCtx = new FlowControlContext( Expression.Label(), Expression.Label() );

			// The condition is compiled before the flow context is pushed, so only the body is
			// compiled with this loop's labels active. Break and continue in the body therefore
			// target this loop.
			var test = _condition.GetExpression( compiler );
			compiler.PushFlowControlContext( flowCtx );
			var body = _stmt.GetExpression( compiler );
			compiler.PopFlowControlContext();

			// `Expression.Loop` places the continue label at the start of each pass, so `continue`
			// re-tests the condition. The break label follows the loop, so a false test leaves it.
			// The test is converted to bool for `IfThenElse`.
			return Expression.Loop(
					Expression.IfThenElse(
						Expression.Convert( test, typeof( bool ) ),
						body,
						Expression.Goto( flowCtx.BreakLabel )
					),
					flowCtx.BreakLabel,
					flowCtx.ContinueLabel
				);
		}

		#region ToTScript

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			buffer.Append( "while ( ", true );
			_condition.ToTScript( buffer, context );
			buffer.Append( " )\r\n" );

			// A block body prints its own layout. Any other statement is indented one level under
			// the header.
			if( _stmt is BlockStatementNode )
			{
				_stmt.ToTScript( buffer, context );
			}
			else
			{
				buffer.Indent();
				_stmt.ToTScript( buffer, context );
				buffer.Outdent();
			}
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitWhile(this);
		}

		#endregion

		#region Recovery

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			// Recovery replaces a missing body with an empty block, so `HasReturnValue` and
			// printing do not dereference null.
			if( _stmt == null )
			{
				_stmt = new BlockStatementNode( new System.Collections.Generic.List<StatementNode>() );
			}
		}

		#endregion

		#endregion
	}

}
