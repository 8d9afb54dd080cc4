/*
 * Literal eval carrying a bool value.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralBooleanEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        bool BooleanValue { get; }
    }
}
