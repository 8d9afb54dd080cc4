/*
 * An eval info tied to a single value info.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix;
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IValueEvalInfo : IEvalInfo
    {
      IValueInfo ValueInfo { get; }

    }
}
#pragma warning restore 1591
