/*
 * A named group of source definition attributes, exposed as a collection with a _HasMembers flag.
 */
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISourceDefAttributeGroupInfo : IInfo
    {
      string GroupName { get; }
      ISourceDefAttributeGroupInfoAttributesCollection Attributes { get; }
      bool Attributes_HasMembers { get; }

    }
}
#pragma warning restore 1591
