/*
 * Function eval that also names the outer container it expects.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IOuterContextFunctionEvalInfo : IFunctionEvalInfo, IEvalInfo, IInfo, Info
    {
        IContainerInfo ExpectedOuterContainer { get; }
    }
}
