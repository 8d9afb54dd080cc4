/*
 * Root of the script syntax tree. Every node carries a source span set by Validate, can print
 * itself as script text, and accepts visitors. ToTScript keeps the writer context's node stack in
 * step around each node's own _ToTScript.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using Microsoft.Scripting;

	using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal abstract class Node
	{
		protected Node()
		{
		}

		public virtual void Validate(SourceSpan span)
		{
			// Subclasses call base.Validate first, so the span is set before they throw on a
			// missing child.
			Span = span;
		}

		public SourceSpan Span
		{
			get;
			set;
		}

		public virtual bool IsNil
		{
			get
			{
				return false;
			}
		}

		public void ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			// The push and pop bracket the subclass call, so context queries made inside
			// _ToTScript see this node on the stack.
			context.PushNode(this);
			this._ToTScript(buffer, context);
			context.PopNode();
		}

		public abstract void _ToTScript(Buffer buffer, TScriptWriterContext context);

		internal virtual void Recover()
		{
		}

		internal virtual Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitNode(this);
		}

		internal virtual Node VisitChildren(AbstractSyntaxTreeVisitor visitor)
		{
			// By default the node is returned unchanged.
			return this;
		}
	}
}
