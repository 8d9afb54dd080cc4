/*
 * Exposes the RuleFunctionParameter of the implementing object.
 */
namespace IxbeLix.Repository.Lexicon
{
	internal interface IRuleFunctionParameterProvider
	{
		RuleFunctionParameter RuleFunctionParameter { get; }
	}
}
