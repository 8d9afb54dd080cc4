/*
 * A `var` declaration statement that holds a list of declarator expressions. Validation checks
 * each one. Compilation yields a block of their expressions, whose value is the last declarator's.
 * It prints either as a statement ending in ";" or, through `ToTScriptAsExpression`, without the
 * semicolon. `DeclaredVariableNames` reads the identifier of each declarator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal class VariableDeclarationStatementNode : StatementNode
	{
		private List<ExpressionNode> _decls;

		#region Constructor

		public VariableDeclarationStatementNode( List<ExpressionNode> decls )
		{
			_decls = decls;
		}

		#endregion

		#region Properties

		public override bool HasReturnValue
		{
			get { return false; }
		}

		internal List<ExpressionNode> Decls
		{
			get { return _decls; }
		}

		#endregion

		#region Methods

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			// A null list is rejected, and then every declarator is validated against the same
			// span as the statement.
			if( _decls == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementDeclarationStatementHasInvalidSyntax(), span );
			}

			foreach( var expr in _decls )
			{
				expr.Validate( span );
			}
		}

		public IEnumerable<string> DeclaredVariableNames
		{
			get
			{
				// Each element must be an `IdentifierDeclarationExpressionNode`. For any other
				// node, `as` gives null and reading `Id` throws.
				return _decls.Select(node => (node as IdentifierDeclarationExpressionNode).Id);
			}
		}

		protected override Expression _GetExpression( ScriptCompiler compiler )
		{
			// `Expression.Block` needs at least one expression, so an empty declarator list throws
			// here.
			return Expression.Block( _decls.Select( node => node.GetExpression( compiler ) ) );
		}

		internal void ToTScriptAsExpression( Buffer buffer, TScriptWriterContext context )
		{
			// The node is pushed onto the writer context while its script is produced and popped
			// after, as in the statement form's surrounding calls.
			context.PushNode( this );

			var buff = GetScript( context );

			// Trimming ';' strips semicolons from both ends, so "var a = 1, b;" becomes "var a =
			// 1, b".
			buffer.Append(
				buff.Trim(';')
				);

			context.PopNode();
		}

		#region ToTScript

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			var buff = GetScript( context );

			buffer.AppendLine( buff );
		}

		private string GetScript( TScriptWriterContext context )
		{
			var buff = new Buffer();
			buff.Append( "var " );

			foreach( var expr in _decls )
			{
				expr.ToTScript( buff, context );
				// Every declarator is followed by ", ". `RemoveTrailingComma` removes the last
				// separator when there is at least one declarator, so "var a, b, " ends as "var a,
				// b;". With none, the result is "var ;".
				buff.Append( ", " );
			}

			if( _decls.Count > 0 )
			{
				buff.RemoveTrailingComma();
			}

			buff.Append( ";" );

			return buff.ToString();
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitVariableDeclaration(this);
		}

		#endregion

		#endregion
	}

}
