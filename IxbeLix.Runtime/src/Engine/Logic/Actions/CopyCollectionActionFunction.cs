/*
 * Compiles a copy-collection action into one expression block. The block first makes sure a local
 * dictionary from StateContainer to StateContainer exists under the info's lookup key, then runs
 * the copy actions and, when a sort action is configured, the sort actions after them. Next it
 * runs the collection auto rule sets against the target collection and yields true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Logic_Infos.Actions;
using static IxbeLix.Repository.Infos.LogicInfoArgument;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using MethodCall = System.Linq.Expressions.MethodCallExpression;
using MethodInfo = System.Reflection.MethodInfo;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
  internal class CopyCollectionActionFunction : Function
  {
    /// <summary>
    /// Public static field, so callers can reach the id without an instance; Id returns it.
    /// </summary>
    public static Guid FunctionId = FunctionIds.CopyCollectionActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
    {
      var info = (ICopyCollectionActionInfo) targetInfo;
      var expressions = new List<Expression>();
      // The lookup happens at compile time, so when an enclosing action has already declared this
      // key the existing dictionary local is reused and no new one is created.
      if (!compileContext.TryLookup(info.ExistingContainerLookupKey, out _))
      {
        var newExpr = Expression.New(typeof(Dictionary<StateContainer, StateContainer>));
        expressions.Add(compileContext.DeclareAndAssignLocal(info.ExistingContainerLookupKey, newExpr));
      }

      Expression actionsExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.CopyAction, LogicInfoArgument.CopyCollectionAction_CopyActions);
      if (info.SortAction != null)
      {
        Expression sortExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.SortAction, LogicInfoArgument.CopyCollectionAction_SortActions);
        // Wrapping both in one block makes sorting run after copying; with no sort action only the
        // copy actions run.
        actionsExpr = Expression.Block(actionsExpr, sortExpr);
      }

      Expression targetCollectionExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.TargetCollectionEval);
      // The target collection expression is not added to the block itself; it is only evaluated
      // inside the auto-rule-set call built here.
      Expression collectionAutoExpr = RuleEngine.Expressions.ExecuteCollectionAutoRuleSets(compileContext, targetCollectionExpr);

      expressions.Add(actionsExpr);
      expressions.Add(collectionAutoExpr);
      // A block's value is its last expression, so the whole action yields true whatever the copy
      // or sort actions return.
      expressions.Add(TrueExpression);

      var expr = Expression.Block(expressions);
      return expr;
    }
  }
}
