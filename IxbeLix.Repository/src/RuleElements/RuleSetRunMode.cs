using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// This enumeration specifies the execution mode of a RuleSet. It specifies such
	/// things as cyclic behavior and main path processing.
	/// </summary>
	public enum RuleSetRunMode
	{
		/// <summary>
		/// The rule set is only run once: cyclic behavior is disabled - the reasoning 
		/// basis following this rule set won't be run if the referenced rule set triggers 
		/// execution.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		RunOnce=0,
		
		/// <summary>
		/// The rule set is resolved before the reasoning basis is executed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		RunUntilResolved=1,
		
		/// <summary>
		/// The rule set is resolved then the reasoning basis executed repeatedly until the 
		/// rule set that triggered execution is fully resolved.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		RunUntilFullyResolved=2,
		
		/// <summary>
		/// The rule set is run atomically so that all global variables are computed before
		/// rule conditions are checked. This is the most optimal execution model and likely
		/// the most predictable now that the legacy engine is being deprecated.
		/// </summary>
		Optimized=3,
		
		/// <summary>
		/// This rule set run mode was introduced to deprecate procedural rule sets. It is 
		/// analogous to Optimized form with the exception that the fire mode is explicit. The
		/// run mode is specified on the rule set execution model flow element.
		/// </summary>
		Sequential=4,
		
		/// <summary>
		/// This rule set run mode was introduced to deprecate procedural rule sets. It is
		/// anaslogous to Sequential form with the exception that the fire mode is explicit.
		/// The run mode is specified on the rule set execution model flow element.
		/// </summary>
		SequentialRunOnce=5
	}
}
