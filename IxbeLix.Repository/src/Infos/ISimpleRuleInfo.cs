using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;
using IxbeLix;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISimpleRuleInfo : ILogicInfo, ILogicElementsContainerInfo
    {
      /// <summary>
      /// Condition text as authored; ConditionEval is its compiled form.
      /// </summary>
      string SourceConditionExpression { get; }
      IEvalInfo ConditionEval { get; }
      IEnumerable<ILogicInfo> ChildLogic { get; }
      /// <summary>
      /// Tells whether child logic may register its own dependencies instead of the rule owning
      /// them.
      /// </summary>
      bool ChildrenCanOwnDependencies { get; }
      /// <summary>
      /// Declared again so that they are not ambiguous between IExecutableInfo and
      /// ILogicElementsContainerInfo.
      /// </summary>
      new string Name { get; }
      new string FullName { get; }

    }
}
#pragma warning restore 1591
