/*
 * A switch clause node that holds an ordered statement list. It prints itself as a label from the
 * overridable `WriteLabel`, followed by its statements. The case clause derives from it and
 * changes only the label. It is also what `SwitchStatementNode` uses for its optional default
 * section.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace IxbeLix.Runtime.Scripting
{
	internal class DefaultClauseNode : Node
	{
		#region Constructor

		public DefaultClauseNode()
		{
		}

		[ExcludeFromCodeCoverage]
		public DefaultClauseNode( List<StatementNode> statements )
		{
			Statements = statements;
		}

		#endregion

		#region Methods

		[ExcludeFromCodeCoverage]
		internal virtual void WriteLabel( Buffer buffer, TScriptWriterContext context )
		{
			buffer.AppendLine( "default:" );
		}

		#endregion

		#region Properties

		public List<StatementNode> Statements { get; set; }

		#endregion

		#region ToTScript

		[ExcludeFromCodeCoverage]
		public override void _ToTScript( Buffer buffer, TScriptWriterContext context )
		{
			WriteLabel( buffer, context );
			// Layout depends on the count. With two or more statements they are wrapped in "{" and
			// "}" lines around indented output. With exactly one, a line break follows the label
			// and the statement is indented. With none, only the label and a trailing line break
			// are written.
			if( Statements.Count > 0 )
			{
				if( Statements.Count > 1 )
				{
					buffer.AppendLine( "{" );
				}
				else
				{
					buffer.Append( "\r\n" );
				}
				buffer.Indent();

				Statements.ForEach( stmt => stmt.ToTScript( buffer, context ) );

				buffer.Outdent();
				if( Statements.Count > 1 )
				{
					buffer.AppendLine( "}" );
				}
			}
			buffer.Append( "\r\n" );
		}

		#endregion

		#region Accessors

		internal override Node Accept( IntelliSense.Parser.AbstractSyntaxTreeVisitor visitor )
		{
			return visitor.VisitSwitchDefault(this);
		}

		#endregion

		#region Recovery

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			// `_ToTScript` and `SwitchStatementNode` read `Statements` directly, so recovery
			// replaces null with an empty list.
			if( Statements == null )
			{
				Statements = new List<StatementNode>();
			}
		}

		#endregion
	}

}
