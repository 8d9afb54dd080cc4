/*
 * Base info contract: each info appends its usages to the InfoUsageTable passed in.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IInfo : Info
    {
        void AppendInfoUsages(InfoUsageTable infoUsageTable);
    }
}
