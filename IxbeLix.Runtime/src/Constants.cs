namespace IxbeLix.Runtime
{
	using System;

	/// <summary>
	/// Shared runtime names and limits. The strings look like keys; renaming one breaks any code
	/// that uses it by value.
	/// </summary>
	internal static class Constants
	{
		#region fields

		/// <summary>
		/// These key names must stay in sync with whatever stores and reads values under them.
		/// </summary>
		public static readonly string CurrentContext = "CurrentContext";
		public static readonly string CurrentExecutionArguments = "CurrentExecutionArguments";
		public static readonly string CurrentframeId = "CurrentframeId";
		public static readonly string AggregateMemberContext = "AggregateMemberContext";
		public static readonly string CallingAggregateContext = "CallingAggregateContext";
		public static readonly string OuterAggregateContext = "OuterAggregateContext";

		/// <summary>
		/// Minimum date time specifier.
		/// </summary>
		public static readonly DateTime MinDateTime = new DateTime(1, 1, 2);

		/// <summary>
		/// Matches MinDateTime, 0001-01-02, which is one day later than Date.MinValue.
		/// </summary>
		public static readonly Date MinDate = new Date(1, 1, 2);

		/// <summary>
		/// String representation of minimum date time.
		/// </summary>
		public static readonly string MinDateString = "#0001-01-02#";

		/// <summary>
		/// Same date as MinDateString, with a zero time part added.
		/// </summary>
		public static readonly string MinDateTimeString = "#0001-01-02T00:00:00#";

		/// <summary>
		/// Maximum allowed depth of the logical stack.
		/// </summary>
		public static readonly int LogicalStackDepthLimit = 1024;

		/// <summary>
		/// Maximum number of states that can be on a single child stack.
		/// </summary>
		public static readonly int LogicalThreadStackDepthLimit = 96;

		#endregion
	}
}
