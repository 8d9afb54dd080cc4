/*
 * Carries a percentage and a status text for each DefComparer progress report, set only through
 * the constructor.
 */
using System;

namespace IxbeLix.Repository.Differences
{
	public class DefComparerProgressEventArgs : EventArgs
	{
		public int PercentComplete { get; private set; }

		public string Status { get; private set; }


		public DefComparerProgressEventArgs(int percentComplete, string status)
		{
			PercentComplete = percentComplete;
			Status = status;
		}
	}
}
