/*
 * Compiles a declare-variable action by instrumenting the variable info as a function argument
 * with the constant true as its value. The info passed in must be an IVariableInfo. Whatever
 * expression the instrumentation returns is the whole compiled action.
 */
using System;
using System.Linq.Expressions;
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
  internal class DeclareVariableActionFunction : Function
  {
    public static Guid FunctionId = FunctionIds.DeclareVariableActionFunction;

    public override Guid Id => FunctionId;

    protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
    {
      var info = (IVariableInfo) targetInfo;
      // The cast to ConstantExpression throws InvalidCastException at compile time if
      // TrueExpression is not a constant expression.
      Expression variableExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, info, LogicInfoArgument.VariableInfo, (ConstantExpression) TrueExpression);

      return variableExpr;
    }
  }
}
