/*
 * Evaluation contract that exposes a build error info through ErrorInfo.
 */
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;

namespace IxbeLix.Repository.Infos
{
    internal interface IAuthoringErrorEvalInfo : IEvalInfo, IInfo
    {
        IBuildErrorInfo ErrorInfo { get; }
    }
}
