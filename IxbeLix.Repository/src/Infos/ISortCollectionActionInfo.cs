/*
 * A sort action whose work is held in a single eval info, with a flag for whether any sort
 * expressions exist.
 */
using System;
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISortCollectionActionInfo : IActionInfo
    {
      IEvalInfo Action { get; }
      bool SortExpressions_HasMembers { get; }

    }
}
#pragma warning restore 1591
