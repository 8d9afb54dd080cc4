/*
 * No version selection, selection by effective dates, or selection by created and effective dates.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  enum VersionSelectionMode
  {
    None,
    UseEffectiveDates,
    UseCreatedAndEffectiveDates,
  }
}
#pragma warning restore 1591
