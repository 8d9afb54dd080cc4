/*
 * Literal eval carrying a string value.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralStringEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        string StringValue { get; }
    }
}
