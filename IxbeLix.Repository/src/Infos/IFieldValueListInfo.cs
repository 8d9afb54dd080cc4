/*
 * Joins a value list with pass-through parameters and their has-members flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFieldValueListInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        IValueListInfo ValueList { get; }

        IFieldValueListInfoPassThroughParametersCollection PassThroughParameters { get; }

        bool PassThroughParameters_HasMembers { get; }
    }
}
