using System;

namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	/// <summary>
	/// Flags that can be combined; each feature has its own bit, for example EntityState |
	/// Notifications is 3.
	/// </summary>
	[Flags]
	internal enum TestScenarioFeatures : uint
	{
		None = 0,
		EntityState = 1,
		Notifications = 1 << 1,
		Validations = 1 << 2,
		RuleSetActivations = 1 << 3,
		RuleValues = 1 << 4,
		WorkingMemory = 1 << 5,
		TemporaryState = 1 << 6,
		/// <summary>
		/// The features of a scenario saved without temporary state: the entity state only.
		/// </summary>
		scenario2018 = EntityState,
		/// <summary>
		/// A scenario that also keeps temporary fields and rule set activations.
		/// </summary>
		TempState = scenario2018 | TemporaryState | RuleSetActivations
	}
}
