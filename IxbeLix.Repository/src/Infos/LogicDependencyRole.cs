/*
 * Four roles for logic in dependency handling. None is the first member, so it is the enum's
 * default value, zero.
 */
#pragma warning disable 1591  // Generated code
namespace IxbeLix.Repository.Infos
{
  internal enum LogicDependencyRole
  {
    None,
    OptimizedOwner,
    SequenceOwner,
    SequenceChild
  }
}
#pragma warning restore 1591
