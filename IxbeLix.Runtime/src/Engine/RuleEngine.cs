/*
 * Executes a rule session's elements against its state, enforcing cycle-count, timeout,
 * cancellation and nesting-depth limits while sending progress to a log consumer and a trace
 * consumer. Work enters through ProcessAgendaItems, the container and field helpers, or delegates
 * compiled from the nested Expressions and EngineExecutionTasks builders, which bind back to the
 * engine's own Execute, ExecuteFromInfo and instrumentation methods by reflection. Each execution
 * opens a dependency scope, runs a cached compiled delegate for the element, stores its result and
 * closes the scope. Exceptions pass through HandleException, which logs them, stores a result,
 * halts a ruleset or rethrows, depending on the element kind and the application's error policy.
 * One engine instance holds the per-run state that every call shares, such as the cycle counter,
 * logical stack depth and consumers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Internal;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.Logic;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;

namespace IxbeLix.Runtime.Engine
{
    /// <summary>
    /// Per-run execution context. Most fields are readonly copies of RuleEngineArguments values, so
    /// that compiled expression trees can read them directly through the FieldInfo handles captured
    /// in Expressions.
    /// </summary>
    internal class RuleEngine : IDisposable
    {
        /// <summary>
        /// Polled on every CheckExcutionLimiters call. A requested cancellation surfaces as a
        /// HaltEngineException, not as an OperationCanceledException.
        /// </summary>
        private readonly CancellationToken _cancelToken;
        /// <summary>
        /// Absolute deadline computed once in the constructor. CheckExcutionLimiters pushes it
        /// later by the running total of function compile time.
        /// </summary>
        private readonly DateTime _executionTimeoutTime;
        /// <summary>
        /// Number of Execute and ExecuteFromInfo calls currently open on this engine, including
        /// calls carried onto helper threads. It is a plain int: a thread that hands work to a new
        /// thread blocks on Wait until that work returns, so the count rises and falls in step
        /// across both threads.
        /// </summary>
        private int _logicalStackDepth;

        public readonly Guid Id;
        public readonly Guid SessionId;
        public readonly SessionState SessionState;
        public readonly IRuleApplicationInfo RuleApplicationInfo;
        public readonly StateContainerXmlSerializer XmlSerializer;
        public readonly RuleSessionDataProvider DataProvider;

        public readonly IHighResolutionTimer Timer;
        public readonly CompileSettings CompileSettings;
        public readonly long MaxCycleCount;

        public readonly EngineLogOptions LogOptions;
        public readonly InstrumentationType InstrumentationTypes;
        public readonly BoundStateSettings BoundStateSettings;
        /// <summary>
        /// Source of the compiled per-info execution delegates fetched in Execute and
        /// ExecuteFromInfo. It also owns the compile-constant list copied into CompileConstants.
        /// </summary>
        public readonly DelegateCache DelegateCache;

        public readonly DateTime Now;
        public readonly bool EnableXsdValidationOnInternalSchema;

        public readonly RuleEngineArguments Arguments;

        public readonly bool ShouldInstrument_ExecutionMessages;
        public readonly bool ShouldInstrument_StateChanges;
        public readonly bool ShouldInstrument_SummaryStats;
        public readonly bool ShouldInstrument_CollectionMemberAdded;
        public readonly bool ShouldInstrument_CollectionMemberRemoved;
        public readonly bool ShouldInstrument_RuleValues;
        /// <summary>
        /// One of four variants built by CreateExecuteDelegate from the log options. The trace and
        /// detail-statistics choice is made once per engine, not on every element execution.
        /// </summary>
        public readonly Action<IExecutableElement, DependencyScope, IValueStack, long> ExecuteElement;
        /// <summary>
        /// Read at run time by the expressions that GetCompileConstant builds. It is null when no
        /// DelegateCache was supplied.
        /// </summary>
        public readonly List<object> CompileConstants;

        /// <summary>
        /// Assigned in the constructor only when the arguments are not RuleEngineArguments.Empty.
        /// It is left unassigned for test engines.
        /// </summary>
        public IExecutionLogConsumer LogConsumer;
        /// <summary>
        /// Either a recording consumer or a NullExecutionTraceConsumer, so callers such as
        /// ProcessAgendaItems invoke it without checking the RuleTrace flag.
        /// </summary>
        public IExecutionTraceConsumer TraceConsumer;
        public int ExecutionLap;
        /// <summary>
        /// Incremented atomically by CheckExcutionLimiters. It is compared against MaxCycleCount
        /// after each increment.
        /// </summary>
        public long CurrentCycleCount;

        /// <summary>
        /// Chains to the private constructor first, because DataProvider is readonly and is
        /// assigned only there; every other field is set here. enableExecutionTimeout decides
        /// whether a real deadline is computed.
        /// </summary>
        public RuleEngine(RuleEngineArguments args, bool enableExecutionTimeout, CancellationToken cancelToken) : this(args.DataProvider)
        {
            _cancelToken = cancelToken;
            Id = Guid.NewGuid();
            SessionId = args.SessionId;
            SessionState = args.State;
            RuleApplicationInfo = args.RuleApplicationInfo;
            XmlSerializer = args.XmlSerializer;

            Timer = args.Timer;
            MaxCycleCount = args.MaxCycleCount;

            LogOptions = args.LogOptions;
            InstrumentationTypes = args.InstrumentationTypes;
            BoundStateSettings = args.BoundStateSettings;
            DelegateCache = args.DelegateCache;

            // The null-conditional access leaves CompileConstants null instead of throwing when
            // the arguments carry no DelegateCache.
            CompileConstants = DelegateCache?.CompileConstants.GetList();

            Now = args.Now;
            ExecutionLap = args.ExecutionLap;

            // These three booleans cache flag tests on LogOptions, so the hot instrumentation
            // methods below test a single field.
            ShouldInstrument_ExecutionMessages = args.LogOptions.HasFlag(EngineLogOptions.Execution);
            ShouldInstrument_StateChanges = args.LogOptions.HasFlag(EngineLogOptions.StateChanges);
            ShouldInstrument_SummaryStats = args.LogOptions.HasFlag(EngineLogOptions.SummaryStatistics);

            //  Special case flags for performance on fundamental logging operations
            ShouldInstrument_CollectionMemberAdded = ShouldInstrument_StateChanges || args.InstrumentationTypes.HasFlag(InstrumentationType.CollectionMemberAdded);
            ShouldInstrument_CollectionMemberRemoved = ShouldInstrument_StateChanges || args.InstrumentationTypes.HasFlag(InstrumentationType.CollectionMemberRemoved);
            // Driven by StoreChildLogicValues, not by LogOptions. Instrument_LogDecisionTableRow
            // uses it to decide whether row results are kept on the decision table element.
            ShouldInstrument_RuleValues = args.StoreChildLogicValues;

            CompileSettings = args.CompileSettings;

            EnableXsdValidationOnInternalSchema = args.EnableXsdValidationOnInternalSchema;

            // The Empty arguments instance is what the static Expressions constructor passes in
            // when it builds a throwaway engine to capture method handles, so no consumers are
            // created for it.
            if (args != RuleEngineArguments.Empty)
            {
                LogConsumer = new ExecutionLogConsumer(RuleApplicationInfo, LogOptions, args.RuleSets);
                // TraceExecutionConsumer gets Timer, SessionState and SessionId, which are already
                // assigned above. Without the RuleTrace flag, the null consumer absorbs every
                // trace call.
                TraceConsumer = LogOptions.HasFlag(EngineLogOptions.RuleTrace)
                    ? new ExecutionTraceConsumer(Timer, SessionState, SessionId, RuleApplicationInfo, false, false)
                    : new NullExecutionTraceConsumer();
            }

            Arguments = args;
            // The chosen lambdas capture this engine and read Timer and TraceConsumer at call
            // time, so they see the values assigned above.
            ExecuteElement = CreateExecuteDelegate(args.LogOptions);

            // With the timeout disabled, the deadline is ten years short of DateTime.MaxValue.
            // CheckExcutionLimiters adds the compile-time total to it, and adding any positive
            // TimeSpan to MaxValue itself would be out of range.
            _executionTimeoutTime = enableExecutionTimeout ? (args.ExecutionStartTime.Add(args.ExecutionTimeout)) : (DateTime.MaxValue.AddYears(-10));
        }

        /// <summary>
        /// Sets only DataProvider. Every other field keeps its default (nulls, zeros, false),
        /// including MaxCycleCount 0 and an unset _executionTimeoutTime.
        /// </summary>
        private RuleEngine(RuleSessionDataProvider dataProvider)
        {
            DataProvider = dataProvider;
        }

        /// <summary>
        /// Returns an engine holding nothing but the data provider, built through the private
        /// constructor without any arguments or consumers.
        /// </summary>
        public static RuleEngine CreateTestEngine(RuleSessionDataProvider dataProvider)
        {
            return new RuleEngine(dataProvider);
        }

        #region IDisposable Members

        /// <summary>
        /// Signals completion to the trace consumer first, then to the log consumer through its
        /// IInstrumentationConsumer interface.
        /// </summary>
        public void Dispose()
        {
            TraceConsumer.OnEventsComplete();
            ((IInstrumentationConsumer)LogConsumer).OnEventsComplete();
        }
        #endregion

        /// <summary>
        /// Called once per limited step: ExecuteFromInfo calls it for every non-collection info. It
        /// checks, in order, cycle count, wall-clock deadline and cancellation, and throws on the
        /// first one that fails.
        /// </summary>
        public void CheckExcutionLimiters()
        {
            // Increment-then-compare: with MaxCycleCount 1000, calls 1 through 1000 pass and call
            // 1001 throws. The counter stays at 1001, which is what the message reports.
            if (Interlocked.Increment(ref CurrentCycleCount) > MaxCycleCount)
            {
                throw EngineExceptionFactory.LogicalExecutionCycleCountExceeded(MaxCycleCount.ToString(), CurrentCycleCount.ToString());
            }

            // Time is taken from the injected high-resolution timer rather than DateTime.UtcNow,
            // the same clock used for ExecutionStartTime comparisons in the message below.
            var now = Timer.UtcNow;
            // Time spent compiling functions does not count against the limit. With start S, a 30
            // s timeout and 2 s of compile time so far, this throws only once the timer passes S +
            // 32 s.
            if (now > _executionTimeoutTime.Add(LogConsumer.FunctionCompileTime.RunningTotal))
            {
                // The message reports the configured timeout and the elapsed time since
                // ExecutionStartTime, both in seconds to three decimals. The elapsed figure
                // includes compile time.
                throw EngineExceptionFactory.LogicalExecutionTimeoutExceeded(Arguments.ExecutionTimeout.TotalSeconds.ToString("0.000"),
                                                                             now.Subtract(Arguments.ExecutionStartTime).TotalSeconds.ToString("0.000"));
            }

            // Checked last, so a cycle or timeout failure takes precedence over a cancellation
            // requested at the same moment.
            if (_cancelToken.IsCancellationRequested)
            {
                throw new HaltEngineException("Rule engine halted due to execution cancellation.");
            }
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG_DEPENDENCIES is defined.
        /// Even then it does nothing without an attached debugger.
        /// </summary>
        [Conditional("DEBUG_DEPENDENCIES")]
        private void DebugDumpDependencies(IExecutableElement executableElement)
        {
            if (!Debugger.IsAttached)
            {
                return;
            }

            var table = new FormattedTextTable(executableElement.ExecutableInfo.Name + ": Value Dependencies");
            foreach (var dependency in SessionState.GetValueDependencies())
            {
                table.AddRow();
                table.AddCell("Element", dependency.SubscribingElementId);
                table.AddCell("Depends On", dependency.PublishingElementId);
            }
        }

        /// <summary>
        /// Builds the per-element execute delegate for one of four combinations of RuleTrace and
        /// DetailStatistics. Every variant first asks the element whether it can run in the scope;
        /// a skipped element produces no trace frame and no timing.
        /// </summary>
        private Action<IExecutableElement, DependencyScope, IValueStack, long> CreateExecuteDelegate(EngineLogOptions logOptions)
        {
            if (logOptions.HasFlag(EngineLogOptions.RuleTrace))
            {
                if (logOptions.HasFlag(EngineLogOptions.DetailStatistics))
                {
                    return (element, scope, valueStack, parentFrameId) =>
                    {
                        // The CanExecute test comes before the timer read and the frame
                        // allocation, so elements that are skipped cost neither.
                        if (!element.CanExecute(scope))
                        {
                            return;
                        }
                        var startTime = Timer.UtcNow;
                        // A new trace frame is allocated for this element and recorded as a child
                        // of parentFrameId. Execute then receives both ids, so the stored result
                        // is attributed to the parent frame and the element's work nests under the
                        // new one.
                        var frameId = TraceConsumer.GetNextFrameId();
                        TraceConsumer.TraceExecuteElement(element.ExecutableInfo, element.Container, parentFrameId, frameId);
                        Execute(element, scope, valueStack, parentFrameId, frameId);

                        // Timing is always measured but recorded only for infos flagged to appear
                        // in detail statistics.
                        if (element.ExecutableInfo.ShowAsElementInDetailStats)
                        {
                            Instrument_DetailStats_ExecuteElement(scope, element.ExecutableInfo, startTime);
                        }
                    };
                }

                return (element, scope, valueStack, parentFrameId) =>
                    {
                        if (!element.CanExecute(scope))
                        {
                            return;
                        }
                        var frameId = TraceConsumer.GetNextFrameId();
                        TraceConsumer.TraceExecuteElement(element.ExecutableInfo, element.Container, parentFrameId, frameId);
                        Execute(element, scope, valueStack, parentFrameId, frameId);
                    };
            }

            // Without RuleTrace, -1 is passed for both frame ids, the same marker that the
            // compiled expressions pass through Function.NoTraceFrameIdExpression.
            if (logOptions.HasFlag(EngineLogOptions.DetailStatistics))
            {
                return (element, scope, valueStack, parentFrameId) =>
                    {
                        if (!element.CanExecute(scope))
                        {
                            return;
                        }

                        var startTime = Timer.UtcNow;
                        Execute(element, scope, valueStack, -1, -1);

                        if (element.ExecutableInfo.ShowAsElementInDetailStats)
                        {
                            Instrument_DetailStats_ExecuteElement(scope, element.ExecutableInfo, startTime);
                        }
                    };
            }

            return (element, scope, valueStack, parentFrameId) =>
                {
                    if (!element.CanExecute(scope))
                    {
                        return;
                    }

                    Execute(element, scope, valueStack, -1, -1);
                };
        }

        /// <summary>
        /// Returns the RuleEngine_Idle subclass, which can override the virtual Instrument_ methods
        /// of this class.
        /// </summary>
        public static RuleEngine CreateIdle(RuleEngineArguments args)
        {
            return new RuleEngine_Idle(args);
        }

        // Execute all ruleset elements with Auto activationmode on data in the collection. Used to execute RuleSets that 
        // are marked as being on EntityWired fields and Defaults.
        public static void ExecuteAutoRuleSets(StateCollection collection, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Each member is passed with its own one-based index, so the overload below can find
            // the exact collection-member context even when the same container appears in the
            // collection more than once.
            foreach (var m in collection.GetMembers())
            {
                ExecuteAutoRuleSets(m.MemberValue, m.OneBasedMemberIndex, collection, scope, frameId, stack);
            }
        }

        /// <summary>
        /// Finds the parent context that links memberContainer to this collection at the given
        /// position, then makes sure auto rules have run for the member and for that context's
        /// container.
        /// </summary>
        public static void ExecuteAutoRuleSets(StateContainer memberContainer, int? index, StateCollection collection, DependencyScope scope, long frameId, IValueStack stack)
        {
            // A null index means the last position. For a three-member collection, the context
            // searched for is the one with OneBasedMemberIndex 3.
            index = index ?? collection.Count;

            IContainerContext memberContext = null;
            // A container can have several parent contexts. Only a CollectionMember context for
            // this same collection element and position is accepted.
            foreach (var parentContext in memberContainer.GetParentContexts())
            {
                if (parentContext.ContextType == StateContainerParentContextType.CollectionMember && 
                    parentContext.Element.Equals(collection.GetElement()) &&
                    ((CollectionMemberContext)parentContext).OneBasedMemberIndex == index)
                {
                    memberContext = parentContext;
                    break;
                }
            }

            // Reaching here means no context tied the member to this collection and position,
            // which the engine reports as an unexpected failure.
            if (memberContext == null)
            {
                throw EngineExceptionFactory.RuleEnginerUnexpectedException();
            }

            // The method is static, so the engine is taken from the scope.
            scope.Engine.EnsureContainerAutoRulesHaveRun(memberContainer, memberContext, frameId, stack);
        }


        /// <summary>
        /// Drains the session agenda: it repeatedly takes the next item allowed by clearMode and
        /// thruRingNumber until none remain. It re-queries after every item, so items added while
        /// one runs are picked up in the same pass.
        /// </summary>
        public void ProcessAgendaItems(long parentFrameId, AgendaClearMode clearMode, int thruRingNumber = Int32.MaxValue)
        {
            // One trace frame covers the whole agenda pass, and each item's execution is traced
            // beneath it.
            var frameId = TraceConsumer.GetNextFrameId();
            TraceConsumer.Trace_ProcessAgenda_Start(Timer.UtcNow, parentFrameId, frameId);

            var agendaItem = SessionState.GetNextAgendaItem(clearMode, thruRingNumber);
            while (agendaItem != null)
            {
                try
                {
                    // Each item gets its own procedure scope at the item's ring number and an
                    // empty value stack, so nothing carries over from the previous item.
                    var newScope = new ProcedureDependencyScope(this, agendaItem.RingNumber);
                    var valueStack = new ValueStack();
                    ExecuteElement(agendaItem.Element, newScope, valueStack, frameId);
                }
                finally
                {
                    // Completion is reported even when execution throws. The exception then still
                    // propagates out of the loop and ends the pass.
                    agendaItem.AgendaExecutionComplete(agendaItem.RingNumber);
                }

                agendaItem = SessionState.GetNextAgendaItem(clearMode, thruRingNumber);
            }
        }

        /// <summary>
        /// Runs one element: it opens a dependency scope, invokes the cached compiled delegate on
        /// the element's container, and stores the returned value. Failures go through
        /// HandleException, and scope and element bookkeeping are closed in every case.
        /// </summary>
        public void Execute(IExecutableElement element, DependencyScope currentScope, IValueStack valueStack, long parentFrameId, long frameId)
        {
            _logicalStackDepth++;
            try
            {
                // This is a hard ceiling on logical nesting across all threads. Exceeding it
                // raises a plain InvalidOperationException, which is not routed through
                // HandleException.
                if( _logicalStackDepth >= Constants.LogicalStackDepthLimit )
                {
                    throw new InvalidOperationException($"Maximum execution stack depth exceeded ({Constants.LogicalStackDepthLimit} limit).");
                }
                
                // NOTE: We put a fence up into the stack to ensure not too many levels of inline calls are on the stack. By doing so
                //       we don't overflow the stack with thousands of calls for RuleApplication's with many many nodes that never
                //       call to an external source. Effectively it unwinds the large call stack of inline C# method calls for us.
                if ( _logicalStackDepth % Constants.LogicalThreadStackDepthLimit > 0 )
                {
                    // ExecuteStart runs before the scope is created, and ExecuteEnd runs after the
                    // scope has ended, so the element's own start and end bracket the whole scope
                    // lifetime.
                    element.ExecuteStart(this);
                    var info = element.ExecutableInfo;
                    // CreateScopeAndStartExecute returns the scope that the delegate runs in. That
                    // scope, not currentScope, is used for storing the result and for error
                    // handling.
                    var scope = DependencyScope.CreateScopeAndStartExecute(element, currentScope, frameId, valueStack);
                    try
                    {
                        // Delegate lookup is inside the try, so a compile failure
                        // (ExpressionCompilerException) for this info is handled like any other
                        // execution error.
                        var expression = DelegateCache.GetExecuteElementDelegate(info, this);
                        var result = expression(element.Container, scope, frameId, valueStack);
                        // The result is stored under parentFrameId, while the delegate ran under
                        // frameId. Without tracing, both are -1.
                        element.StoreResult(result, scope, parentFrameId, valueStack);
                    }
                    catch (Exception ex)
                    {
                        // HandleException may store a result and return, or it may rethrow. In
                        // both cases the finally block below still closes the scope and the
                        // element.
                        HandleException(ex, element.Container, info, scope, frameId, valueStack);
                    }
                    finally
                    {
                        // The scope ends before ExecuteEnd is called on the element, the reverse
                        // of the start order.
                        scope.EndExecute(info, element.Container, frameId, valueStack);
                        element.ExecuteEnd();
                    }
                }
                else
                {
                    try
                    {
                        // This branch runs when the depth is an exact multiple of
                        // LogicalThreadStackDepthLimit. With limit L, depths L, 2L, … rerun the
                        // same call on a new long-running thread; the call there raises the depth
                        // to L+1 and takes the inline branch on a fresh thread stack. This
                        // thread's increment stays in place while it waits, so the
                        // LogicalStackDepthLimit check still counts total nesting.
                        Task.Factory.StartNew(() => { Execute(element, currentScope, valueStack, parentFrameId, frameId); }, TaskCreationOptions.LongRunning).Wait();
                    }
                    catch( AggregateException ae )
                    {
                        // Wait wraps failures in AggregateException. Rethrowing the first
                        // flattened inner exception lets callers and HandleException see the same
                        // exception type that inline execution would have produced.
                        throw ae.Flatten().InnerExceptions.ToArray()[0];
                    }
                }
            }
            finally
            {
                // Decrements even when an exception is thrown, including the depth-limit
                // exception, so the count matches the number of open calls.
                _logicalStackDepth--;
            }            
        }

        /// <summary>
        /// Like Execute, but driven by an info and a container instead of an element object. There
        /// is no element start or end bookkeeping, no CanExecute test, and no stored result,
        /// because the delegate's return value is discarded. The same depth fence and thread hop
        /// apply.
        /// </summary>
        public void ExecuteFromInfo(IExecutableInfo executableInfo, StateContainer container, DependencyScope scope, IValueStack valueStack, long frameId)
        {
            _logicalStackDepth++;
            try
            {
                if( _logicalStackDepth >= Constants.LogicalStackDepthLimit )
                {
                    throw new InvalidOperationException($"Maximum execution stack depth exceeded ({Constants.LogicalStackDepthLimit} limit).");
                }
                
                // NOTE: We put a fence up into the stack to ensure not too many levels of inline calls are on the stack. By doing so
                //       we don't overflow the stack with thousands of calls for RuleApplication's with many many nodes that never
                //       call to an external source. Effectively it unwinds the large call stack of inline C# method calls for us.
                if (_logicalStackDepth % Constants.LogicalThreadStackDepthLimit > 0)
                {
                    // Only non-collection infos count as a cycle and are checked against the
                    // timeout and cancellation here.
                    if (!executableInfo.IsCollection)
                    {
                        CheckExcutionLimiters();
                    }

                    // Reuses the caller's scope rather than creating a child scope as Execute
                    // does.
                    scope.StartExecute(executableInfo, container, frameId, valueStack);
                    try
                    {
                        var expression = DelegateCache.GetExecuteElementDelegate(executableInfo, this);
                        expression(container, scope, frameId, valueStack);
                    }
                    catch (Exception ex)
                    {
                        HandleException(ex, container, executableInfo, scope, frameId, valueStack);
                    }
                    finally
                    {
                        scope.EndExecute(executableInfo, container, frameId, valueStack);
                    }
                }
                else
                {
                    try
                    {
                        Task.Factory.StartNew(() => { ExecuteFromInfo(executableInfo, container, scope, valueStack, frameId); }, TaskCreationOptions.LongRunning).Wait();
                    }
                    catch( AggregateException ae )
                    {
                        throw ae.Flatten().InnerExceptions.ToArray()[0];
                    } 
                }
            }
            finally
            {
                _logicalStackDepth--;
            }            
        }

        #region autorulesets

        /// <summary>
        /// Runs auto rulesets for a container just placed into a field, but only when the target is
        /// a field and the new container is an authored entity. Otherwise it returns without doing
        /// anything.
        /// </summary>
        public void ExecuteAutoRuleSets(IStateElement target, StateContainer newContainer, long frameId, IValueStack stack)
        {
            if (!(target.ElementInfo is IFieldInfo) || !newContainer.ContainerInfo.IsAuthoredEntity) return;

            // The ContainerField context whose element is the target identifies which parent owns
            // the new container.
            IContainerContext targetContext = null;
            foreach (var parentContext in newContainer.GetParentContexts())
            {
                if (parentContext.ContextType == StateContainerParentContextType.ContainerField && 
                    parentContext.Element.Equals(target))
                {
                    targetContext = parentContext;
                    break;
                }
            }

            if (targetContext == null)
            {
                throw EngineExceptionFactory.RuleEnginerUnexpectedException();
            }

            EnsureContainerAutoRulesHaveRun(newContainer, targetContext, frameId, stack);
        }

        public void ExecuteContainer(StateContainer container, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Containers whose ring number is above the scope's ring are left for a later pass.
            // For example, a ring-3 container is skipped inside a ring-2 scope.
            if (((IAgendaItem) container).RingNumber > scope.Ring)
            {
                return;
            }

            // Being skipped for ring or CanExecute returns before the try, so
            // AgendaExecutionComplete is called only for containers that were actually run.
            if (!container.CanExecute(scope))
            {
                return;
            }

            try
            {
                // Goes through ExecuteElement, so the container root gets the same trace and
                // detail-statistics handling as any element.
                ExecuteElement((IExecutableElement) container.GetRootElement(), scope, stack, frameId);
            }
            finally
            {
                ((IAgendaItem) container).AgendaExecutionComplete(scope.Ring);
            }
        }

        /// <summary>
        /// Makes sure a container-valued field's contents have run. It first runs the container
        /// that owns the field's context, then the value container itself, both in the caller's
        /// scope.
        /// </summary>
        public void ExecuteContainerField(StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            var valueElement = (ContainerElement)container.GetElement(valueInfo);
            // Reading the typed value goes through the element, so it may itself trigger
            // evaluation under the given scope and frame.
            var valueContainer = valueElement.GetTypedValue(scope, frameId, valueStack);
            // An empty field (no container assigned) has nothing to execute.
            if (valueContainer == null)
            {
                return;
            }

            // Single throws unless exactly one FieldContext on the value container points back at
            // this element, so the link is expected to be unique.
            var fieldContext = valueContainer.GetParentContexts().OfType<FieldContext>().Single(ctxt => ctxt.Element.Equals(valueElement));
            if (fieldContext.ContextContainer != null)
            {
                // The context container runs first, so anything on the owning side is up to date
                // before the member container's own rules read it.
                ExecuteContainer(fieldContext.ContextContainer, scope, frameId, valueStack);
            }

            // Ring and CanExecute filtering for both calls happen inside ExecuteContainer.
            ExecuteContainer(valueContainer, scope, frameId, valueStack);
        }

        /// <summary>
        /// Collection counterpart of ExecuteContainerField. For each member in order, it runs the
        /// member's owning context container and then the member, all under frame id -1.
        /// </summary>
        public void ExecuteCollectionField(StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            var collectionElement = (CollectionElement)container.GetElement(valueInfo);
            // Frame id -1 is used here and for every member, so nothing in this untraced path is
            // attributed to the caller's frame.
            var collection = collectionElement.GetTypedValue(scope, -1, valueStack);
            var oneBasedIndex = 1;
            // oneBasedIndex follows enumeration order, so the first member must have a context
            // with index 1, the second index 2, and so on. Single throws if a member has no such
            // context or has more than one.
            foreach (var member in collection.GetMembers())
            {
                var ownerContext = member.MemberValue.GetParentContexts().OfType<CollectionMemberContext>().Single(ctxt => ctxt.Element.Equals(collectionElement) && ctxt.OneBasedMemberIndex == oneBasedIndex);

                if (ownerContext.ContextContainer != null)
                {
                    ExecuteContainer(ownerContext.ContextContainer, scope, -1, valueStack);
                }

                ExecuteContainer(member.MemberValue, scope, -1, valueStack);
                oneBasedIndex++;
            }
        }

        /// <summary>
        /// Tracing variant of ExecuteCollectionField. It opens one frame for the collection and one
        /// child frame per member, and passes the member's frame on to its executions.
        /// </summary>
        public void ExecuteCollectionField_WithTracing(StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // The collection frame is recorded as a child of the caller's frame, using the value
            // info rather than an executable element.
            var collectionFrameId = TraceConsumer.GetNextFrameId();
            TraceConsumer.TraceExecuteElement(valueInfo, container, frameId, collectionFrameId);
            var collectionElement = (CollectionElement)container.GetElement(valueInfo);
            var collection = collectionElement.GetTypedValue(scope, -1, valueStack);
            var oneBasedIndex = 1;
            foreach (var member in collection.GetMembers())
            {
                var memberFrameId = TraceConsumer.GetNextFrameId();
                // The member start is timestamped with the engine timer and carries the member's
                // one-based index, so the trace shows which position each frame belongs to.
                TraceConsumer.Trace_ExecuteCollectionMemberStart(Timer.UtcNow, collectionElement, member.MemberValue, oneBasedIndex, collectionFrameId, memberFrameId);

                var ownerContext = member.MemberValue.GetParentContexts().OfType<CollectionMemberContext>().Single(ctxt => ctxt.Element.Equals(collectionElement) && ctxt.OneBasedMemberIndex == oneBasedIndex);

                if (ownerContext.ContextContainer != null)
                {
                    ExecuteContainer(ownerContext.ContextContainer, scope, memberFrameId, valueStack);
                }

                ExecuteContainer(member.MemberValue, scope, memberFrameId, valueStack);
                oneBasedIndex++;
            }
        }
        #endregion


        /// <summary>
        /// Ensures that ring-2 auto rules have run for a container and, first, for the container
        /// that owns its parent context. A container is run only if its NextRingToProcess is still
        /// 2 or lower, so repeated calls do not rerun finished containers.
        /// </summary>
        public void EnsureContainerAutoRulesHaveRun(StateContainer container, IContainerContext parentContext, long frameId, IValueStack stack)
        {
            DependencyScope scope = null;

            // The null-conditional makes the comparison false when the context has no container
            // (null <= 2 is false in C#), so that case is skipped rather than treated as pending.
            if (parentContext.ContextContainer?.NextRingToProcess <= 2)
            {
                // Ring 2 is the scope ring passed to ExecuteContainer, which then skips any
                // container whose ring number is above 2.
                scope = new ProcedureDependencyScope(this, 2);
                ExecuteContainer(parentContext.ContextContainer, scope, frameId, stack);
            }

            if (container.NextRingToProcess <= 2)
            {
                // A single ring-2 scope is shared when both the context container and the
                // container need to run.
                if (scope == null)
                {
                    scope = new ProcedureDependencyScope(this, 2);
                }
                ExecuteContainer(container, scope, frameId, stack);
            }
        }

        /// <summary>
        /// Central error routing used by Execute, ExecuteFromInfo and compiled delegates. Engine
        /// exceptions are handled directly. Integration, compiler and unexpected exceptions are
        /// wrapped into engine exceptions and passed back through this method. Marker exceptions
        /// for stop, halt-ruleset and halt-engine are dispatched to their own handlers. Returning
        /// normally means the error was absorbed at this level.
        /// </summary>
        public static void HandleException(Exception ex, StateContainer currentContainer, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            if (ex is EngineException)
            {
                HandleEngineException((EngineException)ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            // The wrapped exception is an EngineException, so the recursive call lands in
            // HandleEngineException, keeping the original as its inner exception.
            if (ex is IntegrationException)
            {
                HandleException(EngineExceptionFactory.IntegrationExceptionOccured(ex.Message, ex), currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            // A single wrapped exception is unwrapped and handled as itself.
            if (ex is AggregateException)
            {
                var innerExceptions = ((AggregateException)ex).Flatten().InnerExceptions.ToArray();
                if (innerExceptions.Length == 1)
                {
                    HandleException(innerExceptions[0], currentContainer, executableInfo, scope, frameId, stack);
                }

                HandleUnexpectedException(ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            if (ex is StopEngineOnErrorException)//If we are set to stop on error then we just rethrow.  Otherwise default behavior will blow away calculated values and Validation items.
            {
                throw ex;
            }
            
            // The halt-ruleset marker is handled before the general wrapping below, so it is never
            // logged as an unexpected error.
            if (ex is HaltRuleSetException)
            {
                HandleHaltRuleSetException((HaltRuleSetException)ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }
            if (ex is HaltEngineException)
            {
                HandleHaltEngineException((HaltEngineException)ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            // Compiler failures become engine exceptions through CompilerExceptionOccured and then
            // follow the engine-exception rules.
            if (ex is ExpressionCompilerException)
            {
                HandleCompilerException((ExpressionCompilerException)ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            if (ex is TargetInvocationException)
            {
                var inner = ex.InnerException;
                if (inner != null)
                {
                    HandleException(inner, currentContainer, executableInfo, scope, frameId, stack);
                }

                HandleUnexpectedException(ex, currentContainer, executableInfo, scope, frameId, stack);
                return;
            }

            // A StackOverflowException is rethrown unchanged rather than wrapped.
            if (ex is StackOverflowException)
            {
                throw ex;
            }

            // Any other type is wrapped as an unexpected execution exception that records the
            // original type name.
            HandleUnexpectedException(ex, currentContainer, executableInfo, scope, frameId, stack);
        }

        private static void HandleCompilerException(ExpressionCompilerException ex, StateContainer currentContainer, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            HandleException(EngineExceptionFactory.CompilerExceptionOccured(ex.Message, ex), currentContainer, executableInfo, scope, frameId, stack);
        }

        /// <summary>
        /// The wrapper carries the original message, the type name and the original exception, then
        /// re-enters HandleException as an EngineException.
        /// </summary>
        private static void HandleUnexpectedException(Exception ex, StateContainer currentContainer, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            HandleException(EngineExceptionFactory.UnexpectedExecutionException(ex.Message, ex.GetType().Name, ex), currentContainer, executableInfo, scope, frameId, stack);
        }

        /// <summary>
        /// Stores the halt's intermediate result on the current element and rethrows. Each
        /// enclosing execution level that catches it does the same for its own element, so the
        /// whole stack unwinds with every element holding the intermediate result.
        /// </summary>
        private static void HandleHaltEngineException(HaltEngineException haltEngineException, StateContainer currentContainer, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            var element = (IExecutableElement)currentContainer.GetElementByExecutableInfo(executableInfo);
            element.StoreResult(haltEngineException.IntermediateResult, scope, frameId, stack);
            throw haltEngineException;
        }

        /// <summary>
        /// Propagates the halt up through non-ruleset elements, each storing the intermediate
        /// result. The first enclosing ruleset stores true and swallows the exception, so execution
        /// continues after that ruleset.
        /// </summary>
        private static void HandleHaltRuleSetException(HaltRuleSetException ex, StateContainer currentContainer, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            var element = (IExecutableElement)currentContainer.GetElementByExecutableInfo(executableInfo);
            if (!(element.ExecutableInfo is IRuleSetInfo))
            {
                element.StoreResult(ex.IntermediateResult, scope, frameId, stack);
                throw ex;
            }

            element.StoreResult(true, scope, frameId, stack);
        }

        /// <summary>
        /// Applies the runtime error policy to an engine exception according to whether the failing
        /// info is a calculated field, a rule element or a ruleset. Any other kind rethrows.
        /// </summary>
        private static void HandleEngineException(EngineException ex, StateContainer container, IExecutableInfo executableInfo, DependencyScope scope, long frameId, IValueStack stack)
        {
            var element = (IExecutableElement)container.GetElementByExecutableInfo(executableInfo);
            // A reference is added at every level the exception passes through, so an exception
            // that propagates up several levels carries one reference per level.
            ex.AddReference(container, executableInfo, executableInfo.InfoId, frameId);

            // Cycle-count and timeout failures are never absorbed, whatever the policy; they
            // always unwind the whole run.
            if (ex.RuntimeErrorCode == RuntimeErrorCode.LogicalExecutionCycleCountExceeded || ex.RuntimeErrorCode == RuntimeErrorCode.LogicalExecutionTimeoutExceeded)
            {
                throw ex;
            }

            // NOTE: logic function expression cache capture and dependency establishment is critical in this method for Rules.

            if (executableInfo.IsCalculatedField)
            {
                scope.Engine.LogConsumer.Log_ErrorMessage(ex);
                scope.Engine.TraceConsumer.TraceError(ex, frameId);
                // A failed calculated field stores false, and execution continues unless the
                // policy is Halt.
                element.StoreResult(false, scope, frameId, stack);
                if (scope.Engine.RuleApplicationInfo.RuntimeErrorHandlingPolicy == RuntimeErrorHandlingPolicy.Halt)
                {
                    throw new StopEngineOnErrorException();
                }
            }
            else if (executableInfo.IsRuleElement)
            {
                scope.Engine.LogConsumer.Log_ErrorMessage(ex);
                scope.Engine.TraceConsumer.TraceError(ex, frameId);
                // A failed rule element stores false. ContinueWithNextRuleSet converts the
                // error into a ruleset halt, which the enclosing ruleset absorbs.
                element.StoreResult(false, scope, frameId, stack);
                if (scope.Engine.RuleApplicationInfo.RuntimeErrorHandlingPolicy == RuntimeErrorHandlingPolicy.Halt)
                {
                    throw new StopEngineOnErrorException();
                }
                else if (scope.Engine.RuleApplicationInfo.RuntimeErrorHandlingPolicy == RuntimeErrorHandlingPolicy.ContinueWithNextRuleSet)
                {
                    //If we are to skip the rest of the ruleset, then do so by throwing a special marker exception.
                    throw new HaltRuleSetException("Halting ruleset execution on error. Continuing with next ruleset.");
                }
            }
            else if (executableInfo.IsRuleSet)
            {
                // While the session is idle, a failure in a default-values ruleset is rethrown
                // untouched instead of being logged and absorbed.
                if (scope.Engine.SessionState.IsIdle && ( ( IRuleSetInfo )executableInfo ).IsForDefaultValues )
                {
                    throw ex;
                }

                scope.Engine.LogConsumer.Log_ErrorMessage(ex);
                scope.Engine.TraceConsumer.TraceError(ex, frameId);
                // The failed ruleset stores false. Under any policy other than Halt, the error
                // ends here and the caller continues.
                element.StoreResult(false, scope, frameId, stack);
                if (scope.Engine.RuleApplicationInfo.RuntimeErrorHandlingPolicy == RuntimeErrorHandlingPolicy.Halt)
                {
                    throw new StopEngineOnErrorException();
                }
            }
            else
            {
                // Infos that are none of the three handled kinds are rethrown with the reference
                // added above.
                throw ex;
            }
        }

        /// <summary>
        /// Builds expression-tree fragments that compiled rule functions use to call back into the
        /// engine. The fragments read engine fields and call engine methods through reflection
        /// handles captured once in the static constructor.
        /// </summary>
        public static class Expressions
        {
            private static readonly FieldInfo _nowFieldInfo;
            private static readonly FieldInfo _ruleAppInfoFieldInfo;
            private static readonly FieldInfo _dataProviderFieldInfo;
            private static readonly FieldInfo _sessionStateFieldInfo;
            private static readonly FieldInfo _timestampFieldInfo;
            private static readonly FieldInfo _compileConstantsFieldInfo;
            private static readonly FieldInfo _logConsumerFieldInfo;
            private static readonly FieldInfo _traceConsumerFieldInfo;

            private static readonly PropertyInfo _utcNowPropertyInfo;

            private static readonly MethodInfo _executeMethodInfo;
            private static readonly MethodInfo _executeFromInfoMethodInfo;
            private static readonly MethodInfo _executeContainerFieldMethodInfo;
            private static readonly MethodInfo _executeCollectionFieldMethodInfo;
            private static readonly MethodInfo _executeCollectionField_WithTracingMethodInfo;
            private static readonly MethodInfo _handleExceptionMethodInfo;
            private static readonly MethodInfo _executeAutoRuleSets1MethodInfo;
            private static readonly MethodInfo _executeAutoRuleSets2MethodInfo;
            private static readonly MethodInfo _executeAutoRuleSets3MethodInfo;
            private static readonly MethodInfo _instrumentLogTextFeedbackMessageMethodInfo;
            private static readonly MethodInfo _instrumentExternalExecuteMethodInfo;
            private static readonly MethodInfo _instrument_LogExecuteRuleElementMethodInfo;
            private static readonly MethodInfo _instrument_LogExecuteRuleElementWithValueMethodInfo;
            private static readonly MethodInfo _instrument_DetailStats_ExecuteElementMethodInfo;
            private static readonly MethodInfo _instrument_DetailStats_EvaluateRuleConditionMethodInfo;

            private static readonly PropertyInfo _objectListIndexerGetValuePropertyInfo;

            /// <summary>
            /// Captures FieldInfo and PropertyInfo handles from small lambda expression trees, and
            /// MethodInfo handles from method-group delegates bound to a throwaway engine. The
            /// handles are later fed to Expression.Field and ExpressionFactory.Call.
            /// </summary>
            static Expressions()
            {
                // Empty arguments with the timeout disabled mean the constructor creates no
                // consumers. The instance exists only so that instance method groups can be turned
                // into delegates.
                var engine = new RuleEngine(RuleEngineArguments.Empty, false, CancellationToken.None);
                Expression<Func<RuleEngine, DateTime>> nowAccessor = e => e.Now;
                Expression<Func<RuleEngine, IRuleApplicationInfo>> ruleAppInfoAccessor = e => e.RuleApplicationInfo;
                Expression<Func<RuleEngine, RuleSessionDataProvider>> dataProviderAccessor = e => e.DataProvider;
                Expression<Func<RuleEngine, SessionState>> sessionStateAccessor = e => e.SessionState;
                Expression<Func<RuleEngine, IHighResolutionTimer>> timerAccessor = e => e.Timer;
                Expression<Func<IHighResolutionTimer, DateTime>> timerUtcNowAccessor = t => t.UtcNow;
                Expression<Func<RuleEngine, List<object>>> compileConstantsAccessor = e => e.CompileConstants;
                Expression<Func<RuleEngine, IExecutionLogConsumer>> logConsumerAccessor = e => e.LogConsumer;
                Expression<Func<RuleEngine, IExecutionTraceConsumer>> traceConsumerAccessor = e => e.TraceConsumer;

#pragma warning disable 0219
                // UnwrapConversionExpression strips any Convert node the compiler inserted around
                // the member access before the MemberExpression cast.
                _nowFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(nowAccessor.Body)).Member;
                _ruleAppInfoFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(ruleAppInfoAccessor.Body)).Member;
                _dataProviderFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(dataProviderAccessor.Body)).Member;
                _sessionStateFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(sessionStateAccessor.Body)).Member;
                _timestampFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(timerAccessor.Body)).Member;
                _utcNowPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(timerUtcNowAccessor.Body)).Member;
                _compileConstantsFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(compileConstantsAccessor.Body)).Member;
                _logConsumerFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(logConsumerAccessor.Body)).Member;
                _traceConsumerFieldInfo = (FieldInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(traceConsumerAccessor.Body)).Member;

                // NOTE: We cannot use the lambda expression to obtain methodInfo since these are methods inside local log() extensions
                //       and we can get a stack overflow exception try to get the methodInfo via MSIL to a Lambda by calling .Compile().
                _executeMethodInfo = ( (Action<IExecutableElement, DependencyScope, IValueStack, long, long>)engine.Execute ).Method;
                // Each delegate type must match the target method's parameter list exactly for the
                // method-group conversion to pick the intended overload, which matters for the
                // three ExecuteAutoRuleSets overloads below.
                _executeFromInfoMethodInfo = ( (Action<ILogicInfo, StateContainer, DependencyScope, IValueStack, long>)engine.ExecuteFromInfo ).Method;
                _executeContainerFieldMethodInfo = ( (Action<StateContainer, IValueInfo, DependencyScope, long, IValueStack>)engine.ExecuteContainerField ).Method;
                _executeCollectionFieldMethodInfo = ( (Action<StateContainer, IValueInfo, DependencyScope, long, IValueStack>)engine.ExecuteCollectionField ).Method;
                _executeCollectionField_WithTracingMethodInfo = ( (Action<StateContainer, IValueInfo, DependencyScope, long, IValueStack>)engine.ExecuteCollectionField_WithTracing ).Method;
                _instrumentExternalExecuteMethodInfo = ( (Action<IInfo, DateTime>)engine.Instrument_ExternalExecute ).Method;
                _handleExceptionMethodInfo = ( (Action<Exception, StateContainer, IExecutableInfo, DependencyScope, long, IValueStack>)RuleEngine.HandleException ).Method;

                _executeAutoRuleSets1MethodInfo = ( (Action<IStateElement, StateContainer, long, IValueStack>)engine.ExecuteAutoRuleSets ).Method;
                _executeAutoRuleSets2MethodInfo = ( (Action<StateCollection, DependencyScope, long, IValueStack>)RuleEngine.ExecuteAutoRuleSets ).Method;
                _executeAutoRuleSets3MethodInfo = ( (Action<StateContainer, int?, StateCollection, DependencyScope, long, IValueStack>)RuleEngine.ExecuteAutoRuleSets ).Method;
                _instrumentLogTextFeedbackMessageMethodInfo = ( (Action<string>)engine.Instrument_LogTextFeedbackMessage ).Method;
                _instrument_LogExecuteRuleElementMethodInfo = ( (Action<StateContainer, IExecutableInfo>)engine.Instrument_LogExecuteRuleElement ).Method;
                _instrument_LogExecuteRuleElementWithValueMethodInfo = ( (Action<StateContainer, IExecutableInfo, bool>)engine.Instrument_LogExecuteRuleElementWithValue ).Method;
                _instrument_DetailStats_ExecuteElementMethodInfo = ( (Action<DependencyScope, IExecutableInfo, DateTime>)engine.Instrument_DetailStats_ExecuteElement ).Method;
                _instrument_DetailStats_EvaluateRuleConditionMethodInfo = ( (Action<DependencyScope, IExecutableInfo, DateTime, bool>)engine.Instrument_DetailStats_EvalulateRuleCondition ).Method;
#pragma warning restore 0219

                // The List<object> indexer is found through its DefaultMemberAttribute name rather
                // than a hard-coded property name.
                var indexerDefaultMemberAttrib = (DefaultMemberAttribute)typeof(List<object>).GetCustomAttribute(typeof(DefaultMemberAttribute));
                _objectListIndexerGetValuePropertyInfo = typeof(List<object>).GetProperty(indexerDefaultMemberAttrib.MemberName);
            }

            /// <summary>
            /// These accessors emit a direct field read on the given engine expression, so
            /// generated code sees whatever value the field holds on the engine it is invoked with.
            /// </summary>
            public static Expression LogConsumer(Expression engine)
            {
                return Expression.Field(engine, _logConsumerFieldInfo);
            }

            public static Expression TraceConsumer(Expression engine)
            {
                return Expression.Field(engine, _traceConsumerFieldInfo);
            }

            public static Expression Now(Expression engine)
            {
                return Expression.Field(engine, _nowFieldInfo);
            }

            public static Expression RuleApplicationInfo(Expression engine)
            {
                return Expression.Field(engine, _ruleAppInfoFieldInfo);
            }

            public static Expression DataProvider(Expression engine)
            {
                return Expression.Field(engine, _dataProviderFieldInfo);
            }

            public static Expression SessionState(Expression engine)
            {
                return Expression.Field(engine, _sessionStateFieldInfo);
            }

            /// <summary>
            /// Emits engine.Timer.UtcNow, the same clock CheckExcutionLimiters and the Instrument_
            /// methods use for durations.
            /// </summary>
            public static Expression UtcNow(Expression engine)
            {
                return ExpressionFactory.Property(Expression.Field(engine, _timestampFieldInfo), _utcNowPropertyInfo);
            }

            /// <summary>
            /// Emits engine.CompileConstants[index]. The constant is resolved at run time from the
            /// engine passed to the delegate, not baked into the expression tree.
            /// </summary>
            public static Expression GetCompileConstant(Expression engine, int index)
            {
                return ExpressionFactory.Property(Expression.Field(engine, _compileConstantsFieldInfo), _objectListIndexerGetValuePropertyInfo, Expression.Constant(index));
            }

            /// <summary>
            /// Chooses between executing through an element object, which supports dependency
            /// tracking and stored child values, and executing directly from the info against the
            /// current context container.
            /// </summary>
            public static Expression Execute(FunctionCompileContext compileContext, IExecutableInfo executableInfo)
            {
                // NOTE: During authoring we must have DependencyOwner true for items that are "on-demand" calculated values (e.g. on-read or via EntityWired RuleSets)
                //       so that we can have dependencies among value calculations. This is only true during authoring (debugging) of rules. So we will omit the
                //       IExecutableElement fetch during actual production runs since we do not need dependencies, as we are re-running the entire stack every time.
                if (executableInfo.DependencyOwner || compileContext.StoreChildLogicValues)
                {
                    // The element is fetched from the context container by the info's ordinal, so
                    // the info must also be an IValueInfo.
                    var element = Expression.Convert(StateContainer.Expressions.GetElement(compileContext.ContextExpr, ((IValueInfo)executableInfo).ElementOrdinal), typeof(IExecutableElement));
                    return ExecuteWithElement(compileContext, executableInfo, element);
                }

                return ExecuteWithInfo(compileContext, executableInfo, compileContext.ContextExpr);
            }

            /// <summary>
            /// Emits the compiled form of the delegates from CreateExecuteDelegate. The four shapes
            /// cover trace and detail-statistics combinations, and every shape evaluates the
            /// element expression once into a variable and skips the work when CanExecute is false.
            /// </summary>
            public static Expression ExecuteWithElement(FunctionCompileContext compileContext,
                                                        IExecutableInfo executableInfo,
                                                        Expression executableElement)
            {
                var elementVariable = Expression.Variable(typeof(IExecutableElement));

                if (compileContext.ShouldInstrument_TraceExecuteElement)
                {
                    var traceFrameIdVariable = Expression.Variable(typeof(long));
                    var returnLabel = Expression.Label(typeof(void));

                    if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                    {
                        var executableInfoVariable = Expression.Variable(typeof(IExecutableInfo));
                        var startTimeVariable = Expression.Variable(typeof(DateTime));

                        // Order in the traced, timed shape: assign the element, return early if it
                        // cannot execute, start the clock, register the info, allocate a trace
                        // frame and record it under the caller's frame, call Execute with the
                        // caller's frame as parent and the new frame as its own, and record detail
                        // stats.
                        return Expression.Block(
                            new[] { elementVariable, executableInfoVariable, traceFrameIdVariable, startTimeVariable },
                            Expression.Assign(elementVariable, executableElement),
                            Expression.IfThen(Expression.Not(ExecutableElementExpressions.CanExecute(compileContext, elementVariable)), Expression.Return(returnLabel)),
                            Expression.Assign(startTimeVariable, UtcNow(compileContext.EngineExpr)),
                            Expression.Assign(executableInfoVariable, compileContext.RegisterConstant(executableInfo)),
                            Expression.Assign(traceFrameIdVariable, Instrumentation.ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
                            Instrumentation.ExecutionTraceConsumer.Expressions.TraceExecuteElement(compileContext.TraceConsumer, executableInfoVariable, ExecutableElementExpressions.Container(elementVariable), compileContext.FrameIdExpr, traceFrameIdVariable),
                            ExpressionFactory.Call(compileContext.EngineExpr, _executeMethodInfo, elementVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, compileContext.FrameIdExpr, traceFrameIdVariable),
                            ExpressionFactory.Call(compileContext.EngineExpr, _instrument_DetailStats_ExecuteElementMethodInfo, compileContext.ScopeExpr, executableInfoVariable, startTimeVariable),
                            Expression.Label(returnLabel));
                    }
                    else
                    {
                        // Same as the block above without timing. The info is registered as a
                        // constant typed as IExecutableInfo so it matches the trace method's
                        // parameter.
                        return Expression.Block(
                            new[] { elementVariable, traceFrameIdVariable },
                            Expression.Assign(elementVariable, executableElement),
                            Expression.IfThen(Expression.Not(ExecutableElementExpressions.CanExecute(compileContext, elementVariable)), Expression.Return(returnLabel)),
                            Expression.Assign(traceFrameIdVariable, Instrumentation.ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
                            Instrumentation.ExecutionTraceConsumer.Expressions.TraceExecuteElement(compileContext.TraceConsumer, compileContext.RegisterConstant(executableInfo, typeof(IExecutableInfo)), ExecutableElementExpressions.Container(elementVariable), compileContext.FrameIdExpr, traceFrameIdVariable),
                            ExpressionFactory.Call(compileContext.EngineExpr, _executeMethodInfo, elementVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, compileContext.FrameIdExpr, traceFrameIdVariable),
                            Expression.Label(returnLabel));
                    }
                }

                // Timed but untraced. Both frame ids passed to Execute are the no-trace marker.
                if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                {
                    var startTimeVariable = Expression.Variable(typeof(DateTime));
                    var returnLabel = Expression.Label(typeof(void));
                    return Expression.Block(
                        new[] { elementVariable, startTimeVariable },
                        Expression.Assign(elementVariable, executableElement),
                        Expression.IfThen(Expression.Not(ExecutableElementExpressions.CanExecute(compileContext, elementVariable)), Expression.Return(returnLabel)),
                        Expression.Assign(startTimeVariable, UtcNow(compileContext.EngineExpr)),
                        ExpressionFactory.Call(compileContext.EngineExpr, _executeMethodInfo, elementVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, Function.NoTraceFrameIdExpression, Function.NoTraceFrameIdExpression),
                        ExpressionFactory.Call(compileContext.EngineExpr, _instrument_DetailStats_ExecuteElementMethodInfo, compileContext.ScopeExpr, compileContext.RegisterConstant(executableInfo), startTimeVariable),
                        Expression.Label(returnLabel));
                }

                // Plain shape: a single conditional call, so no return label is needed.
                return Expression.Block(
                    new[] { elementVariable },
                    Expression.Assign(elementVariable, executableElement),
                    Expression.IfThen(ExecutableElementExpressions.CanExecute(compileContext, elementVariable), ExpressionFactory.Call(compileContext.EngineExpr, _executeMethodInfo, elementVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, Function.NoTraceFrameIdExpression, Function.NoTraceFrameIdExpression)));
            }

            /// <summary>
            /// Info-based counterpart of ExecuteWithElement. There is no CanExecute guard because
            /// no element object exists; the container expression is captured in a variable where
            /// it is used more than once.
            /// </summary>
            public static Expression ExecuteWithInfo(FunctionCompileContext compileContext, IExecutableInfo executableInfo, Expression container)
            {
                if (compileContext.ShouldInstrument_TraceExecuteElement)
                {
                    var executableInfoVariable = Expression.Variable(typeof(IExecutableInfo));
                    var containerVariable = Expression.Variable(typeof(StateContainer));
                    var traceFrameIdVariable = Expression.Variable(typeof(long));

                    if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                    {
                        var startTimeVariable = Expression.Variable(typeof(DateTime));
                        // The start time is taken before the info is registered and the trace
                        // frame allocated, so in this shape the recorded duration includes trace
                        // bookkeeping.
                        return Expression.Block(
                            new[] { executableInfoVariable, containerVariable, traceFrameIdVariable, startTimeVariable },
                            Expression.Assign(startTimeVariable, UtcNow(compileContext.EngineExpr)),
                            Expression.Assign(executableInfoVariable, compileContext.RegisterConstant(executableInfo)),
                            Expression.Assign(containerVariable, container),
                            Expression.Assign(traceFrameIdVariable, Instrumentation.ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
                            Instrumentation.ExecutionTraceConsumer.Expressions.TraceExecuteElement(compileContext.TraceConsumer, executableInfoVariable, containerVariable, compileContext.FrameIdExpr, traceFrameIdVariable),
                            ExpressionFactory.Call(compileContext.EngineExpr, _executeFromInfoMethodInfo, executableInfoVariable, containerVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, traceFrameIdVariable),
                            ExpressionFactory.Call(compileContext.EngineExpr, _instrument_DetailStats_ExecuteElementMethodInfo, compileContext.ScopeExpr, executableInfoVariable, startTimeVariable));
                    }

                    return Expression.Block(
                        new[] { executableInfoVariable, containerVariable, traceFrameIdVariable },
                        Expression.Assign(executableInfoVariable, compileContext.RegisterConstant(executableInfo)),
                        Expression.Assign(containerVariable, container),
                        Expression.Assign(traceFrameIdVariable, Instrumentation.ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(compileContext.TraceConsumer)),
                        Instrumentation.ExecutionTraceConsumer.Expressions.TraceExecuteElement(compileContext.TraceConsumer, executableInfoVariable, containerVariable, compileContext.FrameIdExpr, traceFrameIdVariable),
                        ExpressionFactory.Call(compileContext.EngineExpr, _executeFromInfoMethodInfo, executableInfoVariable, containerVariable, compileContext.ScopeExpr, compileContext.ValueStackExpr, traceFrameIdVariable));
                }

                if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                {
                    var executableInfoVariable = Expression.Variable(typeof(IExecutableInfo));
                    var startTimeVariable = Expression.Variable(typeof(DateTime));

                    return Expression.Block(
                        new[] { executableInfoVariable, startTimeVariable },
                        Expression.Assign(startTimeVariable, UtcNow(compileContext.EngineExpr)),
                        Expression.Assign(executableInfoVariable, compileContext.RegisterConstant(executableInfo)),
                        ExpressionFactory.Call(compileContext.EngineExpr, _executeFromInfoMethodInfo, executableInfoVariable, container, compileContext.ScopeExpr, compileContext.ValueStackExpr, Function.NoTraceFrameIdExpression),
                        ExpressionFactory.Call(compileContext.EngineExpr, _instrument_DetailStats_ExecuteElementMethodInfo, compileContext.ScopeExpr, executableInfoVariable, startTimeVariable));
                }

                // Plain shape: one call to ExecuteFromInfo with the info as a registered constant
                // and no trace frame.
                return ExpressionFactory.Call(compileContext.EngineExpr, _executeFromInfoMethodInfo, compileContext.RegisterConstant(executableInfo), container, compileContext.ScopeExpr, compileContext.ValueStackExpr, Function.NoTraceFrameIdExpression);
            }

            /// <summary>
            /// Emits a call to ExecuteContainerField with the caller's scope, frame and value
            /// stack.
            /// </summary>
            public static Expression ExecuteContainerField(FunctionCompileContext compileContext, Expression container, IValueInfo valueInfo)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _executeContainerFieldMethodInfo, container, compileContext.RegisterConstant(valueInfo), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression ExecuteCollectionField(FunctionCompileContext compileContext, Expression container, IValueInfo valueInfo)
            {
                // The tracing variant is picked when the function is compiled, not at run time.
                var method = compileContext.ShouldInstrument_TraceExecuteElement ? _executeCollectionField_WithTracingMethodInfo : _executeCollectionFieldMethodInfo;

                return ExpressionFactory.Call(compileContext.EngineExpr, method, container, compileContext.RegisterConstant(valueInfo), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            /// <summary>
            /// Primitive values always execute through their element, fetched from the given
            /// container by ordinal.
            /// </summary>
            public static Expression ExecutePrimitiveValue(FunctionCompileContext compileContext, Expression container, IValueInfo valueInfo)
            {
                var executableElement = Expression.Convert(StateContainer.Expressions.GetElement(container, valueInfo.ElementOrdinal), typeof(IExecutableElement));
                return ExecuteWithElement(compileContext, valueInfo, executableElement);
            }

            /// <summary>
            /// Emits a call to the static HandleException, so generated catch blocks apply the same
            /// policy as Execute and ExecuteFromInfo.
            /// </summary>
            public static Expression HandleRuntimeException(FunctionCompileContext compileContext, Expression ex, Expression container, IExecutableInfo executableInfo)
            {
                return ExpressionFactory.Call(_handleExceptionMethodInfo, ex, container, compileContext.RegisterConstant(executableInfo), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            /// <summary>
            /// The three auto-ruleset helpers map to the overloads captured as
            /// _executeAutoRuleSets1, 2 and 3. Only the first is an instance call, and it passes no
            /// scope.
            /// </summary>
            public static Expression ExecuteNewContainerAutoRuleSets(FunctionCompileContext compileContext, Expression target, Expression newContainer)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _executeAutoRuleSets1MethodInfo, target, newContainer, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression ExecuteCollectionAutoRuleSets(FunctionCompileContext compileContext, Expression collection)
            {
                return ExpressionFactory.Call(_executeAutoRuleSets2MethodInfo, collection, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression ExecuteCollectionMemberAutoRuleSets(FunctionCompileContext compileContext, Expression member, Expression index, Expression collection)
            {
                return ExpressionFactory.Call(_executeAutoRuleSets3MethodInfo, member, index, collection, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            /// <summary>
            /// Emits a call that logs the message without checking
            /// ShouldInstrument_ExecutionMessages.
            /// </summary>
            public static Expression Log_TextFeedbackMessage(FunctionCompileContext compileContext, string message)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _instrumentLogTextFeedbackMessageMethodInfo, Expression.Constant(message));
            }

            public static Expression Instrument_LogExecuteRuleElement(FunctionCompileContext compileContext, Expression container, IExecutableInfo info)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _instrument_LogExecuteRuleElementMethodInfo, container, compileContext.RegisterConstant(info));
            }

            public static Expression Instrument_LogExecuteRuleElementWithValue(FunctionCompileContext compileContext, Expression container, IExecutableInfo info, Expression value)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _instrument_LogExecuteRuleElementWithValueMethodInfo, container, compileContext.RegisterConstant(info), value);
            }

            public static Expression Instrument_ExternalExecute(FunctionCompileContext compileContext, IInfo info, Expression startTime)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _instrumentExternalExecuteMethodInfo, compileContext.RegisterConstant(info), startTime);
            }

            public static Expression Instrument_DetailStats_EvaluateRuleCondition(FunctionCompileContext compileContext, Expression executableInfo, Expression startTime, Expression boolResult)
            {
                return ExpressionFactory.Call(compileContext.EngineExpr, _instrument_DetailStats_EvaluateRuleConditionMethodInfo, compileContext.ScopeExpr, executableInfo, startTime, boolResult);
            }
        }

        /// <summary>
        /// Builds EngineExecuteTask objects that pair a static engine callback with a value info.
        /// They offer the same dispatch as the Expressions fragments, as plain delegate calls
        /// instead of expression trees.
        /// </summary>
        public static class EngineExecutionTasks
        {
            /// <summary>
            /// These private methods share names with the MethodInfo fields in Expressions but are
            /// ordinary static methods. Each forwards to the matching engine method with its
            /// arguments unchanged.
            /// </summary>
            private static void _executeContainerFieldMethodInfo(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                engine.ExecuteContainerField(container, valueInfo, scope, frameId, valueStack);
            }

            private static void _executeCollectionFieldMethodInfo(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                engine.ExecuteCollectionField(container, valueInfo, scope, frameId, valueStack);
            }

            private static void _executeCollectionField_WithTracingMethodInfo(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                engine.ExecuteCollectionField_WithTracing(container, valueInfo, scope, frameId, valueStack);
            }

            /// <summary>
            /// Runtime twin of the traced, timed ExecuteWithElement shape. The element is fetched
            /// by ordinal, checked with CanExecute, traced as a child of frameId, executed and
            /// timed.
            /// </summary>
            private static void _ExecuteWithElement_With_Trace_And_DetailStats(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                var element = (IExecutableElement)container.GetElementByOrdinal(valueInfo.ElementOrdinal);
                if (element.CanExecute(scope))
                {
                    var startTime = engine.Timer.UtcNow;
                    var executableInfo = valueInfo as IExecutableInfo;
                    var traceFrameId = engine.TraceConsumer.GetNextFrameId();
                    engine.TraceConsumer.TraceExecuteElement(valueInfo, container, frameId, traceFrameId);
                    engine.Execute(element, scope, valueStack, frameId, traceFrameId);
                    engine.Instrument_DetailStats_ExecuteElement(scope, executableInfo, startTime);
                }
            }

            private static void _ExecuteWithElement_With_Trace(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                var element = (IExecutableElement)container.GetElementByOrdinal(valueInfo.ElementOrdinal);
                if (element.CanExecute(scope))
                {
                    var traceFrameId = engine.TraceConsumer.GetNextFrameId();
                    engine.TraceConsumer.TraceExecuteElement(valueInfo, container, frameId, traceFrameId);
                    engine.Execute(element, scope, valueStack, frameId, traceFrameId);
                }
            }

            private static void _ExecuteWithElement_With_DetailStats(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                var element = (IExecutableElement)container.GetElementByOrdinal(valueInfo.ElementOrdinal);
                if (element.CanExecute(scope))
                {
                    var startTime = engine.Timer.UtcNow;
                    var executableInfo = valueInfo as IExecutableInfo;
                    engine.Execute(element, scope, valueStack, -1, -1);
                    engine.Instrument_DetailStats_ExecuteElement(scope, executableInfo, startTime);
                }
            }

            /// <summary>
            /// Untraced, untimed: the caller's frameId is not forwarded, and -1 is passed for both
            /// frame ids.
            /// </summary>
            private static void _ExecuteWithElement(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                var element = (IExecutableElement)container.GetElementByOrdinal(valueInfo.ElementOrdinal);
                if (element.CanExecute(scope))
                {
                    engine.Execute(element, scope, valueStack, -1, -1);
                }
            }

            /// <summary>
            /// Does not execute anything. It queues the element on the session agenda, where a
            /// later ProcessAgendaItems pass runs it.
            /// </summary>
            private static void _AddToAgenda(RuleEngine engine, StateContainer container, IValueInfo valueInfo, DependencyScope scope, long frameId, IValueStack valueStack)
            {
                var executableElement = (IExecutableElement)container.GetElementByOrdinal(valueInfo.ElementOrdinal);
                engine.SessionState.AddToAgenda(executableElement);
            }

            /// <summary>
            /// Selects one of the four element callbacks from the compile context's flags when the
            /// task is built, so the task itself carries no flag checks.
            /// </summary>
            private static EngineExecuteTask ExecuteWithElement(FunctionCompileContext compileContext, IExecutableInfo executableInfo)
            {
                if (compileContext.ShouldInstrument_TraceExecuteElement)
                {
                    if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                    {
                        return new EngineExecuteTask(_ExecuteWithElement_With_Trace_And_DetailStats, (IValueInfo)executableInfo);
                    }

                    return new EngineExecuteTask(_ExecuteWithElement_With_Trace, (IValueInfo)executableInfo);
                }

                if (compileContext.ShouldInstrument_DetailStats(executableInfo))
                {
                    return new EngineExecuteTask(_ExecuteWithElement_With_DetailStats, (IValueInfo)executableInfo);
                }

                return new EngineExecuteTask(_ExecuteWithElement, (IValueInfo)executableInfo);
            }

            public static EngineExecuteTask ExecuteContainerField(FunctionCompileContext compileContext, IValueInfo valueInfo)
            {
                return new EngineExecuteTask(_executeContainerFieldMethodInfo, valueInfo);
            }

            /// <summary>
            /// Tracing decides the callback at build time, as in
            /// Expressions.ExecuteCollectionField.
            /// </summary>
            public static EngineExecuteTask ExecuteCollectionField(FunctionCompileContext compileContext, IValueInfo valueInfo)
            {
                if (!compileContext.ShouldInstrument_TraceExecuteElement)
                {
                    return new EngineExecuteTask(_executeCollectionFieldMethodInfo, valueInfo);
                }

                return new EngineExecuteTask(_executeCollectionField_WithTracingMethodInfo, valueInfo);
            }

            public static EngineExecuteTask ExecutePrimitiveValue(FunctionCompileContext compileContext, IValueInfo valueInfo)
            {
                return ExecuteWithElement(compileContext, valueInfo);
            }

            public static EngineExecuteTask AddToAgenda(FunctionCompileContext compileContext, IValueInfo valueInfo)
            {
                return new EngineExecuteTask(_AddToAgenda, valueInfo);
            }
        }

        /// <summary>
        /// Replays messages recorded while the session was idle into this engine's consumers. Every
        /// message's frame ids are remapped through one FrameIdMapper before any message is
        /// replayed.
        /// </summary>
        public void Instrument_IdleMessages(IdleMessage[] messages)
        {
            var mapper = new FrameIdMapper(this);
            foreach (var message in messages)
            {
                message.RemapframeIds(mapper, SessionState);
            }
            foreach (var message in messages)
            {
                message.Replay(this);
            }
        }

        /// <summary>
        /// The trace receives every write, changed or not. The log receives a value change only
        /// when the value actually changed and state-change logging is on.
        /// </summary>
        public virtual void Instrument_ValueWrite(IStateElement source, object value, bool valueChanged, long frameId)
        {
            TraceConsumer.TraceValueWrite(source, value, valueChanged, frameId);
            if (!valueChanged || !ShouldInstrument_StateChanges)
            {
                return;
            }

            LogConsumer.Log_ValueChanged(source, value);
        }

        public void Instrument_ValueDirty(IStateElement source, long frameId)
        {
        }

        public virtual void Instrument_ContainerRemoved(StateContainer container, long frameId)
        {
        }

        public virtual void Instrument_TextFeedback(string message, long frameId)
        {
            if (ShouldInstrument_ExecutionMessages)
            {
                LogConsumer.Log_TextFeedback(message);
            }
        }

        /// <summary>
        /// Logs without testing ShouldInstrument_ExecutionMessages, unlike Instrument_TextFeedback.
        /// This is the method bound by Expressions.Log_TextFeedbackMessage.
        /// </summary>
        public void Instrument_LogTextFeedbackMessage(string message)
        {
            LogConsumer.Log_TextFeedback(message);
        }

        public void Instrument_LogExecuteRuleElementWithValue(StateContainer container, IExecutableInfo info, bool value)
        {
            LogConsumer.Log_ExecuteRuleElement(container, info, value);
        }

        /// <summary>
        /// The rule element is logged with a null value, as opposed to the bool passed by the
        /// WithValue variant.
        /// </summary>
        public void Instrument_LogExecuteRuleElement(StateContainer container, IExecutableInfo info)
        {
            LogConsumer.Log_ExecuteRuleElement(container, info, null);
        }

        /// <summary>
        /// Logging the row and keeping the row result are controlled separately: one by the
        /// Execution log flag, the other by StoreChildLogicValues.
        /// </summary>
        public void Instrument_LogDecisionTableRow(DecisionTableElement decisionTableElement, IDecisionTableRowInfo rowInfo, bool[] conditionResults, int conditionsEvaluated, bool rowResult)
        {
            if (ShouldInstrument_ExecutionMessages)
            {
                LogConsumer.Log_DecisionTableRow(decisionTableElement, rowInfo, conditionResults, conditionsEvaluated,
                                                 rowResult);
            }
            if (ShouldInstrument_RuleValues)
            {
                decisionTableElement.StoreRowResult(rowInfo, rowResult);
            }
        }

        public void Instrument_LogDecisionTableRowAction(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableActionInfo actionInfo)
        {
            LogConsumer.Log_DecisionTableRowAction(container, decisionTableInfo, actionInfo);
        }

        public void Instrument_NotificationChanged(Notification notification, long frameId)
        {
            if (ShouldInstrument_StateChanges)
            {
                LogConsumer.Log_NotificationChanged(notification);
            }
        }

        public void Instrument_ValidationChanged(IStateElement target, List<ValidationReason> reasons, long frameId)
        {
            if (ShouldInstrument_StateChanges)
            {
                // Only active reasons are logged, and each is passed as a copy made by
                // ValidationReason.Copy.
                LogConsumer.Log_ValidationChanged(target, reasons.Where(r => r.IsActive).Select(r => r.Copy()).ToList());
            }
        }

        /// <summary>
        /// Same output as the overload above, but the reasons are looked up from session state. The
        /// flag is tested first so the lookup is skipped when state changes are not logged.
        /// </summary>
        public void Instrument_ValidationChanged(IStateElement target, long frameId)
        {
            if (!ShouldInstrument_StateChanges) return;

            var reasons = SessionState.GetValidationReasons(target);
            LogConsumer.Log_ValidationChanged(target, reasons.Where(r => r.IsActive).Select(r => r.Copy()).ToList());
        }

        /// <summary>
        /// The duration is measured by the engine timer from startTime to now and recorded only
        /// when summary statistics are enabled.
        /// </summary>
        public void Instrument_StateRefresh(long frameId, DateTime startTime)
        {
            if (ShouldInstrument_SummaryStats)
            {
                LogConsumer.Record_SummaryStats_StateRefresh(Timer.GetDuration(startTime));
            }
        }

        /// <summary>
        /// Called from compiled code through Expressions.Instrument_ExternalExecute, with the start
        /// time the generated code captured before the external call.
        /// </summary>
        public void Instrument_ExternalExecute(IInfo info, DateTime startTime)
        {
            if (ShouldInstrument_SummaryStats)
            {
                LogConsumer.Record_SummaryStats_ExecuteExternalCall(info,
                                                                              Timer.GetDuration(startTime));
            }
        }

        public void Instrument_CollectionSorted(CollectionElement collection, int count)
        {
            LogConsumer.Log_CollectionSorted(collection, count);
        }

        public void Instrument_CollectionCleared(CollectionElement collection)
        {
            LogConsumer.Log_CollectionCleared(collection);
        }

        public void Instrument_CollectionUserModified(CollectionElement collection, int count)
        {
            LogConsumer.Log_CollectionUserModified(collection, count);
        }

        /// <summary>
        /// The log entry depends on the state-change flag, but a trace entry with a newly allocated
        /// frame under frameId is written every time.
        /// </summary>
        public virtual void Instrument_CollectionMemberAdded(StateCollection collection, StateContainer newMember, int memberIndex, long frameId)
        {
            if (ShouldInstrument_StateChanges)
            {
                LogConsumer.Log_CollectionMemberAdded(collection, memberIndex);
            }
            TraceConsumer.Trace_CollectionMemberAdded(collection, memberIndex, frameId, TraceConsumer.GetNextFrameId());
        }

        /// <summary>
        /// Same pattern as member added. The log also receives the removed container, while the
        /// trace records only the index.
        /// </summary>
        public void Instrument_CollectionMemberRemoved(StateCollection collection, StateContainer removedMember, int memberIndex, long frameId)
        {
            if (ShouldInstrument_StateChanges)
            {
                LogConsumer.Log_CollectionMemberRemoved(collection, removedMember, memberIndex);
            }
            TraceConsumer.Trace_CollectionMemberRemoved(collection, memberIndex, frameId, TraceConsumer.GetNextFrameId());
        }

        public void Instrument_ActivationChanged(IStateElement targetRuleSet, bool isActive, string category, long frameId)
        {
            LogConsumer.Log_ActivationChanged(targetRuleSet, isActive, category);
        }

        public void Instrument_DetailStats_ExecuteElement(DependencyScope scope, IExecutableInfo executableInfo, DateTime startTime)
        {
            LogConsumer.Record_DetailStats_ExecuteElement(scope, executableInfo, Timer.GetDuration(startTime));
        }

        public void Instrument_DetailStats_EvalulateRuleCondition(DependencyScope scope, IExecutableInfo executableInfo, DateTime startTime, bool result)
        {
            LogConsumer.Record_DetailStats_EvaluateRuleCondition(scope, executableInfo, Timer.GetDuration(startTime), result);
        }

        /// <summary>
        /// Idle counterpart of Instrument_ValueWrite. It writes to the log's idle channel only and
        /// sends nothing to the trace consumer.
        /// </summary>
        public void Instrument_Idle_ValueWrite(IStateElement source, object value, bool valueChanged, long frameId)
        {
            if (!valueChanged || !ShouldInstrument_StateChanges)
            {
                return;
            }
            LogConsumer.Log_Idle_ValueChanged(source, value);
        }

        public void Instrument_Idle_TextFeedback(string message, long frameId)
        {
            if (ShouldInstrument_ExecutionMessages)
            {
                LogConsumer.Log_Idle_TextFeedback(message);
            }
        }

        public void Instrument_Idle_ContainerRemoved(StateContainer container, long frameId)
        {
        }

        /// <summary>
        /// Unlike Instrument_CollectionMemberAdded, nothing is traced and no frame id is allocated.
        /// </summary>
        public void Instrument_Idle_CollectionMemberAdded(StateCollection collection, StateContainer newMember, int memberIndex, long frameId)
        {
            if (ShouldInstrument_StateChanges)
            {
                LogConsumer.Log_Idle_CollectionMemberAdded(collection, memberIndex);
            }
        }
    }
}
