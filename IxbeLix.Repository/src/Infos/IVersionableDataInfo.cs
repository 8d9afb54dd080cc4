/*
 * Data with versions. A version is matched either by an effective date and a creation date, each
 * of which may be null, or by its version name.
 */
using System;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IVersionableDataInfo : IDataInfo
    {
      bool Versions_HasMembers { get; }
      IDataVersionInfo GetMatchingVersion(DateTime? effectiveDate, DateTime? creationDate);
      IDataVersionInfo GetMatchingVersion(string versionName);
    }
}
#pragma warning restore 1591
