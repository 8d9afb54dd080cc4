/*
 * Finds an attribute in a source definition's default attribute group, matching the group name
 * ordinally and the attribute name case-insensitively under the current culture; null results when
 * either is missing.
 */
using System;
using System.Linq;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos
{
    internal static class SourceDefInfoExtensions
    {
        internal static SourceDefAttributeInfo FindAttributeByNameCaseInsensitive(this SourceDefInfo sourceDefInfo, string name)
        {
            var defAttributeGroup = sourceDefInfo.AttributeGroups.FirstOrDefault(group =>
                group.GroupName.Equals(RuleRepositoryDefBase.DefaultAttributeGroupKey.Name, StringComparison.Ordinal));
            return defAttributeGroup?.Attributes.FirstOrDefault(attrib =>
                attrib.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        }
    }
}
