using System;
using System.Collections.Generic;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// A call of a user (template) function, read as the expressions of its arguments by
	/// argument name.
	/// </summary>
	internal sealed class UserFunctionExpression
	{
		private readonly Dictionary<string, string> _argumentsByName = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public UserFunctionExpression(FunctionNode functionNode, TemplatePlaceholderDefCollection placeholders)
		{
			if (functionNode == null)
				throw new ArgumentNullException(nameof(functionNode));

			ArgumentListNode arguments = functionNode.Arguments;
			List<string> names = arguments.MemberNames;
			if (names == null)
				return;

			for (int i = 0; i < arguments.Count; i++)
			{
				// positional arguments are found by the name of the placeholder at their index
				string name = arguments.HasNamedArgs || i >= placeholders.Count ? names[i] : placeholders[i].Name;
				if (string.IsNullOrEmpty(name) || _argumentsByName.ContainsKey(name))
					continue;
				_argumentsByName.Add(name, arguments[i].BuildNodeExpression());
			}
		}

		/// <summary>
		/// Gets the names of the named arguments.
		/// </summary>
		public IEnumerable<string> ArgNames
		{
			get { return _argumentsByName.Keys; }
		}

		/// <summary>
		/// Returns the expression text of the argument with the given name, or an empty string
		/// when the call has no such argument.
		/// </summary>
		public string GetExpressionForArgName(string argName)
		{
			string expression;
			return argName != null && _argumentsByName.TryGetValue(argName, out expression) ? expression : string.Empty;
		}
	}
}
