/*
 * Wraps a failure that happened while compiling an Info. The message has the form "error in
 * {info}", and a context stack of info descriptions starts with the failing info.
 * AddToContextStack can add more entries, and ContextStack joins them with newlines.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	internal class ExpressionCompilerException : Exception
	{
		private readonly List<String> _contextStack;

		public ExpressionCompilerException(Info oninfo, Exception inner)
			: base(MakeBaseMessage(oninfo, inner), inner)
		{
			_contextStack = new List<string>();
			AddToContextStack(oninfo);
		}

		/// <summary>
		/// The doubled braces produce literal braces, so "Bad type" on an info that prints as X
		/// gives "Bad type in {X} ".
		/// </summary>
		public ExpressionCompilerException(Info oninfo, string error)
			: base(String.Format("{0} in {{{1}}} ", error, oninfo))
		{
			_contextStack = new List<string>();
			AddToContextStack(oninfo);
		}

		private static String MakeBaseMessage(Info oninfo, Exception inner)
		{
			// If formatting the info throws, the message falls back to the inner message alone.
			try
			{
				return (String.Format("{0} in {{{1}}} ", inner.Message, oninfo));
			}
			catch (Exception)
			{
				return inner.Message;
			}
		}

		public string ContextStack
		{
			get
			{
				return String.Join(Environment.NewLine, _contextStack);
			}
		}

		internal void AddToContextStack(Info info)
		{
			try
			{
				if (info is IValueInfo)
				{
					_contextStack.Add(((IValueInfo)info).FullName);
				}
				else
				{
					_contextStack.Add(String.Format("{0}", info));
				}
			}
			catch (Exception)
			{
				// When describing the info throws, its type name is recorded instead. A null info
				// formats to an empty entry without throwing.
				if (info != null)
				{
					_contextStack.Add(info.GetType().Name);
				}
			}
		}
	}
}
