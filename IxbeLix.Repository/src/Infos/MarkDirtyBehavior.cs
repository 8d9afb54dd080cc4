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
    /// <summary>
    /// The value is not marked dirty and passes no dirty marking on to its dependents.
    /// </summary>
    IgnoreMarkDirty,
  }
}
#pragma warning restore 1591
