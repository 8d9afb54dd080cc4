/*
 * Exposes the RuleFunctionDataType of the implementing object.
 */
namespace IxbeLix.Repository.Lexicon
{
	internal interface IRuleFunctionDataTypeProvider
	{
		RuleFunctionDataType RuleFunctionDataType { get; }
	}
}
