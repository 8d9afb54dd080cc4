#pragma warning disable 1591  // Generated code
namespace IxbeLix.Repository.Infos
{
  internal enum MarkDirtyBehavior
  {
    /// <summary>
    /// Degree of dirty marking and agenda scheduling when a value changes.
    /// </summary>
    None,
    IfRuleConditionChangedThenAgendaAndDirty,
    MarkDependentsOnly,
    MarkDependentsAndAgenda,
  }
}
#pragma warning restore 1591
