/*
 * Holds the outcome of one license check: overall validity, the separate expiry, machine-name and
 * core-count results, the measured core count, and an optional failure message, all set once in
 * the constructor.
 */
using System.Runtime.CompilerServices;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
	internal class ValidationResult
	{
		public bool IsValid { get; private set; }
		public bool IsExpired { get; private set; }
		public int ActualCoreCount { get; private set; }
		public bool IsMachineNameValid { get; private set; }
		public bool IsCoreCountValid { get; private set; }
		/// <summary>
		/// Null when every check passed, since no failure branch in CreateFailureMessage assigns
		/// it.
		/// </summary>
		[CanBeNull]
		public string FailureMessage { get; private set; }

		public ValidationResult(bool isValid, bool isExpired, bool isMachineNameValid, int actualCoreCount, bool isCoreCountValid, [CanBeNull] string failureMessage)
		{
			IsValid = isValid;
			IsExpired = isExpired;
			IsMachineNameValid = isMachineNameValid;
			IsCoreCountValid = isCoreCountValid;
			ActualCoreCount = actualCoreCount;
			FailureMessage = failureMessage;
		}
	}
}
