/*
 * Renders a Node tree back into script text. Each node writes itself into a Buffer through
 * ToTScript. TScriptWriterContext keeps a stack of the node types being written, so a node can
 * tell whether its parent is an expression. Buffer tracks a tab indentation level and can trim
 * text from the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;


namespace IxbeLix.Runtime.Scripting
{
	internal static class TScriptWriter
	{
		public static void ToTextWriter(Node node, TextWriter writer)
		{
			writer.Write(ToString(node));
		}

		public static string ToString(Node node)
		{
			var buffer = new Buffer();
			var context = new TScriptWriterContext();
			node.ToTScript(buffer, context);

			return buffer.ToString();
		}
	}

	internal class TScriptWriterContext
	{
		private Stack<System.Type> _stack;

		public TScriptWriterContext()
		{
			_stack = new Stack<System.Type>();
		}

		public void PushNode(Node node)
		{
			_stack.Push(node.GetType());
		}

		public void PopNode()
		{
			_stack.Pop();
		}

		public bool ParentIsExpression
		{
			get
			{
				// Nodes push themselves before asking. With only one entry there is no parent;
				// otherwise ElementAt(1) is the entry just below the top, since a Stack enumerates
				// from the top.
				if (_stack.Count == 1) return false;
				var parentType = _stack.ElementAt(1);
				return parentType.IsSubclassOf(typeof(ExpressionNode)) || parentType == typeof(ObjectLiteralExpressionNode) ||
					parentType == typeof(CollectionLiteralExpressionNode);
			}
		}
	}

	internal class Buffer
	{
		private StringBuilder _buffer;
		private int _indentCount;

		public Buffer()
		{
			_buffer = new StringBuilder();
		}

		public void Indent()
		{
			_indentCount++;
		}

		public bool Outdent()
		{
			if (_indentCount > 0)
			{
				_indentCount--;
				return true;
			}

			return false;
		}

		private string LinePrefix
		{
			get { return new string('\t', _indentCount); }
		}

		public void Append(string input)
		{
			Append(input, false);
		}

		public void Append(string input, bool indent)
		{
			_buffer.AppendFormat("{0}{1}", indent ? LinePrefix : string.Empty, input);
		}

		public void AppendLine(string input)
		{
			_buffer.AppendFormat("{0}{1}\r\n", LinePrefix, input);
		}

		public void RemoveTrailingWhitespace()
		{
			_buffer = new StringBuilder(_buffer.ToString().TrimEnd(new char[] {'\r', '\n', '\t', ' '}));
		}

		public void RemoveTrailingComma()
		{
			// Drops the last two characters, such as a ", " after the final item, without checking
			// what they are.
			_buffer = _buffer.Remove(_buffer.Length - 2, 2);
		}

		public override string ToString()
		{
			return _buffer.ToString();
		}
	}
}
