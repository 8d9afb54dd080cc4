
/*
 * Eval built from an external method info, an eval for the method container, and argument and
 * value-refresh collections, each with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExternalMethodEvalInfo : IEvalInfo, IInfo, Info
    {
        IExternalMethodInfo ExternalMethodInfo { get; }

        IEvalInfo MethodContainerEval { get; }

        IExternalMethodEvalInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }

        IExternalMethodEvalInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos { get; }

        bool ValueRefreshEvalInfos_HasMembers { get; }
    }
}
