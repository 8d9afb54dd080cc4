
/*
 * An action that sets a category's active state to a fixed value, and names the target category
 * both by string and by info.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetCategoryActivationActionInfo : IActionInfo
    {
      bool SetIsActiveToValue { get; }
      string TargetCategoryName { get; }
      ICategoryInfo TargetCategoryInfo { get; }

    }
}
#pragma warning restore 1591
