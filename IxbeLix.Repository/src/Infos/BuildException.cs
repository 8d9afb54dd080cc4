/*
 * Carries a build error's code and base text, and lets callers add context after construction:
 * task path steps and the source of the offending expression. Message is rebuilt on every read
 * from the base text, then the recorded steps joined with " << ", then the highlighted expression.
 * Recording larger and larger enclosing expressions keeps the first marker nested inside the outer
 * text.
 */
using IxbeLix.Annotations;
using IxbeLix.Repository.Expressions;
using System;
using System.Collections.Generic;

#nullable enable

namespace IxbeLix.Repository.Infos
{
	[PublicAPI]
	internal class BuildException : Exception
	{
		private string? _expressionSource;
		private string? _highlightedExpressionSource;
		private List<string>? _taskStack;

		public BuildException(BuildErrorMessage errorMessage)
			: base(errorMessage.ToString())
		{
			BaseErrorMessage = errorMessage.ErrorMessage;
			ErrorCode = errorMessage.AuthoringErrorCode;
		}

		public BuildException(BuildErrorMessage errorMessage, ExpressionNode? expressionNode)
			: this(errorMessage)
		{
			if (expressionNode != null)
				RecordInvalidExpressionNode(expressionNode);
		}

		public AuthoringErrorCode ErrorCode { get; }
		public string BaseErrorMessage { get; }

		public override string Message
		{
			get
			{
				string message = BaseErrorMessage;
				if (_taskStack != null && _taskStack.Count > 0)
					message += string.Join(" << ", _taskStack.ToArray());

				if (_highlightedExpressionSource != null)
					return message + " " + _highlightedExpressionSource;
				return message;
			}
		}

		public void AppendStepToTaskPath(string userStepDescription)
		{
			if (_taskStack == null)
				_taskStack = new List<string>();

			_taskStack.Add(userStepDescription);
		}

		public void RecordInvalidExpressionNode(ExpressionNode expressionNode)
		{
			RecordInvalidExpressionNode(expressionNode.ToTrimmedString());
		}

		public void RecordInvalidExpressionNode(string expression)
		{
			if (string.IsNullOrEmpty(expression))
				return;

			// The first expression recorded is wrapped whole in "[--> " and " <--]" markers.
			if (_expressionSource == null)
			{
				_expressionSource = expression;
				_highlightedExpressionSource = "[--> " + expression + " <--]";
			}
			else if ((_expressionSource != _highlightedExpressionSource) && (ContainsCount(expression, _expressionSource) == 1))
			{
				// Example: "a+b" gives "[--> a+b <--]"; then "x*(a+b)" contains "a+b" once, so the
				// highlight becomes "x*([--> a+b <--])". Zero or several matches go to the else
				// branch, which drops the markers for good.
				_highlightedExpressionSource = expression.Replace(_expressionSource, _highlightedExpressionSource);
				_expressionSource = expression;
			}
			else
			{
				_expressionSource = expression;
				_highlightedExpressionSource = expression;
			}

		}

		private int ContainsCount(string text, string find)
		{
			int count = 0;
			// Each search starts after the previous match, so matches don't overlap; find is never
			// empty here because empty expressions return early, so the loop ends.
			for (int pos = GetNextStartPosition(text, find, 0); pos != -1; pos = GetNextStartPosition(text, find, pos))
			{
				count++;
			}

			return count;
		}

		private int GetNextStartPosition(string text, string find, int startAt)
		{
			int startPos = text.IndexOf(find, startAt);
			if (startPos != -1)
				startPos += find.Length;
			return startPos;
		}
	}
}
