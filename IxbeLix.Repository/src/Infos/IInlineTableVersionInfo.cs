/*
 * Data version exposing a System.Data DataTable through a get-only property.
 */
using System.Data;

namespace IxbeLix.Repository.Infos
{
    internal interface IInlineTableVersionInfo : IDataVersionInfo, IDataInfo, IInfo, Info
    {
        DataTable DataTable { get; }
    }
}
