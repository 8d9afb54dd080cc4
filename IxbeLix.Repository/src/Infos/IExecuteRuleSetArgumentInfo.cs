/*
 * Argument identified both by name and by integer position.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRuleSetArgumentInfo : IInfo, Info
    {
        string ArgumentName { get; }

        int ArgumentIndex { get; }
    }
}
