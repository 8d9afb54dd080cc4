/*
 * Builds the runtime objects a compiled decision table uses: condition and action wrappers around
 * compiled delegates, and a row enumerator that emits trace events. The nested Expressions classes
 * produce expression-tree New nodes for these wrappers, so compiled code can construct them; when
 * a literal argument is bound, a typed generic subclass is chosen by the argument's type. At run
 * time, Evaluate and Execute pass the container, dependency scope, frame id and value stack on to
 * the stored delegate. The set-value actions first log and trace through scope.Engine, depending
 * on its instrumentation flags. DecisionTableRowTracer walks the table's rows, wraps each in
 * row-start and row-end trace calls, and uses callbacks from its creator to read the row result
 * and to publish the row frame id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.Rules.DecisionTables
{
  /// <summary>
  /// Wraps a compiled action delegate; Execute returns whatever the delegate returns, and the table
  /// info and action info arguments are ignored here and used only by overriding subclasses.
  /// </summary>
  internal class DecisionTableAction
  {
    private readonly ExecutionDelegate _executeAction;

    /// <summary>
    /// Lets subclasses that hold their own delegate skip this field; they override Execute, so the
    /// base delegate stays null for them.
    /// </summary>
    protected DecisionTableAction() { }

    public DecisionTableAction(ExecutionDelegate executeAction)
    {
      _executeAction = executeAction;
    }

    public virtual bool Execute(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
    {
      return _executeAction(container, scope, frameId, valueStack);
    }

    /// <summary>
    /// Creates expression-tree nodes that construct action wrappers. The constructors are resolved
    /// once by reflection in the static constructor.
    /// </summary>
    public static class Expressions
    {
      private static readonly ConstructorInfo _blActionConstructorInfo;
      private static readonly ConstructorInfo _setValueConstructorInfo;
      private static readonly Dictionary<Type, ConstructorInfo> _typedSetValueActionConstructorInfos;


      static Expressions()
      {
        _blActionConstructorInfo = typeof(DecisionTableAction).GetConstructor(new[] { typeof(ExecutionDelegate) });
        _setValueConstructorInfo = typeof(DecisionTableSetValueAction).GetConstructor(new[] { typeof(ExecutionDelegate) });

        // Each key is the CLR type of a literal set-value argument, mapped to the matching
        // DecisionTableSetValueAction<T> constructor taking (ExecutionDelegate<T>, T).
        _typedSetValueActionConstructorInfos = new Dictionary<Type, ConstructorInfo>(6);
        var stringType = typeof(string);
        _typedSetValueActionConstructorInfos[stringType] = typeof(DecisionTableSetValueAction<string>).GetConstructor(new[] { typeof(ExecutionDelegate<string>), typeof(string) });
        var decimalType = typeof(decimal);
        _typedSetValueActionConstructorInfos[decimalType] = typeof(DecisionTableSetValueAction<decimal>).GetConstructor(new[] { typeof(ExecutionDelegate<decimal>), typeof(decimal) });
        var longType = typeof(long);
        _typedSetValueActionConstructorInfos[longType] = typeof(DecisionTableSetValueAction<long>).GetConstructor(new[] { typeof(ExecutionDelegate<long>), typeof(long) });
        var doubleType = typeof(bool);
        _typedSetValueActionConstructorInfos[doubleType] = typeof(DecisionTableSetValueAction<bool>).GetConstructor(new[] { typeof(ExecutionDelegate<bool>), typeof(bool) });
        var dateType = typeof(Date);
        _typedSetValueActionConstructorInfos[dateType] = typeof(DecisionTableSetValueAction<Date>).GetConstructor(new[] { typeof(ExecutionDelegate<Date>), typeof(Date) });
        var dotNetDatetimeType = typeof(DateTime);
        _typedSetValueActionConstructorInfos[dotNetDatetimeType] = typeof(DecisionTableSetValueAction<DateTime>).GetConstructor(new[] { typeof(ExecutionDelegate<DateTime>), typeof(DateTime) });
      }

      public static Expression New(Expression executeAction)
      {
        return Expression.New(_blActionConstructorInfo, new[] { executeAction });
      }

      /// <summary>
      /// The constructor is picked by setValueActionArgument.Type, which must be string, decimal,
      /// long, bool, Date or DateTime; any other type throws KeyNotFoundException. The
      /// executeAction expression must be of type ExecutionDelegate&lt;T&gt; for that same T.
      /// </summary>
      public static Expression NewSetLiteralValue(Expression executeAction, Expression setValueActionArgument)
      {
        return Expression.New(_typedSetValueActionConstructorInfos[setValueActionArgument.Type], new[] { executeAction, setValueActionArgument });
      }

      /// <summary>
      /// Builds the untyped set-value action, which adds logging and tracing around a plain
      /// ExecutionDelegate but carries no literal argument.
      /// </summary>
      public static Expression NewSetValue(Expression executeAction)
      {
        return Expression.New(_setValueConstructorInfo, new[] { executeAction });
      }
    }
  }

  /// <summary>
  /// Binds one constant argument to a generic condition delegate, so one compiled delegate can be
  /// reused with different literal values; each Evaluate passes the stored value as the last
  /// argument.
  /// </summary>
  internal sealed class DecisionTableCondition<T> : DecisionTableCondition
  {
    private readonly EvaluationDelegate<T, bool> _evaluateCondition;
    private readonly T _conditionArgument;

    public DecisionTableCondition(EvaluationDelegate<T, bool> evaluateCondition, T conditionArgument)
    {
      _evaluateCondition = evaluateCondition;
      _conditionArgument = conditionArgument;
    }

    public override bool Evaluate(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack)
    {
      return _evaluateCondition(container, scope, frameId, valueStack, _conditionArgument);
    }
  }

  /// <summary>
  /// Untyped condition wrapper whose Evaluate returns the stored delegate's result; the generic
  /// subclass uses the protected constructor and overrides Evaluate.
  /// </summary>
  internal class DecisionTableCondition
  {
    private readonly EvaluationDelegate<bool> _evaluateCondition;

    protected DecisionTableCondition() { }

    public DecisionTableCondition(EvaluationDelegate<bool> evaluateCondition)
    {
      _evaluateCondition = evaluateCondition;
    }

    public virtual bool Evaluate(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack)
    {
      return _evaluateCondition(container, scope, frameId, valueStack);
    }

    public static class Expressions
    {
      private static readonly ConstructorInfo _paramaterlessConstructorInfo;
      private static readonly Dictionary<Type, ConstructorInfo> _typedConstructorInfos;

      static Expressions()
      {
        _paramaterlessConstructorInfo = typeof(DecisionTableCondition).GetConstructor(new[] { typeof(EvaluationDelegate<bool>) });

        // Holds five condition argument types; unlike the action table it has no entry for Date,
        // so a Date literal cannot be bound through New(evaluateCondition, conditionArgument).
        _typedConstructorInfos = new Dictionary<Type, ConstructorInfo>(4);

        var stringType = typeof(string);
        _typedConstructorInfos[stringType] = typeof(DecisionTableCondition<string>).GetConstructor(new[] { typeof(EvaluationDelegate<string, bool>), typeof(string) });

        var decimalType = typeof(decimal);
        _typedConstructorInfos[decimalType] = typeof(DecisionTableCondition<decimal>).GetConstructor(new[] { typeof(EvaluationDelegate<decimal, bool>), typeof(decimal) });

        var longType = typeof(long);
        _typedConstructorInfos[longType] = typeof(DecisionTableCondition<long>).GetConstructor(new[] { typeof(EvaluationDelegate<long, bool>), typeof(long) });

        var boolType = typeof(bool);
        _typedConstructorInfos[boolType] = typeof(DecisionTableCondition<bool>).GetConstructor(new[] { typeof(EvaluationDelegate<bool, bool>), typeof(bool) });

        var dateTimeType = typeof(DateTime);
        _typedConstructorInfos[dateTimeType] = typeof(DecisionTableCondition<DateTime>).GetConstructor(new[] { typeof(EvaluationDelegate<DateTime, bool>), typeof(DateTime) });
      }

      public static Expression New(Expression evaluateCondition)
      {
        return Expression.New(_paramaterlessConstructorInfo, new[] { evaluateCondition });
      }

      public static Expression New(Expression evaluateCondition, Expression conditionArgument)
      {
        // conditionArgument.Type must be string, decimal, long, bool or DateTime. Any other type throws
        // KeyNotFoundException from the lookup.
        return Expression.New(_typedConstructorInfos[conditionArgument.Type], new[] { evaluateCondition, conditionArgument });
      }
    }
  }

  /// <summary>
  /// Enumerating yields the table's rows in order and, as a side effect, emits row-start and
  /// row-end trace events around each one. The caller must update the value returned by
  /// GetRowResult before advancing, because that value is read when the previous row is closed.
  /// </summary>
  internal sealed class DecisionTableRowTracer : IEnumerable<IDecisionTableRowInfo>
  {
    public readonly StateContainer Container;
    public readonly RuleEngine Engine;
    public readonly long DecisionTableFrameId;
    public readonly IDecisionTableInfo DecisionTableInfo;
    /// <summary>
    /// Called when a row's end is traced, to get that row's result.
    /// </summary>
    public readonly Func<bool> GetRowResult;
    /// <summary>
    /// Receives each new row's frame id before its start is traced, so the caller can parent nested
    /// trace frames under the row.
    /// </summary>
    public readonly Action<long> SetRowFrameId;

    public DecisionTableRowTracer(StateContainer container, DependencyScope scope, long decisionTableFrameId, IDecisionTableInfo decisionTableInfo, Func<bool> getRowResult, Action<long> getRowFrameId)
    {
      Container = container;
      Engine = scope.Engine;
      DecisionTableFrameId = decisionTableFrameId;
      DecisionTableInfo = decisionTableInfo;
      GetRowResult = getRowResult;
      SetRowFrameId = getRowFrameId;
    }

    public IEnumerator<IDecisionTableRowInfo> GetEnumerator()
    {
      return new DecisionTableRowTracerEnumerator(this);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private sealed class DecisionTableRowTracerEnumerator : IEnumerator<IDecisionTableRowInfo>
    {
      /// <summary>
      /// Marks an enumerator that has not yet been advanced; Dispose uses it to skip the row-end
      /// trace.
      /// </summary>
      private const int ResetIndex = -1;
      private readonly DecisionTableRowTracer _tracer;
      private readonly IDecisionTableRowInfo[] _rows;
      private IDecisionTableRowInfo _current;
      private int _index;
      private long _rowFrameId;

      public DecisionTableRowTracerEnumerator(DecisionTableRowTracer tracer)
      {
        _tracer = tracer;
        // Copies the rows once, so the count and order stay fixed for this enumeration even if
        // Rows yields lazily.
        _rows = tracer.DecisionTableInfo.Rows.ToArray();

        Reset();
      }

      /// <summary>
      /// Closes the row still open when enumeration stops, whether by break or by reaching the end.
      /// With 3 rows, the fourth MoveNext sets _index to 3 and returns false; since 3 &lt;= 3, row
      /// 3's end is traced here, not in MoveNext.
      /// </summary>
      public void Dispose()
      {
        if (_index != ResetIndex && _index <= _rows.Length)
        {
          _tracer.Engine.TraceConsumer.TraceDecisionTableRowEnd(_tracer.GetRowResult(), _rowFrameId);
        }
      }

      public bool MoveNext()
      {
        // The increment happens before the check, so after the end _index equals _rows.Length, and
        // each further call moves it one higher.
        if (++_index >= _rows.Length)
        {
          return false;
        }

        // From the second row on, the previous row is closed before the next one starts. This
        // keeps start and end events strictly paired and in sequence.
        if (_index > 0)
        {
          _tracer.Engine.TraceConsumer.TraceDecisionTableRowEnd(_tracer.GetRowResult(), _rowFrameId);
        }

        _current = _rows[_index];
        // A fresh frame id is taken for every row; it is stored for the matching row-end call and
        // handed to the caller.
        _rowFrameId = _tracer.Engine.TraceConsumer.GetNextFrameId();
        _tracer.SetRowFrameId(_rowFrameId);

        _tracer.Engine.TraceConsumer.TraceDecisionTableRowStart(_tracer.Container, _tracer.DecisionTableInfo, _current, _tracer.DecisionTableFrameId, _rowFrameId);

        return true;
      }

      public void Reset()
      {
        // Returns to the not-yet-started state; the constructor calls this so that the first
        // MoveNext lands on index 0.
        _index = ResetIndex;
        _current = null;
      }

      public IDecisionTableRowInfo Current => _current;

      object System.Collections.IEnumerator.Current => _current;
    }
  }

  /// <summary>
  /// Set-value action with a literal argument of type T; the argument is traced and then passed to
  /// the delegate as its last parameter.
  /// </summary>
  internal sealed class DecisionTableSetValueAction<T> : DecisionTableAction
  {
    private readonly ExecutionDelegate<T> _executeAction;
    private readonly T _setValueActionArgument;

    public DecisionTableSetValueAction(ExecutionDelegate<T> executeAction, T setValueActionArgument)
    {
      _executeAction = executeAction;
      _setValueActionArgument = setValueActionArgument;
    }

    public override bool Execute(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
    {
      // Logs the row action only when execution-message instrumentation is enabled.
      if (scope.Engine.Arguments.ShouldInstrument_ExecutionMessages)
      {
        scope.Engine.Instrument_LogDecisionTableRowAction(container, decisionTableInfo, actionInfo);
      }

      if (scope.Engine.Arguments.ShouldInstrument_TraceExecuteElement)
      {
        // Three consecutive frame ids are drawn in argument order. If the next id is 10, the
        // set-value frame gets 10 and the trace call also receives 11 and 12. Execution then
        // continues with frameId 10, so nested traces sit under the set-value frame rather than
        // the row frame.
        var setValueFrameId = scope.Engine.TraceConsumer.GetNextFrameId();
        // The true flag and the literal value mark this trace as carrying a literal argument.
        scope.Engine.TraceConsumer.TraceDecisionTableSetValueAction(container, actionInfo, true, _setValueActionArgument, frameId, setValueFrameId, scope.Engine.TraceConsumer.GetNextFrameId(), scope.Engine.TraceConsumer.GetNextFrameId());
        frameId = setValueFrameId;
      }

      return _executeAction(container, scope, frameId, valueStack, _setValueActionArgument);
    }
  }

  /// <summary>
  /// Set-value action without a literal. It uses the same instrumentation sequence as the generic
  /// version, but it traces false with a null value.
  /// </summary>
  internal sealed class DecisionTableSetValueAction : DecisionTableAction
  {
    private readonly ExecutionDelegate _executeAction;

    public DecisionTableSetValueAction(ExecutionDelegate executeAction)
    {
      _executeAction = executeAction;
    }

    public override bool Execute(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
    {
      if (scope.Engine.Arguments.ShouldInstrument_ExecutionMessages)
      {
        scope.Engine.Instrument_LogDecisionTableRowAction(container, decisionTableInfo, actionInfo);
      }

      if (scope.Engine.Arguments.ShouldInstrument_TraceExecuteElement)
      {
        // Draws the same three consecutive frame ids as the generic version, and the delegate runs
        // under the first one.
        var setValueFrameId = scope.Engine.TraceConsumer.GetNextFrameId();
        scope.Engine.TraceConsumer.TraceDecisionTableSetValueAction(container, actionInfo, false, null, frameId, setValueFrameId, scope.Engine.TraceConsumer.GetNextFrameId(), scope.Engine.TraceConsumer.GetNextFrameId());
        frameId = setValueFrameId;
      }

      return _executeAction(container, scope, frameId, valueStack);
    }
  }
}
