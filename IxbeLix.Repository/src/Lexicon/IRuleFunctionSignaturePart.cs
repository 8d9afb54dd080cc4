/*
 * Adds HTML versions of the short and long signatures, each taking an optional escape transform.
 */
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Lexicon
{
	internal interface IRuleFunctionSignaturePart : IFunctionSignaturePart
	{
		string ToShortSignatureHtml(ElementTransform<string>? escapeTagger=null);
		string ToLongSignatureHtml(ElementTransform<string>? escapeTagger=null);
	}
}
