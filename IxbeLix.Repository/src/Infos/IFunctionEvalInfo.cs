/*
 * Base eval carrying trace tokens and arguments, each paired with a has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFunctionEvalInfo : IEvalInfo, IInfo, Info
    {
        IFunctionEvalInfoTraceTokensCollection TraceTokens { get; }

        bool TraceTokens_HasMembers { get; }

        IFunctionEvalInfoArgumentsCollection Arguments { get; }

        bool Arguments_HasMembers { get; }
    }
}
