/*
 * Hidden contract exposing the underlying repository definition behind a parent object.
 */
namespace IxbeLix.Repository
{
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IParent
	{
		RuleRepositoryDefBase TheRuleRepositoryDefBase { get; }
	}
}
