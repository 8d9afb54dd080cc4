/*
 * Retracts a notification. Unlike the other retract infos, its source is typed only as ILogicInfo,
 * and it carries only the element-reference eval.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.DecisionTables;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRetractNotificationActionInfo : IActionInfo
    {
      ILogicInfo SourceFireNotificationActionInfo { get; }
      IEvalInfo ElementReferenceToRetractEvalInfo { get; }

    }
}
#pragma warning restore 1591
