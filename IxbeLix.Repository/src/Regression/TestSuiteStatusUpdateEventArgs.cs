/*
 * Event data that carries a status message as text; the message can also be replaced after
 * construction.
 */
using System;

namespace IxbeLix.Repository.Regression
{
	public class TestSuiteStatusUpdateEventArgs : EventArgs
	{
		public TestSuiteStatusUpdateEventArgs(string message)
		{
			this.Message = message;
		}

		public string Message { get; set; }
	}
}
