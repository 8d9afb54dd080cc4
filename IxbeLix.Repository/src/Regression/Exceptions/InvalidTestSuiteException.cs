/*
 * Rule exception for an invalid test suite; it passes its message, and optionally an inner
 * exception, to the base.
 */
using System;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Regression.Exceptions
{
	public class InvalidTestSuiteException : RuleException
	{
		protected InvalidTestSuiteException(string message, Exception inner)
			: base(message, inner)
		{

		}

		public InvalidTestSuiteException(string message)
			: base(message)
		{

		}
	}
}
