/*
 * Argument collection that adds positional access by int index.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFunctionEvalInfoArgumentsCollection : IInfoCollection<IEvalInfo>
    {
        IEvalInfo this[int index] { get; }
    }
}
