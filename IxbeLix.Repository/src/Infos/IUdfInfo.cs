/*
 * A function info that holds its script text and the library it belongs to.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IUdfInfo : IFunctionInfo
    {
      string Script { get; }
      IUdfLibraryInfo Library { get; }

    }
}
#pragma warning restore 1591
