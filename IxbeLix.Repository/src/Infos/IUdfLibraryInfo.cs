/*
 * Read-only view of a named function library that links to its source definition and its
 * functions.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IUdfLibraryInfo : IInfo
    {
      string Name { get; }
      /// <summary>
      /// Functions that this library defines.
      /// </summary>
      IUdfLibraryInfoUdfsCollection Udfs { get; }
      /// <summary>
      /// Tests emptiness without enumerating Udfs.
      /// </summary>
      bool Udfs_HasMembers { get; }
      ISourceDefInfo SourceDefInfo { get; }

    }
}
#pragma warning restore 1591
