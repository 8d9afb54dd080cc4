/*
 * A data info for value lists, with three flags that tell inline, table and query lists apart.
 */
using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IValueListInfo : IDataInfo
    {
      bool IsInlineValueList { get; }
      bool IsTableValueList { get; }
      bool IsQueryValueList { get; }

    }
}
#pragma warning restore 1591
