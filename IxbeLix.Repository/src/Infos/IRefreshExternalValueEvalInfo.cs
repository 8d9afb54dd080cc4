/*
 * Eval naming a refresh target, whether to recurse, and whether to switch context to the argument
 * at a given index.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRefreshExternalValueEvalInfo : IEvalInfo, IInfo, Info
    {
        IEvalInfo RefreshTargetEvalInfo { get; }

        bool RefreshTargetRecursivly { get; }

        bool SwitchContextToArgument { get; }

        int SwitchContextToArgumentIndex { get; }
    }
}
