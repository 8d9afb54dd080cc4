/*
 * Exposes the RuleFunction of the implementing object.
 */
namespace IxbeLix.Repository.Lexicon
{
	internal interface IRuleFunctionProvider
	{
		RuleFunction RuleFunction { get; }
	}
}
