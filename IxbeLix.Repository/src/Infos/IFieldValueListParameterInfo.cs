/*
 * Named parameter given by a source expression string.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IFieldValueListParameterInfo : IInfo, Info
    {
        ISourceDefInfo SourceDefInfo { get; }

        string SourceExpression { get; }

        string ParameterName { get; }
    }
}
