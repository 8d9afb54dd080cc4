/*
 * Sort order for collections; Ascending is 0 and so the default value.
 */
namespace IxbeLix.Repository.Infos
{
    public enum CollectionSortDirection
    {
        Ascending,
        Descending
    }
}
