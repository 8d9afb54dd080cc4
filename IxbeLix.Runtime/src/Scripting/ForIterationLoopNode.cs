/*
 * Describes the header of a for loop that iterates over a source collection. It holds the loop
 * variable's declaration (inherited) and the Source expression, and prints them as for (
 * declaration = source ). ForStatementNode builds the actual loop from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

namespace IxbeLix.Runtime.Scripting
{
	internal class ForIterationLoopNode : ForLoopNode
	{
		public ForIterationLoopNode()
			: base()
		{
		}

		public ForIterationLoopNode(ExpressionNode source)
			: base()
		{
			this.Source = source;
		}

		public ExpressionNode Source
		{
			get;
			set;
		}

		[ExcludeFromCodeCoverage]
		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.Append("for ( ", true);
			(this.Declaration as VariableDeclarationStatementNode).ToTScriptAsExpression(buffer, context);
			buffer.Append(" = ");
			this.Source.ToTScript(buffer, context);
			buffer.Append(" )\r\n");
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitForIterationLoop(this);
		}
	}
}
