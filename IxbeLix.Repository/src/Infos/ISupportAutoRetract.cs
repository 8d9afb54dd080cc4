
/*
 * The shared shape for infos that can be retracted automatically through retraction logic.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  internal interface ISupportAutoRetract
  {
    bool IsAutoRetractable { get; }
    ILogicInfo RetractionLogic { get; }
  }
}
#pragma warning restore 1591
