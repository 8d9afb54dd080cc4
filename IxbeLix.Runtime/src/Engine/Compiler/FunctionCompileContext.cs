/*
 * Builds LINQ expression trees for compiled rule functions, tracking which named stack values can
 * live as block variables and which must go through the runtime value stack. A root context
 * creates the four execution inputs (state container, dependency scope, frame id, value stack) as
 * lambda parameters. Child contexts chain back through an outer link for name lookup and either
 * share those inputs or rebind some of them to block variables assigned at the start of the block.
 * Lambda contexts forward references to enclosing locals into a LambdaInvocationDetails, and the
 * shared OuterContextResolver is bracketed by start/end calls around the steps being compiled. A
 * small composite key struct pairs an info id with a CLR type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common;
using IxbeLix.Common.Instrumentation;
using System.Linq.Expressions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Instrumentation;

namespace IxbeLix.Runtime.Engine.Compiler
{
    /// <summary>
    /// Each context owns only the locals it declares; the four input expressions are either created
    /// here, copied from the parent or replaced by variables that the scope-building methods assign
    /// first. The context also resolves stack values for the rewriter through the
    /// IContextualStackValueResolver interface.
    /// </summary>
    internal class FunctionCompileContext : IContextualStackValueResolver
    {
        /// <summary>
        /// Expression for the current StateContainer: a parameter in root and delegate contexts, a
        /// block variable in scopes that rebind it.
        /// </summary>
        protected ParameterExpression _containerExpr;
        protected ParameterExpression _scopeExpr;
        protected ParameterExpression _frameIdExpr;
        protected ParameterExpression _valueStackExpr;
        /// <summary>
        /// When true, CanResolveAsLocal stops at this context, so an enclosing context's locals
        /// count as non-local and are reached through the value stack.
        /// </summary>
        protected bool _isLambda;
        /// <summary>
        /// Called with a stack value that must be read or written through the value stack, or with
        /// null to mean every local in scope must be treated that way. It is null in the root
        /// context, set on lambda contexts, and inherited by their children.
        /// </summary>
        protected Action<StackValueExpression, bool> _addNonLocalReference;
        /// <summary>
        /// One resolver instance is shared by every context built from the same root.
        /// </summary>
        protected OuterContextResolver _resolver;
        /// <summary>
        /// Invoked when compiled code reads the calling context; inherited by child contexts, and a
        /// lambda context installs its own only if none is inherited.
        /// </summary>
        protected Action _usesCallingContext;
        private readonly CompileState _state;
        private readonly RuleEngineArguments _args;
        /// <summary>
        /// Parent context used for Lookup, TryLookup and CanResolveAsLocal; null only in the root.
        /// </summary>
        protected readonly FunctionCompileContext _outer;
        /// <summary>
        /// Locals declared in this context only; MakeBlock turns them into the block's variables.
        /// </summary>
        protected readonly Dictionary<string, StackValueExpression> _locals;
        /// <summary>
        /// Created once in the root constructor and handed by reference to every child, so the
        /// whole tree shares one set of lambda parameters keyed by info id.
        /// </summary>
        private readonly Dictionary<int, ParameterExpression> _lambdaParameters;
        private readonly bool _shouldInstrument_DetailStats;

        /// <summary>
        /// True only when detail stats are enabled for the engine and the given info is marked to
        /// show as an element in detail stats.
        /// </summary>
        public bool ShouldInstrument_DetailStats(IExecutableInfo info) => _shouldInstrument_DetailStats && info.ShowAsElementInDetailStats;
        public readonly bool ShouldInstrument_ExecutionMessages;
        public readonly bool ShouldInstrument_ExternalCall;
        public readonly bool ShouldInstrument_StateRefreshMessage;
        public readonly bool ShouldInstrument_TraceEvaluateFunction;
        public readonly bool ShouldInstrument_TraceEvaluateFunctionArgument;
        public readonly bool ShouldInstrument_TraceEvaluateExclusiveRuleCondition;
        public readonly bool ShouldInstrument_TraceExecuteElement;

        /// <summary>
        /// Copies the instrumentation flags from the arguments but leaves the four input
        /// expressions unset; every caller assigns them afterwards.
        /// </summary>
        private FunctionCompileContext(RuleEngineArguments args, OuterContextResolver resolver, CompileState state)
        {
            _args = args;
            _resolver = resolver;
            _locals = new Dictionary<string, StackValueExpression>();
            _state = state;
            ShouldInstrument_ExecutionMessages = args.ShouldInstrument_ExecutionMessages;
            _shouldInstrument_DetailStats = args.ShouldInstrument_DetailStats;
            ShouldInstrument_ExternalCall = args.ShouldInstrument_ExternalCall;
            ShouldInstrument_StateRefreshMessage = args.ShouldInstrument_StateRefreshMessage;
            ShouldInstrument_TraceEvaluateFunction = args.ShouldInstrument_TraceEvaluateFunction;
            ShouldInstrument_TraceEvaluateFunctionArgument = args.ShouldInstrument_TraceEvaluateFunctionArgument;
            ShouldInstrument_TraceEvaluateExclusiveRuleCondition = args.ShouldInstrument_TraceEvaluateExclusiveRuleCondition;
            ShouldInstrument_TraceExecuteElement = args.ShouldInstrument_TraceExecuteElement;
        }

        /// <summary>
        /// Shares the arguments, resolver, compile state, both callbacks and the lambda parameter
        /// map with the parent, but starts with empty locals and _isLambda false. The input
        /// expressions are not copied, so each caller sets them.
        /// </summary>
        protected FunctionCompileContext(FunctionCompileContext outer)
            : this(outer._args, outer._resolver, outer._state)
        {
            _outer = outer;
            _addNonLocalReference = outer._addNonLocalReference;
            _usesCallingContext = outer._usesCallingContext;
            _lambdaParameters = outer._lambdaParameters;
        }

        /// <summary>
        /// Root context: a fresh resolver and compile state, and the four inputs declared as
        /// parameters named container, scope, frameId and valueStack.
        /// </summary>
        public FunctionCompileContext(RuleEngineArguments args)
            : this(args, new OuterContextResolver(), new CompileState())
        {
            _containerExpr = Expression.Parameter(typeof(StateContainer), "container");
            _scopeExpr = Expression.Parameter(typeof(DependencyScope), "scope");
            _frameIdExpr = Expression.Parameter(typeof(long), "frameId");
            _valueStackExpr = Expression.Parameter(typeof(IValueStack), "valueStack");
            _lambdaParameters = new Dictionary<int, ParameterExpression>();
        }

        public RuleEngineArguments RuleEngineArgs { get { return _args; } }
        public bool StoreChildLogicValues { get { return _args.StoreChildLogicValues; } }
        public DelegateCache DelegateCache { get { return _args.DelegateCache; } }
        public ParameterExpression ContextExpr { get { return _containerExpr; } }
        public ParameterExpression ScopeExpr { get { return _scopeExpr; } }
        /// <summary>
        /// Rebuilt from ScopeExpr on every access, so a context with a replaced scope variable
        /// yields that scope's ring.
        /// </summary>
        public Expression CurrentRingExpr { get { return DependencyScope.Expressions.GetCurrentRing(ScopeExpr); } }
        public ParameterExpression FrameIdExpr { get { return _frameIdExpr; } }
        public ParameterExpression ValueStackExpr { get { return _valueStackExpr; } }

        /// <summary>
        /// Each of these reads the engine off the current scope expression, so they follow whatever
        /// scope this context holds.
        /// </summary>
        public Expression SessionStateExpr { get { return RuleEngine.Expressions.SessionState(EngineExpr); } }
        public Expression DataProviderExpr { get { return RuleEngine.Expressions.DataProvider(EngineExpr); } }
        public Expression RuleAppInfoExpr { get { return RuleEngine.Expressions.RuleApplicationInfo(EngineExpr); } }
        public Expression EngineExpr { get { return DependencyScope.Expressions.Engine(_scopeExpr); } }
        public Expression NowExpr { get { return RuleEngine.Expressions.Now(EngineExpr); } }
        public Expression LogConsumer { get { return RuleEngine.Expressions.LogConsumer(EngineExpr); } }
        public Expression TraceConsumer { get { return RuleEngine.Expressions.TraceConsumer(EngineExpr); } }

        /// <summary>
        /// Runs every expression through a StackValueRewriter bound to this context, then declares
        /// this context's locals plus includedParms as block variables. A single expression with no
        /// variables is returned unwrapped; for example one step, no locals and no extra parameters
        /// yields that step itself rather than a one-line block.
        /// </summary>
        public Expression MakeBlock(IEnumerable<Expression> expressions, params ParameterExpression[] includedParms)
        {
            var rewriter = new StackValueRewriter(this);
            var allExpressions = new List<Expression>();
            foreach (var expression in expressions)
                allExpressions.Add(rewriter.Visit(expression));

            // Only this context's locals are declared here; locals of outer contexts belong to the
            // blocks those contexts build.
            var vars = _locals.Values.Select(val => val.Local).Concat(includedParms).ToArray();

            if (vars.Length == 0 && allExpressions.Count == 1)
                return allExpressions[0];

            return Expression.Block(vars, allExpressions);
        }

        /// <summary>
        /// Compiles the steps into a per-member delegate taking member, collection, scope, parent
        /// frame id and value stack. The inner context works on variables that the block assigns
        /// from those parameters before the steps run, and references to enclosing locals are
        /// collected into the details passed to the result.
        /// </summary>
        public Expression BuildAggregateFunctionDelegate(string uniqueName, bool instrument,
            InstrumentationPayloadNames argumentName, params Func<FunctionCompileContext, Expression>[] steps)
        {
            var memberParm = Expression.Parameter(typeof(CollectionMemberContainer<StateContainer>), "collectionMember");
            var collectionParm = Expression.Parameter(typeof(IEngineCollection<StateContainer>), "collection");
            var scopeParm = Expression.Parameter(typeof(DependencyScope), "scope");
            var frameIdParm = Expression.Parameter(typeof(long), "frameId");
            var valueStackParm = Expression.Parameter(typeof(IValueStack), "valueStack");
            var innerContext = new FunctionCompileContext(this);

            // This is a lambda in every way
            innerContext._isLambda = true;

            innerContext._containerExpr = Expression.Variable(typeof(StateContainer), "memberContainer");
            innerContext._scopeExpr = Expression.Variable(typeof(DependencyScope), "memberScope");
            innerContext._frameIdExpr = Expression.Variable(typeof(long), "memberframeId");
            innerContext._valueStackExpr = Expression.Variable(typeof(IValueStack), "memberStack");
            var details = new LambdaInvocationDetails();
            // The resolver is told a lambda compile has begun before any step is built and is
            // ended once the expression list is complete.
            _resolver.StartLambdaCompile(details);

            // Routes references from inside the member delegate. A null expression adds every
            // local of this context to the details and passes the null upward; a value this
            // context can resolve as a local is recorded in the details; anything else is
            // forwarded to this context's own callback.
            innerContext._addNonLocalReference = (expr, isWrite) =>
            {
                if (expr == null)
                {
                    // we have to add all the locals as non-locals now (and throw away the expr from
                    // the parent context)
                    foreach (var local in _locals.Values)
                    {
                        details.AddReference(local);
                    }
                    if (_addNonLocalReference != null)
                        _addNonLocalReference(null, isWrite);

                    return;
                }

                if (CanResolveAsLocal(expr))
                {
                    details.AddReference(expr);
                }
                else
                {
                    _addNonLocalReference(expr, isWrite);
                }
            };
            // Reuses an enclosing calling-context callback if one exists; otherwise reading the
            // calling context marks these invocation details as requiring it.
            innerContext._usesCallingContext = _usesCallingContext ?? (() => details.RequiresCallingContext = true);
            var steppedExpressions = new List<Expression>();
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(innerContext));
            }
            DependencyScope.Expressions.Engine(scopeParm);

            var expressions = new List<Expression>();
            // The member container is assigned first, so every step sees the current member's
            // state.
            expressions.Add(Expression.Assign(innerContext._containerExpr, CollectionMemberContainer<StateContainer>.Expressions.MemberValue(memberParm)));
            expressions.Add(Expression.Assign(innerContext._scopeExpr, scopeParm));
            expressions.Add(Expression.Assign(innerContext._valueStackExpr, valueStackParm));
            // Each member invocation takes a new frame id from the trace consumer, while
            // frameIdParm keeps the caller's frame for the trace records.
            expressions.Add(Expression.Assign(innerContext._frameIdExpr, ExecutionTraceConsumer.Expressions.GetNextTraceFrameId(TraceConsumer)));

            // With instrumentation, a start trace is emitted and the steps run inside try/finally,
            // so the end trace is written even if a step throws. The result variable is first set
            // to its default, so the finally block always has a value to report; the block then
            // yields that variable.
            if (instrument)
            {
                var traceContext = StateCollection.Expressions.GetElement(collectionParm);
                var traceStart = ExecutionTraceConsumer.Expressions.TraceAggregateMemberStart(this, traceContext, memberParm, argumentName, frameIdParm, innerContext._frameIdExpr);
                // The last step's type is the type of the steps block, so the result variable
                // matches it.
                var mrParm = Expression.Variable(steppedExpressions.Last().Type, "memberResult");
                var traceEnd = ExecutionTraceConsumer.Expressions.TraceAggregateMemberEnd(this, traceContext, memberParm, BindingUtils.EnsureObjectResult(mrParm), frameIdParm, innerContext._frameIdExpr);
                
                traceEnd = Expression.Block(new[] {mrParm},
                    Expression.Assign(mrParm, new DefaultValueExpression(mrParm.Type)),
                    Expression.TryFinally(
                        Expression.Assign(mrParm, Expression.Block(steppedExpressions)),
                        traceEnd
                    ),
                    mrParm
                );
                expressions.Add(traceStart);
                expressions.Add(traceEnd);
            }
            else
            {
                expressions.AddRange(steppedExpressions);
            }

            // The lambda compile is closed before the block is assembled and rewritten by
            // MakeBlock.
            _resolver.EndLambdaCompile();

            // The four member variables go in as included parameters so they are declared on the
            // outer block of the delegate body.
            var block = innerContext.MakeBlock(expressions, innerContext._containerExpr, innerContext._scopeExpr, innerContext._frameIdExpr, innerContext._valueStackExpr);
            var lambda = EvalResult.Expressions.NewCollectionMemberResult(this, uniqueName, block, new[] { memberParm, collectionParm, scopeParm, frameIdParm, valueStackParm }, details);
            return lambda;
        }

        /// <summary>
        /// Builds an expression compiling all the steps into a single expression.
        /// </summary>
        /// <remarks>
        /// This imposes the signature (StateContainer, DependencyScope, long, IValueStack) on the
        /// lambda. It doesn't pass in a particular member.
        /// </remarks>
        public Expression BuildExpressionForDelegate(
            bool canDefineOuterContext,
            Func<FunctionCompileContext, Expression> buildExpression,
            out FunctionCompileContext lambdaCompileContext,
            out LambdaInvocationDetails lambdaDetails)
        {
            // Only when canDefineOuterContext is true does this call bracket the resolver with
            // start and end lambda compile.
            var details = new LambdaInvocationDetails();
            if (canDefineOuterContext)
            {
                _resolver.StartLambdaCompile(details);
            }
            lambdaCompileContext = new FunctionCompileContext(this);
            // Same routing as in BuildAggregateFunctionDelegate: null flushes all of this
            // context's locals into the details and passes the null upward, resolvable locals go
            // into the details, and the rest go to this context's callback.
            lambdaCompileContext._addNonLocalReference = (expr, isWrite) =>
            {
                if (expr == null)
                {
                    // we have to add all the locals as non-locals now (and throw away the expr from
                    // the parent context)
                    foreach (var local in _locals.Values)
                    {
                        details.AddReference(local);
                    }
                    if (_addNonLocalReference != null)
                        _addNonLocalReference(null, isWrite);

                    return;
                }

                if (CanResolveAsLocal(expr))
                {
                    details.AddReference(expr);
                }
                else
                {
                    _addNonLocalReference(expr, isWrite);
                }
            };
            lambdaCompileContext._isLambda = true;
            // Fresh parameters give the body the (StateContainer, DependencyScope, long,
            // IValueStack) signature that callers wrap in a lambda.
            lambdaCompileContext._containerExpr = Expression.Parameter(typeof(StateContainer), "container");
            lambdaCompileContext._scopeExpr = Expression.Parameter(typeof(DependencyScope), "scope");
            lambdaCompileContext._frameIdExpr = Expression.Parameter(typeof(long), "frameId");
            lambdaCompileContext._valueStackExpr = Expression.Parameter(typeof(IValueStack), "valueStack");
            var createExpr = buildExpression(lambdaCompileContext);
            // A void body gets default(object) appended, so the block always produces a value.
            var expr = createExpr.Type == typeof(void)
                ? lambdaCompileContext.MakeBlock(new[] { createExpr, Expression.Default(typeof(object)) })
                : lambdaCompileContext.MakeBlock(new[] { createExpr });
            if (canDefineOuterContext)
            {
                _resolver.EndLambdaCompile();
            }
            lambdaDetails = details;
            return expr;
        }
        /// <summary>
        /// Runs the steps against the outer context: the container is read from the value stack
        /// entry named "outerContext" and the value stack is replaced by its outer stack, while the
        /// scope stays the same and the given frame id is used.
        /// </summary>
        public Expression MakeScopeWithOuterContext(ParameterExpression frameId, params Func<FunctionCompileContext, Expression>[] steps)
        {
            var context = new FunctionCompileContext(this);
            context._scopeExpr = _scopeExpr;
            context._frameIdExpr = frameId;
            context._valueStackExpr = Expression.Variable(typeof(IValueStack), "outerStack");
            context._containerExpr = Expression.Variable(typeof(StateContainer), "outerContext");
            var steppedExpressions = new List<Expression>();
            // The container is read through the current value stack before the new stack variable
            // is assigned, so both reads use the enclosing stack.
            steppedExpressions.Add(Expression.Assign(context._containerExpr, Expression.Convert(ValueStack.Expressions.GetValue(_valueStackExpr, "outerContext"), typeof(StateContainer))));
            steppedExpressions.Add(Expression.Assign(context._valueStackExpr, ValueStack.Expressions.Outer(_valueStackExpr)));
            // The resolver brackets only the step building, not the two assignments above.
            _resolver.StartOuterContextScope();
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(context));
            }
            _resolver.EndOuterContextScope();
            var expr = context.MakeBlock(steppedExpressions, context._containerExpr, context._valueStackExpr);
            return expr;
        }


        /// <summary>
        /// Rebinds the container to the value stack entry named "callingContext" and signals that
        /// the calling context is used. This requires a non-null _usesCallingContext, which
        /// MakeUdfEvalContextScope checks before calling here.
        /// </summary>
        public Expression MakeScopeWithCallingContext(params Func<FunctionCompileContext, Expression>[] steps)
        {
            var context = new FunctionCompileContext(this);
            context._scopeExpr = _scopeExpr;
            context._frameIdExpr = _frameIdExpr;
            context._valueStackExpr = _valueStackExpr;
            context._containerExpr = Expression.Variable(typeof(StateContainer), "callingContext");
            var steppedExpressions = new List<Expression>();
            steppedExpressions.Add(Expression.Assign(context._containerExpr, Expression.Convert(ValueStack.Expressions.GetValue(_valueStackExpr, "callingContext"), typeof(StateContainer))));
            _usesCallingContext();
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(context));
            }
            var expr = context.MakeBlock(steppedExpressions, context._containerExpr);
            return expr;
        }

        /// <summary>
        /// Inside a context that tracks calling context, the function body is evaluated against the
        /// calling container; otherwise the current inputs are kept unchanged.
        /// </summary>
        public Expression MakeUdfEvalContextScope(params Func<FunctionCompileContext, Expression>[] steps)
        {
            if (_usesCallingContext != null)
            {
                return MakeScopeWithCallingContext(steps);
            }
            return MakeScope("udfInvoke", steps);
        }

        /// <summary>
        /// Evaluates newContext once into a block variable and runs the steps with it as the
        /// container, under the given frame id.
        /// </summary>
        public Expression MakeScopeWithNewContext(Expression newContext, ParameterExpression frameId, params Func<FunctionCompileContext, Expression>[] steps)
        {
            var context = new FunctionCompileContext(this);
            context._containerExpr = Expression.Variable(typeof(StateContainer), "newContext");
            context._scopeExpr = _scopeExpr;
            context._frameIdExpr = frameId;
            context._valueStackExpr = _valueStackExpr;
            var steppedExpressions = new List<Expression>();
            steppedExpressions.Add(Expression.Assign(context._containerExpr, newContext));
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(context));
            }
            var expr = context.MakeBlock(steppedExpressions, context._containerExpr);
            return expr;
        }

        /// <summary>
        /// Only the scope changes: a new procedure dependency scope is derived from the current
        /// scope, and the steps run against it.
        /// </summary>
        public Expression MakeScopeWithNoDependencyTracking(params Func<FunctionCompileContext, Expression>[] steps)
        {
            var context = new FunctionCompileContext(this);
            context._containerExpr = _containerExpr;
            context._scopeExpr = Expression.Variable(typeof(DependencyScope), "noDepsScope");
            context._frameIdExpr = _frameIdExpr;
            context._valueStackExpr = _valueStackExpr;
            var steppedExpressions = new List<Expression>();
            steppedExpressions.Add(Expression.Assign(context._scopeExpr, DependencyScope.Expressions.NewProcedureDependencyScope(ScopeExpr)));
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(context));
            }
            var expr = context.MakeBlock(steppedExpressions, context._scopeExpr);
            return expr;
        }

        /// <summary>
        /// Shares all four inputs with this context; the steps only gain a separate set of locals,
        /// declared on the returned block.
        /// </summary>
        public Expression MakeScope(string scopeName, params Func<FunctionCompileContext, Expression>[] steps)
        {
            var context = new FunctionCompileContext(this);
            context._containerExpr = _containerExpr;
            context._scopeExpr = _scopeExpr;
            context._frameIdExpr = _frameIdExpr;
            context._valueStackExpr = _valueStackExpr;
            var steppedExpressions = new List<Expression>();
            foreach (var step in steps)
            {
                steppedExpressions.Add(step(context));
            }
            var expr = context.MakeBlock(steppedExpressions);
            return expr;
        }

        /// <summary>
        /// A child context for one traced function argument: same inputs except the frame id, which
        /// the caller supplies.
        /// </summary>
        public FunctionCompileContext MakeContextForTracedFunctionArgument(ParameterExpression frameId)
        {
            return new FunctionCompileContext(this)
            {
                _containerExpr = _containerExpr,
                _scopeExpr = _scopeExpr,
                _frameIdExpr = frameId,
                _valueStackExpr = _valueStackExpr
            };
        }

        /// <summary>
        /// A child context with identical inputs, used to keep new locals apart from this context's
        /// own.
        /// </summary>
        public FunctionCompileContext MakeInnerContext()
        {
            return new FunctionCompileContext(this) {
                _containerExpr = _containerExpr,
                _scopeExpr = _scopeExpr,
                _frameIdExpr = _frameIdExpr,
                _valueStackExpr = _valueStackExpr
            };
        }

        /// <summary>
        /// Idempotent by name: a second declaration returns the first local whatever type it asks
        /// for. For example, declaring "x" as long and then as decimal returns the long local.
        /// </summary>
        public StackValueExpression DeclareLocal(string name, Type type)
        {
            StackValueExpression expr;
            if (_locals.TryGetValue(name, out expr))
                return expr;

            _locals.Add(name, new StackValueExpression(name, type));
            return _locals[name];
        }

        /// <summary>
        /// Assign resolves the name through Lookup, which finds the local just declared in this
        /// context.
        /// </summary>
        public StackValueAssignmentExpression DeclareAndAssignLocal(string name, Expression value)
        {
            DeclareLocal(name, value.Type);
            return Assign(name, value);
        }

        /// <summary>
        /// Searches this context first, then each outer context, so an inner local hides an outer
        /// one of the same name.
        /// </summary>
        public bool TryLookup(string name, out StackValueExpression value)
        {
            if (_locals.TryGetValue(name, out value))
                return true;

            return _outer != null && _outer.TryLookup(name, out value);
        }

        /// <summary>
        /// Same search order as TryLookup, but throws when no context in the chain declares the
        /// name.
        /// </summary>
        public StackValueExpression Lookup(string name)
        {
            StackValueExpression search;
            if (_locals.TryGetValue(name, out search))
                return search;

            if (_outer != null)
                return _outer.Lookup(name);

            throw new InvalidOperationException("Cannot resolve value '" + name + "'.");
        }

        /// <summary>
        /// The assignment node keeps the looked-up stack value; whether it becomes a variable write
        /// or a value stack write is decided later by MakeSetValue.
        /// </summary>
        public StackValueAssignmentExpression Assign(string name, Expression value, ExpressionType assignmentType = ExpressionType.Assign)
        {
            return new StackValueAssignmentExpression(Lookup(name), value, assignmentType);
        }

        /// <summary>
        /// Used to aid in compiling dynamic invocation arguments, so we can store mappings of the parameter names to
        /// the name of the local variable.  If these are all null, we are not compiling a dynamic invocation
        /// </summary>
        public virtual DynamicBindingContext DynamicArgumentValues
        {
            // Walks to the root, which yields null; derived contexts can override this to supply
            // bindings.
            get { return _outer == null ? null : _outer.DynamicArgumentValues; }
        }

        /// <summary>
        /// Yields the four inputs, the local count, then a name and variable per local; with locals
        /// a and b that is 4 + 1 + 4 = 9 expressions. As an iterator, nothing runs until it is
        /// enumerated.
        /// </summary>
        public virtual IEnumerable<Expression> ToDynamicInvocationArgs()
        {
            yield return ContextExpr;
            yield return ScopeExpr;
            yield return FrameIdExpr;
            yield return ValueStackExpr;
            yield return Expression.Constant(_locals.Count);
            foreach (var pair in _locals)
            {
                yield return Expression.Constant(pair.Key);
                yield return pair.Value.Local;
            }
            // These side effects run only after the caller has enumerated every argument above.
            // All locals are then reported as non-local and written, since the dynamic call can
            // reach them by name.
            if (_addNonLocalReference != null)
            {
                // a non-null value is added as a non-local, a null value indicates
                // that all locals should be added as non-locals
                _addNonLocalReference(null, true);
            }
            _resolver.TrackOuterContextForDynamicInvocation();
            if (_usesCallingContext != null)
            {
                _usesCallingContext();
            }
        }

        /// <summary>
        /// A value is local if this context declares it, or if an enclosing context does and no
        /// lambda boundary lies between them.
        /// </summary>
        private bool CanResolveAsLocal(StackValueExpression expr)
        {
            if (_locals.Values.Contains(expr))
                return true;

            return !_isLambda && _outer != null && _outer.CanResolveAsLocal(expr);
        }

        public CompileState State { get { return _state; } }

        /// <summary>
        /// Uses the runtime type of the constant, so a null constant throws here.
        /// </summary>
        public Expression RegisterConstant(object constant)
        {
            return RegisterConstant(constant, constant.GetType());
        }

        /// <summary>
        /// The constant is stored in the delegate cache at compile time; the emitted code fetches
        /// it by index from the engine at run time and converts it to the requested type.
        /// </summary>
        public Expression RegisterConstant(object constant, Type type)
        {
            var index = DelegateCache.CompileConstants.GetConstantIndex(constant);
            return Expression.Convert(RuleEngine.Expressions.GetCompileConstant(EngineExpr, index), type);
        }

        /// <summary>
        /// The four inputs always come first in a fixed order; a null or empty array yields just
        /// those four.
        /// </summary>
        public ParameterExpression[] GetExecutionParameters(params ParameterExpression[] additionalParameters)
        {
            if (additionalParameters == null)
                return new[] { ContextExpr, ScopeExpr, FrameIdExpr, ValueStackExpr };

            var expressions = new ParameterExpression[additionalParameters.Length + 4];
            expressions[0] = ContextExpr;
            expressions[1] = ScopeExpr;
            expressions[2] = FrameIdExpr;
            expressions[3] = ValueStackExpr;
            additionalParameters.CopyTo(expressions, 4);
            return expressions;
        }

        /// <summary>
        /// The new member parameter sits second, between the container and the scope.
        /// </summary>
        public ParameterExpression[] GetNewMemberCascadeParameters(ParameterExpression newMemberParameter)
        {
            return new[] {ContextExpr, newMemberParameter, ScopeExpr, FrameIdExpr, ValueStackExpr};
        }

        /// <summary>
        /// A local is read straight from its variable; otherwise the reference is reported as a
        /// read and the value is fetched by name from the value stack.
        /// </summary>
        Expression IContextualStackValueResolver.MakeGetValue(StackValueExpression expr)
        {
            if (CanResolveAsLocal(expr))
                return expr.Local;

            _addNonLocalReference(expr, false);
            return ValueStack.Expressions.GetValue(_valueStackExpr, expr.Name);
        }

        /// <summary>
        /// A local write converts the right side to the variable's type; otherwise the reference is
        /// reported as a write and the value is stored by name on the value stack.
        /// </summary>
        Expression IContextualStackValueResolver.MakeSetValue(StackValueExpression expr, Expression rhs)
        {
            if (CanResolveAsLocal(expr))
            {
                return Expression.Assign(expr.Local, Expression.Convert(rhs, expr.Local.Type));
            }

            _addNonLocalReference(expr, true);
            return ValueStack.Expressions.SetValue(_valueStackExpr, expr.Name, rhs);
        }

        /// <summary>
        /// Maps decimal, integer, boolean and date-time data types to decimal, long, bool and
        /// DateTime, and anything else to string. Because the map is shared across the context
        /// tree, every request for the same info id returns the same parameter.
        /// </summary>
        public ParameterExpression GetOrAddLambdaParameter(IParameterReferenceEvalInfo parameterReferenceInfo)
        {
            ParameterExpression parm;
            if (!_lambdaParameters.TryGetValue(parameterReferenceInfo.InfoId, out parm))
            {
                var dataType = parameterReferenceInfo.DataType;
                // Decimal, integer, boolean and date-time types get matching CLR types; every other
                // data type is carried as a string.
                parm = dataType.IsDecimal ? Expression.Parameter(typeof(decimal), parameterReferenceInfo.ParameterName)
                                 : dataType.IsInteger ? Expression.Parameter(typeof(long), parameterReferenceInfo.ParameterName)
                                 : dataType.IsBoolean ? Expression.Parameter(typeof(bool), parameterReferenceInfo.ParameterName)
                                 : dataType.IsDateTime ? Expression.Parameter(typeof(DateTime), parameterReferenceInfo.ParameterName)
                                 : Expression.Parameter(typeof(string), parameterReferenceInfo.ParameterName);
                _lambdaParameters[parameterReferenceInfo.InfoId] = parm;
            }
            return parm;
        }

        /// <summary>
        /// Returns null when no parameter has been created for this info id.
        /// </summary>
        public ParameterExpression GetLambdaParameter(IParameterReferenceEvalInfo parameterReferenceInfo)
        {
            ParameterExpression parm;
            if (!_lambdaParameters.TryGetValue(parameterReferenceInfo.InfoId, out parm))
            {
                return null;
            }
            return parm;
        }
    }
    
    /// <summary>
    /// Equality and hash combine the info id and the type, so the same id paired with two different
    /// types gives two distinct keys.
    /// </summary>
    internal struct InfoIdTypeCompositeKey : IEquatable<InfoIdTypeCompositeKey>
    {
        public int InfoId { get; }

        public Type Type { get; }

        public InfoIdTypeCompositeKey(int infoId, Type type)
        {
            InfoId = infoId;
            Type = type;
        }

        public bool Equals(InfoIdTypeCompositeKey other)
        {
            // Types are compared with ==, so both fields must match exactly.
            return InfoId == other.InfoId && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed InfoIdTypeCompositeKey can compare equal; null or any other type
            // returns false.
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((InfoIdTypeCompositeKey) obj);
        }

        public override int GetHashCode()
        {
            // A null type contributes 0; for example info id 2 with a null type hashes to 2 * 397
            // = 794.
            return (InfoId * 397) ^ (Type != null ? Type.GetHashCode() : 0);
        }
    }
}
