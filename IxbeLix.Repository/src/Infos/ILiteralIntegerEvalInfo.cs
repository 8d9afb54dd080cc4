/*
 * Literal eval carrying an integer typed as a 64-bit long.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralIntegerEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        long IntegerValue { get; }
    }
}
