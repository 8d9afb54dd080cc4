/*
 * Build problem severity; Error is 0, so an unset value reads as Error.
 */
namespace IxbeLix.Repository.Infos
{
    public enum BuildErrorSeverity
    {
        Error,
        Warning
    }
}
