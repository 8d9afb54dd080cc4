using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Specifies how a RuleSet can execute.
	/// </summary>
	public enum RuleSetFireMode
	{
		/// <summary>
		/// The rule set can be called at will by other rule sets.
		/// </summary>
		Auto,
		
		/// <summary>
		/// IRL only
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		Procedural,

		/// <summary>
		/// The rule set can not be called by other rule sets (even in the flow).
		/// </summary>
		Explicit=3
	}

}
