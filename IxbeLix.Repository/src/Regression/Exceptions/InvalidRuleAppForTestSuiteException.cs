/*
 * Exception that carries the ids of the tests and data states that will not run against a rule
 * application. Both lists go into a readable message and also travel through the string state that
 * GetState writes and LoadState reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Regression.Exceptions
{
	public class InvalidRuleAppForTestSuiteException : RuleException
	{
		private List<Guid> _invalidDataStateIds;
		private List<Guid> _invalidTestIds;

        /// <summary>
        /// Both collections must be non-null, since their counts are read. Each count picks a
        /// singular or plural noun and adds nothing when it is zero.
        /// </summary>
        private static string GenerateMessage(ICollection<Guid> invalidDataStateIds, ICollection<Guid> invalidTestIds)
		{
            StringBuilder builder = new StringBuilder();

            if (invalidTestIds.Count > 1)
            {
                builder.Append(string.Format("{0} Tests, ", invalidTestIds.Count));
            }
            else if (invalidTestIds.Count == 1)
            {
                builder.Append(string.Format("{0} Test, ", invalidTestIds.Count));
            }

            // Example: two tests and one data state build "2 Tests, 1 Data State, " before the
            // trailing comma is trimmed.
            if (invalidDataStateIds.Count > 1)
            {
                builder.Append(string.Format("{0} Data States, ", invalidDataStateIds.Count));
            }
            else if (invalidDataStateIds.Count == 1)
            {
                builder.Append(string.Format("{0} Data State, ", invalidDataStateIds.Count));
            }

            if (builder.Length > 0)
            {
                // Only the last comma is removed and its space is kept, so the example becomes "2
                // Tests, 1 Data State will not execute against the new Rule Application." With
                // both counts zero, the message is just the closing sentence.
                builder.Remove(builder.Length - 2, 1);
            }

            builder.Append("will not execute against the new Rule Application.");
            return builder.ToString();
		}

		protected InvalidRuleAppForTestSuiteException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		#region Get/Load State methods

		protected override void LoadState(IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			// Both keys are read directly, and each list is decoded by the same helper that
			// encodes it in GetState.
			_invalidDataStateIds = StateSerializationHelper.ToGuidList(state["InvalidDataStateIds"]);
			_invalidTestIds = StateSerializationHelper.ToGuidList(state["InvalidTestIds"]);
		}

		protected override IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> GetState()
		{
			IxbeLix.Common.DataStructures.Dictionary.SerializableDictionary<string, string> state = base.GetState();
			state["InvalidDataStateIds"] = StateSerializationHelper.ToString(_invalidDataStateIds);
            state["InvalidTestIds"] = StateSerializationHelper.ToString(_invalidTestIds);
			return state;
		}
		#endregion

		public InvalidRuleAppForTestSuiteException(List<Guid> invalidDataStateIds, List<Guid> invalidTestIds)
			: base(GenerateMessage(invalidDataStateIds, invalidTestIds))
		{
			_invalidDataStateIds = invalidDataStateIds;
			_invalidTestIds = invalidTestIds;
		}

        /// <summary>
        /// Each call returns a new array, so callers cannot change the stored lists through it.
        /// </summary>
        public Guid[] InvalidDataStateIds { get { return _invalidDataStateIds.ToArray(); } }
        public Guid[] InvalidTestIds { get { return _invalidTestIds.ToArray(); } }
	}
}
