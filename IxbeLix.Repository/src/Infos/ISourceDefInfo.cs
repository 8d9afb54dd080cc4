/*
 * Identifies an authored element by a Guid. It exposes the element's names, public revision,
 * comments, tree and icon names, authoring type, categories and attribute groups.
 */
using System;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISourceDefInfo : IInfo
    {
      Guid SourceDefGuid { get; }
      bool LinkedInfos_HasMembers { get; }
      string Name { get; }
      string FullName { get; }
      int PublicRevision { get; }
      string Comments { get; }
      string TreeName { get; }
      string IconName { get; }
      string AuthoringElementTypeName { get; }
      /// <summary>
      /// Categories is a single string here, not the category infos that IRuleSetInfo exposes.
      /// </summary>
      string Categories { get; }
      ISourceDefInfoAttributeGroupsCollection AttributeGroups { get; }
      bool AttributeGroups_HasMembers { get; }

    }
}
#pragma warning restore 1591
