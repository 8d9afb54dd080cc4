using System.Diagnostics.CodeAnalysis;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	internal class FinallyClauseNode : Node
	{
		#region Constructor

		public FinallyClauseNode()
		{
		}

		public FinallyClauseNode( BlockStatementNode b )
		{
			Statement = b;
		}

		#endregion

		#region Properties

		public BlockStatementNode Statement { get; set; }

		#endregion

		#region Accessors

		public override void Validate( SourceSpan span )
		{
			base.Validate( span );

			if( Statement == null )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatmentBodyofFinallyBlockIsInvalid(), span );
			}

			// A finally body must not return a value, because a return there would replace the
			// outcome of the try or catch.
			if( Statement.HasReturnValue )
			{
				throw new ScriptParserException( RuntimeErrorMessageFactory.StatementBodyOfFinallyBlockCannotReturnAValue(), span );
			}
		}

		#endregion

		#region ToTScript

		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			buffer.AppendLine( "finally" );
			Statement.ToTScript( buffer, context );
			buffer.Append( "\r\n" );
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitFinally(this);
		}

		#endregion
	}

}
