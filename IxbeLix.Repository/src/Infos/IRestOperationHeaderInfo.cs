/*
 * One header name and value, both strings.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IRestOperationHeaderInfo : IInfo, Info
    {
        string Name { get; }

        string Value { get; }
    }
}
