/*
 * Literal eval carrying a System.Guid value.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralGuidEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        Guid GuidValue { get; }
    }
}
