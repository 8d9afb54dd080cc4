/*
 * Contract for receiving an IRuleAppInfoProvider through a setter method.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRequiresInfoProvider
    {
        void SetInfoProvider(IRuleAppInfoProvider ruleAppInfoProvider);
    }
}
