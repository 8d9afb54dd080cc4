/*
 * One version of versioned data: its created and effective dates, an index and a name.
 */
using System;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IVersionInfo : IInfo
    {
      DateTime CreatedAsOfDate { get; }
      DateTime EffectiveAsOfDate { get; }
      int VersionIndex { get; }
      string VersionName { get; }

    }
}
#pragma warning restore 1591
