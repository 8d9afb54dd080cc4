/*
 * Renders a signature as short or long text, each with an optional escape transform for elements.
 */
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Lexicon
{
	internal interface IFunctionSignaturePart
	{
		string ToShortSignature(ElementTransform<string>? escapeTagger=null);
		string ToLongSignature(ElementTransform<string>? escapeTagger=null);
	}
}
