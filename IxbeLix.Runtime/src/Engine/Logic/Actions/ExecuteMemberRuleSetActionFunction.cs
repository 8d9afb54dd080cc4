/*
 * Compiles an execute-member-rule-set action by building its single action argument and wrapping
 * it in a block that yields true.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Logic_Infos.Actions;
using IxbeLix.Runtime.Engine.Dependencies;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using MethodCall = System.Linq.Expressions.MethodCallExpression;
using MethodInfo = System.Reflection.MethodInfo;
using static IxbeLix.Repository.Infos.LogicInfoArgument;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
  internal class ExecuteMemberRuleSetActionFunction : Function
  {
    /// <summary>
    /// Private, unlike the public FunctionId fields on other actions, so outside code reads it only
    /// through Id.
    /// </summary>
    private static readonly Guid FunctionId = FunctionIds.ExecuteMemberRuleSetActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
    {
      var info = (IExecuteMemberRuleSetActionInfo) targetInfo;

      // The action's own result is discarded; the block's value is the trailing true, so this
      // action always reports success once the action has run.
      return Expression.Block(
        ExpressionBuilder.BuildFunctionArgument(compileContext, info.Action, LogicInfoArgument.Actions),
        TrueExpression
      );
    }
  }
}
