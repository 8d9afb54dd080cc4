/*
 * Represents one `case` clause of a switch. It reuses the statement list and printing of
 * `DefaultClauseNode`, replacing only the label with the match value and a colon. Visitors are
 * sent to the switch-case visit, and recovery fills in a missing match value.
 */
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Runtime.Scripting
{
	internal sealed class CaseClauseNode : DefaultClauseNode
	{
		#region Constructor

		public CaseClauseNode()
		{
		}

		[ExcludeFromCodeCoverage]
		public CaseClauseNode( ExpressionNode matchValue, System.Collections.Generic.List<StatementNode> statements )
		{
			MatchValue = matchValue;
			Statements = statements;
		}

		#endregion

		#region Properties

		public ExpressionNode MatchValue { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// The base `_ToTScript` calls this label writer before it prints the statements. The label
		/// is the printed match expression followed by ":" and CRLF.
		/// </summary>
		internal override void WriteLabel( Buffer buffer, TScriptWriterContext context )
		{
			MatchValue.ToTScript( buffer, context );
			buffer.Append( ":\r\n" );
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitSwitchCase(this);
		}

		#endregion

		#region Recovery

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			// Printing and compiling both dereference `MatchValue`, so recovery puts a
			// `NullExpressionNode` in its place.
			if( MatchValue == null )
			{
				MatchValue = new NullExpressionNode();
			}
		}

		#endregion
	}

}
