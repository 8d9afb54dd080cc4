/*
 * Immutable pair of an example usage expression and its result text for a rule function.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public sealed class RuleFunctionExample
	{
		private readonly string _usage, _result;

		public RuleFunctionExample(string usage, string result)
		{
			_usage = usage;
			_result = result;
		}

		public string Usage
		{
			get { return _usage; }
		}

		public string Result
		{
			get { return _result; }
		}
	}
}
