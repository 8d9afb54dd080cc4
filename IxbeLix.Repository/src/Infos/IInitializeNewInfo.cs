/*
 * Single-method contract that receives an IRuleAppInfoProvider for a new info.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IInitializeNewInfo
    {
        void InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider);
    }
}
