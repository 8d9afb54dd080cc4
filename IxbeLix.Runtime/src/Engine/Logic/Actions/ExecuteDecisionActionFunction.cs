/*
 * Compiles an execute-decision action into a block that owns a fresh StateContainer for the
 * decision. The block creates the container, instruments it under the container's name and binds
 * it to the decision context key, so actions built afterwards can resolve it. It then runs the
 * input actions, executes the start rule set on the container's element, runs the output actions,
 * removes the container from state and yields true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using IxbeLix.Repository.Infos.Logic_Infos.Actions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using static IxbeLix.Repository.Infos.LogicInfoArgument;


namespace IxbeLix.Runtime.Engine.Logic.Actions
{
  internal sealed class ExecuteDecisionActionFunction : Function
  {
    public override Guid Id => ExecuteDecisionActionInfo.InfoFunctionId;

    protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
    {
      IExecuteDecisionActionInfo ea = (IExecuteDecisionActionInfo) info;

       var expressions = new List<Expression>();

      // Listed in the final block's variables, so each execution of the block gets its own
      // container local.
      ParameterExpression var = Expression.Variable(typeof(StateContainer));
      // The container is created with internal origin, default object and Func<object> arguments,
      // two true flags and the current dependency scope's id.
      expressions.Add(Expression.Assign(var, SessionState.Expressions.CreateContainer(compileContext, ea.DecisionContainerInfo, EntityOrigin.Internal, Expression.Default(typeof(object)), Expression.Default(typeof(Func<object>)), TrueExpression, TrueExpression, DependencyScope.Expressions.ScopeId(compileContext.ScopeExpr))));
      // Reports the decision container argument with the container's name as a constant value.
      expressions.Add(
        ExpressionBuilder.InstrumentFunctionArgument(
          compileContext,
          ea,
          ExecuteDecisionAction_DecisionContainer,
          Expression.Constant(ea.DecisionContainerInfo.Name)
        )
      );

      // Decision container is set on the context
      expressions.Add(compileContext.DeclareAndAssignLocal(ea.DecisionContextValueStackKey, var));

      // Build start action(s)
      foreach (IEvalInfo ei in ea.InputActions)
        expressions.Add(ExpressionBuilder.BuildFunctionArgument(compileContext, ei, LogicInfoArgument.Actions));

      // Run decision
      UnaryExpression container = Expression.Convert(
          StateContainer.Expressions.GetElement(var, ea.DecisionStartRuleSetInfo.ElementOrdinal),
          typeof(IExecutableElement)
        );
      // The element at the start rule set's ordinal is converted to IExecutableElement before
      // execution; Convert throws InvalidCastException at run time if that element does not
      // implement it.
      expressions.Add(RuleEngine.Expressions.ExecuteWithElement(
          compileContext,
          ea.DecisionStartRuleSetInfo,
          container
        )
      );

      // Build end actions
      foreach (IEvalInfo eaInfo in ea.OutputActions)
        expressions.Add(ExpressionBuilder.BuildFunctionArgument(compileContext, eaInfo, LogicInfoArgument.Actions));

      // Remove the container from state
      expressions.Add(StateContainer.Expressions.EnsureRemoveFromState(compileContext, var));
      // The block's value is this final true, whatever the decision or actions returned.
      expressions.Add(TrueExpression);

      // Scoping the variable to this block keeps it out of the enclosing expression.
      return Expression.Block(new[] { var }, expressions);
    }
  }
}
