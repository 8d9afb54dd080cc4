/*
 * Data info whose only own member is a server address string.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IMailServerInfo : IDataInfo, IInfo, Info
    {
        string ServerAddress { get; }
    }
}
