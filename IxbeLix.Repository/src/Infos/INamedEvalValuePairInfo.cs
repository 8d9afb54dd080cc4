/*
 * Name, ordinal index and value eval for one named pair.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface INamedEvalValuePairInfo : IInfo, Info
    {
        string Name { get; }

        int OrdinalIndex { get; }

        IEvalInfo ValueEvalInfo { get; }
    }
}
