namespace IxbeLix.Runtime.Engine.Instrumentation
{
	/// <summary>
	/// Base contract for any consumer of engine instrumentation.
	/// </summary>
	internal interface IInstrumentationConsumer
	{
		/// <summary>
		/// Called by the <see cref="RuleEngine"/> before control returns from the
		/// <see cref="RuleEngine.ExecuteRules()"/> and related methods.
		/// </summary>
		void OnEventsComplete();
	}
}
