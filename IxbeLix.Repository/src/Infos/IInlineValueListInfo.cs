/*
 * Value list with inline values, a has-members flag, and a display-name usage flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IInlineValueListInfo : IValueListInfo, IDataInfo, IInfo, Info
    {
        IInlineValueListInfoValuesCollection Values { get; }

        bool Values_HasMembers { get; }

        bool UsesDisplayName { get; }
    }
}
