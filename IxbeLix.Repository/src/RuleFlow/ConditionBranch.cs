/*
 * Which branch of a rule flow condition is meant, true or false.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.RuleFlow
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ConditionBranch
	{
		True,
		False
	}
}
