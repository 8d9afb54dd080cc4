/*
 * Compiles a decision table into a block with two steps. It first fills two arrays of compiled
 * delegates, one condition per ConditionOrdinal and one action per ActionOrdinal, and then calls
 * IterateDecisionTableRows with those arrays at run time. Row cells refer to conditions and
 * actions by ordinal and index the arrays directly, so the compile-time ordinal checks are what
 * keep the indexes lined up. At run time a row's conditions run in order until one is false, and a
 * fully true row runs its action cells; when ExitOnFirstTrue is set, the table stops after the
 * first such row. Literal set-value actions that share a column and types also share one delegate,
 * which takes the literal as a parameter.
 */
namespace IxbeLix.Runtime.Engine.Logic.Rules.DecisionTables
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Reflection;
  using System.Linq.Expressions;
  using IxbeLix.Runtime.Engine.State;
  using IxbeLix.Runtime.Engine.Compiler;
  using IxbeLix.Runtime.Engine.Dependencies;
  using IxbeLix.Runtime.Engine.ImplicitCasting;
  using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math;
  using IxbeLix.Runtime.Engine.State.Elements;
  using IxbeLix.Runtime.Engine.Logic.Actions;
  using IxbeLix.Repository.Infos;
  using static IxbeLix.Runtime.Engine.State.Elements.StateElementExpressions;

  internal sealed class ExecuteDecisionTableFunction : Function
  {
    public override Guid Id => DecisionTableInfo.FunctionId;

    /// <summary>
    /// The block declares both array variables, so the builders can assign them and IterateRows can
    /// read them in the same scope; the builders must come first because the iteration call reads
    /// arrays they fill.
    /// </summary>
    protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
    {
      var decisionTableInfo = (IDecisionTableInfo)info;

      var conditionsExpr = Expression.Variable(typeof(DecisionTableCondition[]), "conditions");
      var actionsExpr = Expression.Variable(typeof(DecisionTableAction[]), "actions");

      // A capacity of five matches the most entries ever added: two array builders, the optional
      // log entry, the row iteration call and the true result.
      var expressions = new List<Expression>(5)
      {
        BuildConditionLambdaArray(compileContext, decisionTableInfo, conditionsExpr),
        BuildActionLambdaArray(compileContext, decisionTableInfo, actionsExpr)
      };

      // The execution-log entry is emitted only when instrumentation asks for execution messages
      // and the table is marked to show in the log.
      if (compileContext.ShouldInstrument_ExecutionMessages && decisionTableInfo.ShowInExecutionLog)
      {
        expressions.Add(RuleEngine.Expressions.Instrument_LogExecuteRuleElement(compileContext, compileContext.ContextExpr, decisionTableInfo));
      }

      // RegisterConstant lets the compiled call hand the table info object itself to
      // IterateDecisionTableRows at run time.
      expressions.Add(
        Expressions.IterateRows(compileContext, 
          compileContext.RegisterConstant(decisionTableInfo), 
          conditionsExpr,
          actionsExpr
          )
        );
      expressions.Add(TrueExpression);

      return Expression.Block(
        new[] { conditionsExpr, actionsExpr },
        expressions
      );
    }

    /// <summary>
    /// Key for sharing literal set-value delegates. Literal actions in the same column whose value
    /// and target map to the same CLR types reuse one ExecutionDelegate of the source type, since
    /// only the literal passed in differs. The struct's default equality compares all three fields.
    /// </summary>
    private struct SetValueTypeKey {
      public readonly int ColumnInfoId;
      public readonly Type SourceType;
      public readonly Type TargetType;

      public SetValueTypeKey(IDecisionTableActionInfo actionInfo) {
        ColumnInfoId = actionInfo.ColumnInfo.InfoId;
        SourceType = actionInfo.SetValueActionValueEval.ResultDataType.ToCLRType(false);
        TargetType = actionInfo.ColumnInfo.SetValueActionTargetEval.ResultDataType.ToCLRType(true);
      }
    }

    /// <summary>
    /// Compiles one lambda per evaluation that has a ConditionEval and keeps each in its own local,
    /// keyed by the evaluation's InfoId. It then fills conditionArray with one
    /// DecisionTableCondition per condition, in ConditionOrdinal order. Several conditions can
    /// point at one evaluation and so share its lambda; field-comparison conditions pair that
    /// shared lambda with their own right-hand argument.
    /// </summary>
    private static Expression BuildConditionLambdaArray(FunctionCompileContext compileContext, IDecisionTableInfo decisionTableInfo, ParameterExpression conditionArray)
    {
      var conditionEvalInvocationExpressions = new List<Expression>();
      var conditionAssignmentLookup = new Dictionary<int, ParameterExpression>();

      foreach (var conditionColumnInfo in decisionTableInfo.ConditionColumns)
      {
        foreach (var evaluationInfo in conditionColumnInfo.ConditionEvaluations)
        {
          // Evaluations without a ConditionEval get no lambda and no entry in the lookup.
          if (evaluationInfo.ConditionEval != null)
          { // Build lambda for condition, store it in a variable
            var conditionBodyExpr = compileContext.BuildExpressionForDelegate(
              false,
              cc =>
              {
                // The flag is cleared before the build so that afterwards it tells whether this
                // condition's own expression needs the math try/catch wrapper.
                cc.State.CheckForMathExceptions = false;
                var mathSensor = ExpressionBuilder.BuildFunctionArgument(
                  cc,
                  evaluationInfo.ConditionEval,
                  LogicInfoArgument.BooleanExpression
                );

                if (cc.State.CheckForMathExceptions == true)
                {
                  mathSensor = MathFunctionBase.MakeMathTryCatchExpression(cc, mathSensor);
                }
                return mathSensor;
              },
              out var conditionCompileContext, out var delegateInvocationDetails);

            // For example, table Pricing with evaluation 12 gives the name
            // DecisionTableConditionEvaluation_Pricing_12.
            var conditionLambdaName = $"DecisionTableConditionEvaluation_{decisionTableInfo.Name}_{evaluationInfo.InfoId}";
            LambdaExpression conditionLambdaExpr;
            // A field-comparison evaluation receives the compared value as a lambda parameter, so
            // its type is EvaluationDelegate<TParam, bool>, with TParam the registered parameter's
            // type; other evaluations are EvaluationDelegate<bool>.
            if (evaluationInfo.IsFieldComparisonEvaluation)
            {
              var parameterExpr = conditionCompileContext.GetLambdaParameter(evaluationInfo.ParameterReference);
              if (parameterExpr == null)
              {
                throw new ArgumentNullException($"Unable to find registered lambda parameter '{evaluationInfo.ParameterReference.ParameterName}'.");
              }

              var conditionDelegateType = typeof(EvaluationDelegate<,>).MakeGenericType(new[] { parameterExpr.Type, typeof(bool) });

              conditionLambdaExpr = Expression.Lambda(
                conditionDelegateType,
                conditionBodyExpr,
                conditionLambdaName,
                conditionCompileContext.GetExecutionParameters(new[] { parameterExpr })
              );
            }
            else
            {
              var conditionDelegateType = typeof(EvaluationDelegate<>).MakeGenericType(new[] { typeof(bool) });
              conditionLambdaExpr = Expression.Lambda(conditionDelegateType,
                                                      conditionBodyExpr,
                                                      conditionLambdaName,
                                                      conditionCompileContext.GetExecutionParameters());
            }

            // The lambda is assigned to a local once, so every condition that names this
            // evaluation reuses the same delegate value.
            var conditionVariableExpr = Expression.Variable(conditionLambdaExpr.Type);

            var conditionAssignExpr = Expression.Assign(conditionVariableExpr, conditionLambdaExpr);
            conditionEvalInvocationExpressions.Add(conditionAssignExpr);
            conditionAssignmentLookup[evaluationInfo.InfoId] = conditionVariableExpr;
          }
        }
      }

      var conditionInitExpressions = new List<Expression>();
      var conditionOrdinal = 0;

      // Set up conditions in the same order as DecisionTableRow.ConditionCells
      foreach (var conditionInfo in decisionTableInfo.ConditionColumns.SelectMany(
        column => column.Conditions).OrderBy(
        condition => condition.ConditionOrdinal))
      {
        // After sorting, the ordinals must run 0, 1, 2 and so on, with no gap or duplicate,
        // because row cells index the array by ordinal; for example, sorted ordinals 0 and 2 fail
        // at the second condition.
        if (conditionInfo.ConditionOrdinal != conditionOrdinal++)
        {
          throw new Exception("Invalid ConditionOrdinal");
        }

        // Finds the local assigned above for this condition's evaluation.
        var conditionVariable = conditionAssignmentLookup[conditionInfo.ConditionEvaluationInfo.InfoId];

        if (conditionInfo.ConditionEvaluationInfo.IsFieldComparisonEvaluation)
        { // Stored condition lambda is EvaluationDelegate<TArg, bool>; the right-hand argument is passed along with it.

          // The right-hand argument is built in the table's own compile context, not inside the
          // condition lambda, and is handed to the condition together with the shared delegate.
          var arg = ExpressionBuilder.BuildFunctionArgument(
            compileContext,
            conditionInfo.RhsArgumentEval,
            LogicInfoArgument.FunctionArgument
          );

          conditionInitExpressions.Add(DecisionTableCondition.Expressions.New(conditionVariable, arg));
        }
        else
        {
          conditionInitExpressions.Add(DecisionTableCondition.Expressions.New(conditionVariable));
        }

      }

      // The array assignment is added after every lambda local is assigned, because its
      // initializers read those locals.
      conditionEvalInvocationExpressions.Add(
        Expression.Assign(
          conditionArray,
          Expression.NewArrayInit(typeof(DecisionTableCondition), conditionInitExpressions)));

      var assignmentVariables = new List<ParameterExpression>();
      assignmentVariables.AddRange(conditionAssignmentLookup.Values);

      compileContext.State.CheckForMathExceptions = false;
      return Expression.Block(assignmentVariables, conditionEvalInvocationExpressions);
    }

    /// <summary>
    /// Builds one DecisionTableAction per action, in ActionOrdinal order, in three kinds. A
    /// set-value action with a literal value shares a typed delegate per SetValueTypeKey and
    /// carries its literal separately. Any other set-value action, and each BL action, gets its own
    /// parameterless ExecutionDelegate.
    /// </summary>
    private static Expression BuildActionLambdaArray(FunctionCompileContext compileContext, IDecisionTableInfo decisionTableInfo, ParameterExpression actionArray)
    {
      var actionEvalInvocationExpressions = new List<Expression>();
      var actionAssignmentVariables = new List<ParameterExpression>();
      var actionInitExpressions = new List<Expression>();
      var setValueTypeToVariable = new Dictionary<SetValueTypeKey, ParameterExpression>();

      var actionOrdinal = 0;

      foreach (var actionInfo in decisionTableInfo.ActionColumns.SelectMany(
        column => column.Actions).OrderBy(
        action => action.ActionOrdinal))
      {
        // This is the same gap-free ordinal rule as for conditions, since row action cells index
        // the array by ActionOrdinal.
        if (actionInfo.ActionOrdinal != actionOrdinal++)
        {
          throw new Exception("Invalid ActionOrdinal");
        }
        ParameterExpression actionVariable;

        // System action.
        if (actionInfo.ColumnInfo.IsSetValueAction)
        {
          // A literal does not need a lambda of its own; the shared delegate receives it as its
          // argument.
          if (actionInfo.SetValueActionValueEval.IsLiteral)
          {
            var setValueKey = new SetValueTypeKey(actionInfo);

            // For example, two literal cells of one column with the same source and target types
            // map to one key, so the second action reuses the first one's local and differs only
            // in its value expression.
            if (!setValueTypeToVariable.TryGetValue(setValueKey, out actionVariable))
            {
              actionVariable = Expression.Variable(typeof(ExecutionDelegate<>).MakeGenericType(setValueKey.SourceType));
              actionAssignmentVariables.Add(actionVariable);
              actionEvalInvocationExpressions.Add(
                Expression.Assign(actionVariable, BuildSetLiteralValueActionLambda(compileContext, decisionTableInfo, actionInfo.ColumnInfo, setValueKey)));

              // Cache variable for future use in other actions
              setValueTypeToVariable[setValueKey] = actionVariable;
            }
            // The literal is built in the outer context and stored with the action rather than
            // inside the shared lambda.
            var valueExpr = ExpressionBuilder.BuildSyntaxFunctionExpression(actionInfo.SetValueActionValueEval, compileContext);

            actionInitExpressions.Add(DecisionTableAction.Expressions.NewSetLiteralValue(actionVariable, valueExpr));
          }
          else
          {
            // A non-literal value gets its own lambda, which evaluates target and value together.
            actionVariable = Expression.Variable(typeof(ExecutionDelegate));

            actionAssignmentVariables.Add(actionVariable);
            actionEvalInvocationExpressions.Add(
              Expression.Assign(actionVariable, BuildSetValueActionLambda(compileContext, decisionTableInfo, actionInfo))
            );
            actionInitExpressions.Add(DecisionTableAction.Expressions.NewSetValue(actionVariable));
          }
        }
        else
        { // BL Action
          // A BL action compiles the cell's BLAction through the rule engine into its own
          // delegate.
          actionVariable = Expression.Variable(typeof(ExecutionDelegate));
          actionAssignmentVariables.Add(actionVariable);
          actionEvalInvocationExpressions.Add(
              Expression.Assign(actionVariable, BuildBLActionLambda(compileContext, decisionTableInfo, actionInfo)));

          actionInitExpressions.Add(DecisionTableAction.Expressions.New(actionVariable));
        }
      }

      actionEvalInvocationExpressions.Add(
        Expression.Assign(
          actionArray,
          Expression.NewArrayInit(typeof(DecisionTableAction), actionInitExpressions)));

      compileContext.State.CheckForMathExceptions = false;
      return Expression.Block(actionAssignmentVariables, actionEvalInvocationExpressions);
    }

    /// <summary>
    /// An action with no BLAction still gets a delegate, one whose body is only the true result.
    /// </summary>
    private static LambdaExpression BuildBLActionLambda(FunctionCompileContext compileContext, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
    {
      var bodyExpr = compileContext.BuildExpressionForDelegate(
        false,
        cc =>
        {
          return actionInfo.BLAction != null ?
                 Expression.Block(RuleEngine.Expressions.Execute(cc, actionInfo.BLAction), TrueExpression) :
                 TrueExpression;

        },
        out var actionCompileContext, out var delegateInvocationDetails);

      var actionLambdaName = $"DecisionTableBLAction_{decisionTableInfo.Name}_{actionInfo.InfoId}";
      var actionLambdaExpr = Expression.Lambda(
        typeof(ExecutionDelegate),
        bodyExpr,
        actionLambdaName,
        actionCompileContext.GetExecutionParameters());

      return actionLambdaExpr;
    }

    /// <summary>
    /// Builds the delegate shared by literal set-value actions with the same key. It takes the
    /// literal as assignmentValue of SourceType and casts it to TargetType. It resolves the
    /// column's target as an IStateElement of TargetType, registers the inline assignment with the
    /// dependency scope, and then sets the typed value. Only the column info is used, because one
    /// delegate serves every action that has the key.
    /// </summary>
    private static LambdaExpression BuildSetLiteralValueActionLambda(FunctionCompileContext compileContext, IDecisionTableInfo decisionTableInfo, IDecisionTableActionColumnInfo columnInfo, SetValueTypeKey setValueTypeKey)
    {
      var targetStateElementType = typeof(IStateElement<>).MakeGenericType(setValueTypeKey.TargetType);

      var assignmentValue = Expression.Parameter(setValueTypeKey.SourceType, "assignmentValue");

      var bodyExpr = compileContext.BuildExpressionForDelegate(
        false,
        cc =>
        {
          // The cast happens inside the lambda, so one delegate of SourceType serves every literal
          // that shares the key.
          var valueExpr = assignmentValue.EnsureCastTo(setValueTypeKey.TargetType);

          // Get target state element for action (can't use BuildTargetStateElementExpressions because we can't invoke the SetValueActionValueEval)
          // SetValueActionValueEval is being invoked in the action list arrray init directly.
          var stateElementParameterExpr = Expression.Variable(targetStateElementType);

          return Expression.Block(
            new[] { stateElementParameterExpr },
            Expression.Assign(stateElementParameterExpr, Expression.Convert(ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(cc, columnInfo.SetValueActionTargetEval, LogicInfoArgument.Target), targetStateElementType)),
            DependencyScope.Expressions.RegisterInlineAssignment(cc.ScopeExpr, stateElementParameterExpr, valueExpr),
            StateElementExpressions.SetTypedValue(cc, stateElementParameterExpr, valueExpr),
            TrueExpression
            );
        },
        out var actionCompileContext, out var delegateInvocationDetails);

      // The name carries the column's InfoId rather than an action's, since one delegate can serve
      // several actions of that column.
      var actionLambdaName = $"DecisionTableSetLiteralValueAction_{decisionTableInfo.Name}_{columnInfo.InfoId}";
      var actionLambdaExpr = Expression.Lambda(
        typeof(ExecutionDelegate<>).MakeGenericType(setValueTypeKey.SourceType),
        bodyExpr,
        actionLambdaName,
        actionCompileContext.GetExecutionParameters(assignmentValue));

      return actionLambdaExpr;
    }

    /// <summary>
    /// Hands the set-value logic to SetValueActionFunction.BuildSetValueAction and, as for
    /// condition lambdas, wraps the result in the math try/catch when the build set the math-check
    /// flag.
    /// </summary>
    private static LambdaExpression BuildSetValueActionLambda(FunctionCompileContext compileContext, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
    {
      var targetEvalInfo = actionInfo.ColumnInfo.SetValueActionTargetEval;
      var valueEvalInfo = actionInfo.SetValueActionValueEval;

      var bodyExpr = compileContext.BuildExpressionForDelegate(
        false,
        cc =>
        {
          cc.State.CheckForMathExceptions = false;
          var mathSensor = SetValueActionFunction.BuildSetValueAction(
            cc,
            targetEvalInfo,
            valueEvalInfo
          );

          if (cc.State.CheckForMathExceptions == true)
          {
            mathSensor = MathFunctionBase.MakeMathTryCatchExpression(cc, mathSensor);
          }
          return mathSensor;
        },
        out var actionCompileContext, out var delegateInvocationDetails);

      var actionLambdaName = $"DecisionTableSetValueAction_{decisionTableInfo.Name}_{actionInfo.InfoId}";
      var actionLambdaExpr = Expression.Lambda(
        typeof(ExecutionDelegate),
        bodyExpr,
        actionLambdaName,
        actionCompileContext.GetExecutionParameters());

      return actionLambdaExpr;
    }

    public static class Expressions {
      /// <summary>
      /// Taken once from a delegate in the static constructor, so IterateRows binds its call to the
      /// method without a lookup by name.
      /// </summary>
      static readonly MethodInfo IterateMethodInfo;

      static Expressions() {
        IterateMethodInfo = new Action<StateContainer, DependencyScope, long, IValueStack, IDecisionTableInfo, DecisionTableCondition[], DecisionTableAction[]>(IterateDecisionTableRows).Method;
      }
      public static Expression IterateRows(FunctionCompileContext compileContext, Expression info, Expression conditionLookup, Expression actionLookup) {
        // The arguments must keep the parameter order of IterateDecisionTableRows: context, scope,
        // frame id, value stack, table info, conditions, actions.
        return Expression.Call(IterateMethodInfo, compileContext.ContextExpr, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr, info, conditionLookup, actionLookup);
      }
    }

    /// <summary>
    /// Runs when the table executes. For each row, conditions run in cell order and stop at the
    /// first false one; the row's per-condition results and outcome are logged, and a true row runs
    /// its action cells. An exception in one action goes to RuleEngine.HandleException and the
    /// row's other actions still run. An exception anywhere else in the row is handled the same
    /// way, and iteration goes on with the next row.
    /// </summary>
    public static void IterateDecisionTableRows(
      StateContainer container,
      DependencyScope scope,
      long frameId,
      IValueStack valueStack,
      IDecisionTableInfo decisionTableInfo,
      DecisionTableCondition[] conditions,
      DecisionTableAction[] actions)
    {
      // Declared outside the loop because the tracer reads each row's outcome through the closure
      // passed to it.
      var rowResult = false;
      // Starts at -1 and is passed to conditions and actions; only the tracer's callback changes
      // it, by setting the frame id for the current row.
      long rowFrameId = -1;

      var decisionTableElement = (DecisionTableElement)container.GetElement(decisionTableInfo);
      decisionTableElement.InitializeRowResults();

      IEnumerable<IDecisionTableRowInfo> rows;

      // With rule tracing on, rows come through DecisionTableRowTracer, which reads rowResult and
      // sets rowFrameId through its callbacks; otherwise the info's rows are used directly and
      // rowFrameId stays -1.
      if (scope.Engine.Arguments.LogOptions.HasFlag(EngineLogOptions.RuleTrace))
      {
        rows = new DecisionTableRowTracer(container, scope, frameId, decisionTableInfo, () => rowResult, id => rowFrameId = id);
      }
      else
      {
        rows = decisionTableInfo.Rows;
      }

      // One slot per condition column, reused by every row, so the log call also gets the count of
      // slots this row filled. For example, with three columns and a row whose second condition
      // fails, slots 0 and 1 are filled and the count passed is 2.
      var conditionResults = new bool[decisionTableInfo.ConditionColumns.Count];

      foreach (var rowInfo in rows)
      {
        rowResult = true; // assume true until a condition fails

        var conditionOrdinal = 0;

        try
        { // Evaluate row conditions
          foreach (var rowConditionInfo in rowInfo.ConditionCells)
          {
            // The cell's ConditionOrdinal picks the compiled condition, while the local
            // conditionOrdinal counts positions within this row.
            var conditionResult = conditions[rowConditionInfo.ConditionOrdinal].Evaluate(container, scope, rowFrameId, valueStack);

            conditionResults[conditionOrdinal++] = conditionResult;

            if (!conditionResult)
            { // If row condition result false, break out and go to next row.
              rowResult = false;
              break;
            }
          }

          // record debug info
          scope.Engine.Instrument_LogDecisionTableRow(
            decisionTableElement,
            rowInfo,
            conditionResults,
            conditionOrdinal,
            rowResult);

          if (rowResult)
          { // If we got through the condition columns, execute the action columns.
            foreach (var rowActionInfo in rowInfo.ActionCells)
            {
              try
              {
                // The cell's ActionOrdinal picks the compiled action, and the table info and the
                // cell info are passed to it.
                actions[rowActionInfo.ActionOrdinal].Execute(
                         container,
                         scope,
                         rowFrameId,
                         valueStack,
                         decisionTableInfo,
                         rowActionInfo);
              }
              catch (Exception e)
              {
                // Exceptions are handled per action, so one failing action does not stop the rest
                // of the row's actions.
                RuleEngine.HandleException(e, container, decisionTableInfo, scope, frameId, valueStack);
              }
            }

            // With ExitOnFirstTrue, the first row whose conditions all pass ends the table;
            // otherwise every true row runs its actions.
            if (decisionTableInfo.ExitOnFirstTrue)
            {
              break;
            }
          }
        }
        catch (Exception ex)
        {
          // Exceptions are handled per row, so iteration continues with the next row.
          RuleEngine.HandleException(ex, container, decisionTableInfo, scope, frameId, valueStack);
        }
      }
    }
  }
}
