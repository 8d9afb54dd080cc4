/*
 * Literal eval carrying a decimal value.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralDecimalEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        decimal DecimalValue { get; }
    }
}
