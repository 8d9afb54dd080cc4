namespace IxbeLix.Repository.Regression
{
    /// <summary>
    /// The set of possible outcomes identifying a passing TestAssertion.
    /// </summary>
    public enum AssertionType
    {
        /// <summary>
        /// A value was not provided or was not correctly parsed.
        /// </summary>
        None,

        /// <summary>
        /// Passes if any message of a notification fired during execution.
        /// </summary>
        NotificationFired,

        /// <summary>
        /// Passes if any message of a notification fired at least a specified  number 
        /// of times during execution.
        /// </summary>
        NotificationFiredXTimes,

        /// <summary>
        /// Passes if any message of a notification finishes execution in an active state.
        /// </summary>
        NotificationIsActive, /* NotificationIsNotActive is all messages in not active state*/

        /// <summary>
        /// Passes if all messages of a notification finish execution in an inactive state.
        /// </summary>
        NotificationIsNotActive, /* Complement to NotitificationIsActive*/

        /// <summary>
        /// Passes according to whether the rule set is active at the end of execution.
        /// </summary>
        RuleSetIsActive,

        RuleSetIsNotActive,

        #region Decision Tables

        /// <summary>
        /// Grouped with decision tables, where it tests whether a row's rule fired.
        /// </summary>
        RuleFired,

        #endregion Decision Tables

        /// <summary>
        /// Passes when the collection count equals the expected value.
        /// </summary>
        CollectionCountIsX,

        #region Basic assertions

        FieldIsValid,

        FieldIsNotValid,

        FieldIsEqualToX,

        FieldIsNotEqualToX,

        FieldIsGreaterThanX,

        FieldIsGreaterThanOrEqualToX,

        FieldIsLessThanX,

        FieldIsLessThanOrEqualToX,

        /// <summary>
        /// The After and Before members are the date forms of greater and less than.
        /// </summary>
        FieldIsAfterX,

        FieldOnOrAfterX,

        FieldIsBeforeX,

        FieldOnOrBeforeX,

        #endregion

        #region Extended assertions

        /// <summary>
        /// Null, null-or-empty and zero-or-empty are separate tests, so an empty value does not
        /// count as null.
        /// </summary>
        FieldIsNull,

        FieldIsNullOrEmpty,

        FieldIsZeroOrEmpty,

        FieldIsNotNull,

        #endregion

        /// <summary>
        /// Assertions are identified by position, so new members go at the end, as RuleNotFired
        /// does.
        /// </summary>
        RuleExecutionHalted,

        RuleSetHalted,

        #region Additional basic assertions

        FieldIsTrue,

        FieldIsFalse,

        #endregion

        #region Substring assertions

        NotificationContainsX,

        FieldContainsX,

        /// <summary>
        /// Compares against the current date at the time the test runs, so the result depends on
        /// the day.
        /// </summary>
        FieldIsEqualToCurrentDate,

        AnyNotificationContainsX,

        #endregion

		/// <summary>
		/// The opposite of RuleFired; added last to keep earlier values unchanged.
		/// </summary>
		RuleNotFired

    }
}
