/*
 * A catch clause that inherits the block body of `FinallyClauseNode` and adds the name of the
 * variable that receives the caught error. It replaces the inherited validation and printing with
 * catch-specific versions.
 */
using System.ServiceModel;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal class CatchClauseNode : FinallyClauseNode
	{
		#region Constructor

		public CatchClauseNode()
		{
		}

		public CatchClauseNode( BlockStatementNode b )
			: base( b )
		{
		}

		#endregion

		#region Properties

		public string ErrorVar { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// This does not call the base, so the finally rule against returning a value does not
		/// apply to catch bodies. Only a missing body is rejected before the span is recorded.
		/// </summary>
		public override void Validate( SourceSpan span )
		{
			if( Statement == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementBodyOfCatchBlockIsInvalid(), span );
			}

			Span = span;
		}

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			// `ErrorVar` is inserted verbatim, giving for example "catch( e )" followed by the
			// block.
			buffer.AppendLine( string.Format( "catch( {0} )", ErrorVar ) );
			Statement.ToTScript( buffer, context );
			buffer.Append( "\r\n" );
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitCatch(this);
		}

		#endregion
	}

}
