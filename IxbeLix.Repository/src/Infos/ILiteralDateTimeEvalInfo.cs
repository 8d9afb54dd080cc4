/*
 * Literal eval carrying a date-time, using the same DateTime type as the date literal.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    internal interface ILiteralDateTimeEvalInfo : ILiteralValueEvalInfo, IEvalInfo, IInfo, Info
    {
        DateTime DateTimeValue { get; }
    }
}
