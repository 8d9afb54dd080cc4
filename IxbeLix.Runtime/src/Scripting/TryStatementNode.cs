/*
 * A try statement node with a block body and an optional catch, an optional finally, or both.
 * Compilation picks `TryFinally`, `TryCatch` or `TryCatchFinally`. The catch handler catches
 * `System.Exception` and wraps it in a new `ScriptError`. That wrapper is assigned to the script's
 * error variable before the catch body runs, and the catch body is compiled in catch context so
 * throws inside it can rethrow.
 */
using System;
using System.Linq.Expressions;
using Microsoft.Scripting;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Scripting
{
	internal class TryStatementNode : StatementNode
	{
		private BlockStatementNode _stmt;
		private CatchClauseNode _catchClause;
		private FinallyClauseNode _finallyClause;

		#region Constructor

		public TryStatementNode( BlockStatementNode statement, CatchClauseNode catchClause, FinallyClauseNode finallyClause )
		{
			_stmt = statement;
			_catchClause = catchClause;
			_finallyClause = finallyClause;
		}

		#endregion

		#region Properties

		public override bool HasReturnValue
		{
			// The body and the catch body are checked, but the finally body is not, since
			// `FinallyClauseNode.Validate` already forbids it from returning a value.
			get { return _stmt.HasReturnValue || (_catchClause != null && _catchClause.Statement.HasReturnValue); }
		}

		public BlockStatementNode Stmt
		{
			get { return _stmt; }
		}

		public CatchClauseNode CatchClause
		{
			get { return _catchClause; }
		}

		public FinallyClauseNode FinallyClause
		{
			get { return _finallyClause; }
		}

		#endregion

		#region Accessors

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if( _stmt == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementBodyOfTryStatementIsInvalid(), span );
			}

			// At least one of catch and finally must be present.
			if( _catchClause == null && _finallyClause == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementTryStatementMustContainAtLeastOneCatchClauseOrFinallyClause(), span );
			}
		}

		#endregion

		#region Methods

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// The same rule is enforced again at compile time with an engine exception, for nodes
			// that were never validated.
			if( _catchClause == null && _finallyClause == null )
				throw EngineExceptionFactory.StatementMustDefineACatchBlockOrAFinallyBlockOrBoth();

			Expression exprTryStatement = null;

			if( _catchClause == null )
			{
				// With no catch, the try body and the finally block are used exactly as compiled.
				exprTryStatement = Expression.TryFinally(
					_stmt.GetExpression( compiler ),
					_finallyClause.Statement.GetExpression( compiler )
					);
			}
			else
			{
				// The script's error variable is resolved or created as object in the current
				// scope before the catch body is compiled, so references to it inside the body
				// resolve to this variable.
				var errVar = compiler.GetOrMakeVariable( _catchClause.ErrorVar, typeof( System.Object ) );

				ParameterExpression errorParm = Expression.Variable( typeof( System.Exception ) );
				// The catch context is pushed only around the catch body, which lets
				// `ThrowStatementNode` inside it emit a rethrow. The try body is compiled after
				// the pop, outside that context.
				compiler.PushCatchContext();
				var exprCatchBlockStatement = _catchClause.Statement.GetExpression( compiler );
				compiler.PopCatchContext();

				// Both the try body and the handler pass through `EnsureObjectResult`, because try
				// and catch expressions must share a type.
				var exprTryBlockStatement = BindingUtils.EnsureObjectResult( _stmt.GetExpression( compiler ) );

				// The handler first stores `new ScriptError(caught exception)` into the error
				// variable and then runs the catch body, so the block's value comes from the catch
				// body.
				var exprCatchBlockStatements = BindingUtils.EnsureObjectResult(
						Expression.Block(
							new Expression[]
							{
								compiler.Assign( errVar, Expression.New( typeof(ScriptError).GetConstructor( new Type[] { typeof(System.Exception) } ), errorParm ) ),
								exprCatchBlockStatement
							} )
						);

				var clause = Expression.Catch( errorParm, exprCatchBlockStatements );

				if( _finallyClause == null )
				{
					exprTryStatement = Expression.TryCatch(
						exprTryBlockStatement,
						new CatchBlock[] { clause }
						);
				}
				else
				{
					exprTryStatement = Expression.TryCatchFinally( exprTryBlockStatement, BindingUtils.EnsureObjectResult( _finallyClause.Statement.GetExpression( compiler ) ), new CatchBlock[] { clause } );
				}

				// The result is wrapped in a block that lists `errorParm` as a block variable.
				exprTryStatement = Expression.Block( new ParameterExpression[] {errorParm}, new Expression[] { exprTryStatement } );
			}
			return exprTryStatement;
		}

		#region ToTScript

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// Parts are printed in the order try, catch, then finally, each only when present.
			buffer.AppendLine( "try" );
			_stmt.ToTScript( buffer, context );

			if( _catchClause != null )
			{
				_catchClause.ToTScript( buffer, context );
			}

			if( _finallyClause != null )
			{
				_finallyClause.ToTScript( buffer, context );
			}
		}

		#endregion

		#region Recovery

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			// Recovery replaces each missing part with an empty node: an empty block body, a bare
			// catch clause, or a bare finally clause.
			if( _stmt == null )
			{
				_stmt = new BlockStatementNode( new System.Collections.Generic.List<StatementNode>() );
			}

			if( _catchClause == null )
			{
				_catchClause = new CatchClauseNode();
			}

			if( _finallyClause == null )
			{
				_finallyClause = new FinallyClauseNode();
			}
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitTry(this);
		}

		#endregion

		#endregion
	}

}
