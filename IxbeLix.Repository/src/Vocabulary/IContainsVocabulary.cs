/*
 * Marks a repository def that owns a settable VocabularyDef.
 */
namespace IxbeLix.Repository.Vocabulary
{
	public interface IContainsVocabulary : IRuleRepositoryDefBase
	{
		VocabularyDef Vocabulary { get; set; }
	}
}
