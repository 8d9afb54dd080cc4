/*
 * Display traits: a tree icon name, and whether trace evaluation detail is supported.
 */
namespace IxbeLix.Repository.Infos
{
  internal interface IVisualDisplayInfo
  {
    string TreeIconName { get; }
    bool SupportsTraceEvaluationDetail { get; }
  }
}
