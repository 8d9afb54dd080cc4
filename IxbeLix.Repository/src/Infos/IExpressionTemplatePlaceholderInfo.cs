/*
 * Placeholder with a name, an integer index and display text.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExpressionTemplatePlaceholderInfo : IInfo, Info
    {
        string Name { get; }

        int Index { get; }

        string DisplayText { get; }
    }
}
