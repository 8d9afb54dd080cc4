/*
 * Literal eval carrying a date typed as System.DateTime.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralDateEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        DateTime DateValue { get; }
    }
}
