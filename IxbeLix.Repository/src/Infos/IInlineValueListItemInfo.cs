/*
 * Item with a value, a display name and the Guid of an inline value list info.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface IInlineValueListItemInfo : IInfo, Info
    {
        string Value { get; }

        string DisplayName { get; }

        Guid InlineValueListInfoId { get; }
    }
}
