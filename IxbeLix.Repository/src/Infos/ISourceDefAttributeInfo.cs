/*
 * A source definition attribute: a plain name and value, both strings.
 */
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISourceDefAttributeInfo : IInfo
    {
      string Name { get; }
      string Value { get; }

    }
}
#pragma warning restore 1591
