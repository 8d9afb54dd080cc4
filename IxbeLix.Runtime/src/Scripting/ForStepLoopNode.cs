/*
 * Describes a three-part for header: an optional Declaration, Condition and Suffix, any of which
 * may be null. It prints them as for ( declaration; condition; suffix ). ForStatementNode compiles
 * the header, treating a null condition as true and a null suffix as no step.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

namespace IxbeLix.Runtime.Scripting
{
	internal class ForStepLoopNode : ForLoopNode
	{
		public ForStepLoopNode()
			: base()
		{
		}

		public ForStepLoopNode(ExpressionNode condition, ExpressionNode suffix)
			: base()
		{
			this.Condition = condition;
			this.Suffix = suffix;
		}

		public ForStepLoopNode(Node declaration, ExpressionNode condition, ExpressionNode suffix)
			: base(declaration)
		{
			this.Condition = condition;
			this.Suffix = suffix;
		}

		public ExpressionNode Condition
		{
			get;
			set;
		}

		public ExpressionNode Suffix
		{
			get;
			set;
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.Append("for ( ", true);
			if (this.Declaration != null)
			{
				// Declaration statements print in expression form, and any other declaration is
				// cast to ExpressionNode.
				if (this.Declaration is VariableDeclarationStatementNode)
				{
					(this.Declaration as VariableDeclarationStatementNode).ToTScriptAsExpression(buffer, context);
				}
				else
				{
					(this.Declaration as ExpressionNode).ToTScript(buffer, context);
				}
			}
			// Both separators are written even when parts are missing, so an all-empty header
			// prints as for ( ; ;  ).
			buffer.Append("; ");
			if (this.Condition != null)
			{
				this.Condition.ToTScript(buffer, context);
			}
			buffer.Append("; ");
			if (this.Suffix != null)
			{
				this.Suffix.ToTScript(buffer, context);
			}
			buffer.Append(" )\r\n");
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitForLoop(this);
		}

	}
}
