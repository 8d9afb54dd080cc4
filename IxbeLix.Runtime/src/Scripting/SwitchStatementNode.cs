/*
 * A switch statement node with a target, ordered case clauses and an optional default. It compiles
 * to a block that evaluates the target once into a local and then runs one conditional per
 * non-empty case. Each case's test ORs its own match with every earlier match. The default
 * statements follow unconditionally, and then the break label. The node also validates, prints and
 * reports whether any clause returns a value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal sealed class SwitchStatementNode : StatementNode
	{
		private readonly ExpressionNode _target;
		private readonly DefaultClauseNode _defaultClause;
		private List<CaseClauseNode> _caseClauses;

		#region Constructor

		public SwitchStatementNode( ExpressionNode target, List<CaseClauseNode> caseClauses, DefaultClauseNode defaultClause )
		{
			_target = target;
			_caseClauses = caseClauses;
			_defaultClause = defaultClause;
		}

		#endregion

		#region Readonly Properties

		public ExpressionNode Target
		{
			get { return _target; }
		}

		public List<CaseClauseNode> CaseClauses
		{
			get { return _caseClauses; }
		}

		public DefaultClauseNode DefaultClause
		{
			get { return _defaultClause; }
		}

		#endregion

		#region Properties

		public override bool HasReturnValue
		{
			get
			{
				// The node reports a return value if any statement in any case, or in the default
				// when present, reports one.
				bool hasReturn = _caseClauses.SelectMany( clause => clause.Statements ).Any( stmt => stmt.HasReturnValue );

				if( _defaultClause != null )
				{
					return hasReturn || _defaultClause.Statements.Any( stmt => stmt.HasReturnValue );
				}

				return hasReturn;
			}
		}

		#endregion

		#region Methods

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			// A missing target or case list is rejected, while an empty case list and a missing
			// default are both accepted.
			if( _target == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementTargetExpressionOfSwitchStatementIsInvalid(), span );
			}

			if( _caseClauses == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementCaseClausesForSwitchStatementHaveOneOrMoreSyntaxErrors(), span );
			}
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// Only a break label is created, with a null continue label. Every clause body is
			// compiled while this context is pushed, so `break` inside a case jumps to the label
			// appended at the end.
			var flowCtx = new FlowControlContext( Expression.Label(), null );
			compiler.PushFlowControlContext( flowCtx );

			var testExpr = _target.GetExpression( compiler );
			// The target is evaluated exactly once. Its value is kept in an unnamed local that is
			// declared only in the result block.
			var testVar = Expression.Variable( testExpr.Type );
			var testAssign = Expression.Assign( testVar, testExpr );


			Expression condition = null;
			var exprs = new List<Expression>();
			exprs.Add( testAssign );

			foreach( CaseClauseNode clause in _caseClauses )
			{
				var assertion = compiler.Operator( ExpressionType.Equal, testVar, clause.MatchValue.GetExpression( compiler ) );
				// The condition accumulates across cases. For cases 1, 2 and 3, case 2 runs when
				// t==1 Or t==2, and case 3 when any of the three matched. Once a case matches,
				// later bodies also run until a break. A case with no statements still adds its
				// match, so "case 1: case 2: x" runs x for 1 or 2.
				condition = (condition == null ? assertion : compiler.Operator( ExpressionType.Or, condition, assertion ));

				var stmts = clause.Statements.Select( s => s.GetExpression( compiler ) ).ToList();
				if( stmts.Count > 0 )
				{
					var body = Expression.Block( stmts );
					var defaultBody = Expression.Default( body.Type );
					// The result of `compiler.Operator` is converted to bool so it can serve as
					// the conditional's test.
					var test = Expression.Convert( condition, typeof( bool ));
					// Both branches go through `EnsureObjectResult`, because
					// `Expression.Condition` requires both branches to have the same type.
					exprs.Add( Expression.Condition( test, BindingUtils.EnsureObjectResult( body ), BindingUtils.EnsureObjectResult( defaultBody ) ) );
				}
			}

			if( _defaultClause != null )
			{
				var defaultStmts = _defaultClause.Statements.Select( s => s.GetExpression( compiler ) ).ToList();
				if( defaultStmts.Count > 0 )
				{
					// The default statements are appended without any test, so they run whenever
					// control reaches them without a break. That includes the case where no case
					// matched.
					exprs.Add( Expression.Block( defaultStmts ) );
				}
			}

			// The break label is appended last, so a break from any case or from the default exits
			// the whole switch.
			exprs.Add( Expression.Label( flowCtx.BreakLabel ) );

			// The flow context is popped only after every clause has been compiled, matching the
			// push at the top.
			var result = Expression.Block( new ParameterExpression[] {testVar}, exprs );
			compiler.PopFlowControlContext();
			return result;
		}

		#region ToTScript

		[ExcludeFromCodeCoverage]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// The output looks like "switch( target )", then braces around the indented cases,
			// with the default printed last.
			buffer.Append( "switch( ", true );
			_target.ToTScript( buffer, context );
			buffer.Append( " )\r\n" );
			buffer.AppendLine( "{" );
			buffer.Indent();
			_caseClauses.ForEach( clause => clause.ToTScript( buffer, context ) );

			if( _defaultClause != null ) _defaultClause.ToTScript( buffer, context );

			buffer.Outdent();
			buffer.AppendLine( "}\r\n" );
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitSwitch(this);
		}

		#endregion

		#region Recovery

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			// Recovery replaces a null case list with an empty one so that iteration in printing
			// and compilation does not fail.
			if( _caseClauses == null )
			{
				_caseClauses = new List<CaseClauseNode>();
			}
		}

		#endregion

		#endregion
	}
}
