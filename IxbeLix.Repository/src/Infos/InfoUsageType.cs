/*
 * Labels for how one info is used, such as consuming, updating, executing, activating,
 * invalidating, classifying or being bound to.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  enum InfoUsageType
  {
    Consumes,
    ConsumesContext,
    ChildOf,
    Updates,
    Executes,
    BoundTo,
    Activates,
    Deactivates,
    Invalidates,
    Classifies,
    HasCategoryMember,
    UsesType,
  }
}
#pragma warning restore 1591
