/*
 * A throw statement node holding the value expression to throw. It compiles through
 * `compiler.Throw`. Inside a catch body it first checks at run time whether the value is already
 * an error and, if so, rethrows the current exception.
 */
using System.Linq.Expressions;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal class ThrowStatementNode : StatementNode
	{
		private ExpressionNode _expr;

		public ThrowStatementNode( ExpressionNode expr )
		{
			_expr = expr;
		}

		/// <summary>
		/// A throw never yields a value, so it never counts as a return.
		/// </summary>
		public override bool HasReturnValue
		{
			get { return false; }
		}

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if( _expr == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementThrowStatementHasInvalidSyntax(), span );
			}
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			var expr = _expr.GetExpression( compiler );
			var throwExpr = compiler.Throw( expr );

			// `TryStatementNode` pushes the catch context only while it compiles a catch body, and
			// `Expression.Rethrow` is valid only inside a catch handler. There, a `ScriptError` or
			// `Exception` value rethrows the active exception, and any other value goes through
			// `compiler.Throw`.
			if( compiler.InCatchContext )
			{
				return Expression.Condition(
					Expression.OrElse(
						Expression.TypeIs( expr, typeof( ScriptError ) ),
						Expression.TypeIs( expr, typeof( System.Exception ) ) ),
					Expression.Rethrow(),
					throwExpr );
			}
			else
			{
				return throwExpr;
			}
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			buffer.Append( "throw ", true );
			_expr.ToTScript( buffer, context );
			buffer.Append( ";\r\n" );
		}
	}
}
