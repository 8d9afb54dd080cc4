/*
 * Read-only evaluation that scopes one stack value around a nested collection of actions.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IUsingStackValueEvalInfo : IEvalInfo
    {
      /// <summary>
      /// Pushes ContextStackValue under ContextStackKey while Actions run.
      /// </summary>
      string ContextStackKey { get; }
      IEvalInfo ContextStackValue { get; }
      IUsingStackValueEvalInfoActionsCollection Actions { get; }
      /// <summary>
      /// Tests for an empty Actions collection without enumerating it.
      /// </summary>
      bool Actions_HasMembers { get; }

    }
}
#pragma warning restore 1591
