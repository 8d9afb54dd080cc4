/*
 * Compiles a copy-entity action into one expression block. The block makes sure a local dictionary
 * from StateContainer to StateContainer exists under the info's lookup key, runs the copy actions,
 * evaluates and assigns the target variable, and then runs the auto rule sets for a new container
 * on that target. It always yields true.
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
  internal class CopyEntityActionFunction : Function
  {
    public override Guid Id => FunctionIds.CopyEntityActionFunction;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
    {
      var info = (ICopyEntityActionInfo) targetInfo;
      var expressions = new List<Expression>();
      // Declared only when the key is not already resolvable in the compile context; otherwise the
      // existing local is reused and nothing is added here.
      if (!compileContext.TryLookup(info.ExistingContainerLookupKey, out _))
      {
        var newExpr = Expression.New(typeof(Dictionary<StateContainer, StateContainer>));
        expressions.Add(compileContext.DeclareAndAssignLocal(info.ExistingContainerLookupKey, newExpr));
      }

      Expression actionsExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.Action, LogicInfoArgument.Actions);
      Expression targetVariableExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, info.TargetEvalInfo, CopyEntityAction_TargetVariable);
      // Built from the same TargetEvalInfo as the line above, giving the assignment side of the
      // target variable rather than its evaluated value.
      Expression targetVariableAssignExpr = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, info.TargetEvalInfo);
      // Both the assignment target and the evaluated target are handed to the new-container auto
      // rule sets, in that argument order.
      Expression targetAutoExpr = RuleEngine.Expressions.ExecuteNewContainerAutoRuleSets(compileContext, targetVariableAssignExpr, targetVariableExpr);

      // Block order matters: actions run first, then the target is evaluated and assigned, then
      // auto rule sets run, so they see the copied state.
      expressions.Add(actionsExpr);
      expressions.Add(targetVariableExpr);
      expressions.Add(targetVariableAssignExpr);
      expressions.Add(targetAutoExpr);
      // Last expression in the block, so the action's result is true.
      expressions.Add(TrueExpression);

      var expr = Expression.Block(expressions);
      return expr;
    }
  }
}
