/*
 * Function eval that carries a RestOperationInfo and its own wait-for-response flag.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IExecuteRestServiceEvalInfo : IFunctionEvalInfo, IEvalInfo, IInfo, Info
    {
        RestOperationInfo RestOperation { get; }

        bool WaitForResponse { get; }
    }
}
