/*
 * Logic built from a template. It holds a collection of placeholders with a _HasMembers flag, and
 * the inner logic as a plain enumerable.
 */
using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;
using IxbeLix;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITemplatedLogicInfo : ILogicInfo
    {
      ITemplatedLogicInfoPlaceholdersCollection Placeholders { get; }
      bool Placeholders_HasMembers { get; }
      IEnumerable<ILogicInfo> InnerLogic { get; }

    }
}
#pragma warning restore 1591
