/*
 * Compiles every user-defined function of one library once, then runs any of them on request while
 * letting each call the others. The constructor parses and checks each script, compiles it into a
 * delegate that takes a variable dictionary plus runtime script information, and gathers all
 * failures into one exception. Execute builds a fresh globals dictionary per call, holding the
 * rule context and one invoker per function. It converts engine state arguments into SDK elements,
 * invokes the named function through dynamic binding, and maps SDK results back to engine
 * containers or values. Output arguments from a top-level call are written back into that shared
 * globals dictionary.
 */
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using Microsoft.Scripting;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime.Scripting
{
    class UdfExecutor
    {
        private readonly string _libraryName;
        /// <summary>
        /// Keyed by function name. Because the constructor throws if any function fails to compile,
        /// a constructed executor holds every function of the library.
        /// </summary>
        private readonly Dictionary<string, ExecutableUdf> _udfs;

        public UdfExecutor(IUdfLibraryInfo libraryInfo, UdfBinderSet binderSet,
            RuleEngineArguments arguments)
        {
            _libraryName = libraryInfo.Name;
            _udfs = new Dictionary<string, ExecutableUdf>();
            // Errors are gathered instead of thrown so that every function is tried. A duplicate
            // name makes Add throw inside the try, and that is recorded like a compile error.
            var compileErrors = new List<UdfCompileError>();

            foreach (var udfInfo in libraryInfo.Udfs)
            {
                try
                {
                    var ast = GetAst(udfInfo);
                    var compiler = new ScriptCompiler(binderSet);
                    var lambda = compiler.Compile(ast,
                        typeof(EngineException));
                    Func<Dictionary<String, Object>, RuntimeScriptInformation, Object> udfDelegate;
                    // A function without a return value compiles to an Action. Wrapping it to
                    // return null gives every entry the same Func shape for UdfInvoker.
                    if (lambda.Type == typeof(Action<Dictionary<String, Object>, RuntimeScriptInformation>))
                    {
                        var del = (Action<Dictionary<String, Object>, RuntimeScriptInformation>) lambda.Compile();
                        udfDelegate = delegate(Dictionary<string, object> args, RuntimeScriptInformation scriptInfo)
                        {
                            del(args, scriptInfo);
                            return null;
                        };
                    }
                    else
                        udfDelegate =
                            (Func<Dictionary<String, Object>, RuntimeScriptInformation, Object>) lambda.Compile();
                    _udfs.Add(udfInfo.Name, new ExecutableUdf(udfInfo, udfDelegate));
                }
                catch (Exception ex)
                {
                    compileErrors.Add(new UdfCompileError(udfInfo, ex));
                }
            }
            if (compileErrors.Count > 0)
            {
                // Only the first failure is reported in detail: with three failures, "others"
                // carries the count 2 from OtherErrorsTotal, and with one failure it is empty.
                string others = compileErrors.Count > 1
                    ? RuntimeErrorMessageFactory.OtherErrorsTotal((compileErrors.Count - 1).ToString()).ErrorMessage
                    : String.Empty;
                var firstError = compileErrors[0];
                throw EngineExceptionFactory.CompileErrorsFoundInUdfLibrary(
                    _libraryName + "." + firstError.Info.Name, firstError.Exception.Message,
                    others, firstError.Exception);
            }
        }

        sealed class ExecutableUdf
        {
            public readonly IUdfInfo Info;
            public readonly Func<Dictionary<String, Object>, RuntimeScriptInformation, Object> Delegate;

            public ExecutableUdf(IUdfInfo info, Func<Dictionary<String, Object>, RuntimeScriptInformation, Object> udfDelegate)
            {
                Info = info;
                Delegate = udfDelegate;
            }
        }

        /// <summary>
        /// Holds one failed function and its exception until the constructor reports all failures
        /// together.
        /// </summary>
        sealed class UdfCompileError
        {
            public readonly IUdfInfo Info;
            public readonly Exception Exception;

            public UdfCompileError(IUdfInfo info, Exception exception)
            {
                Info = info;
                Exception = exception;
            }
        }

        /// <summary>
        /// Validates and parses a function's script. Parameter names must not be script keywords.
        /// Parse failures are rethrown as engine exceptions, with line and column when the parser
        /// supplies them. The configured return flag must match whether the parsed body returns a
        /// value.
        /// </summary>
        private static StatementNode GetAst(IUdfInfo info)
        {
            var invalidParameters = info.Parameters.Where(parm => ScriptParser.Keywords.Contains(parm.ParameterName)).ToList();
            // All offending names are gathered before throwing, so two parameters named after
            // keywords yield one message listing both, quoted and comma-separated.
            var invalidParameterNames = String.Join(", ", invalidParameters.Select(parm => String.Format("'{0}'", parm.ParameterName)).ToArray());

            if (invalidParameters.Count > 0)
                throw EngineExceptionFactory.UdfArgNamesConflictWithKeywords(info.Name, invalidParameterNames);

            StatementNode parseTree;
            try
            {
                parseTree = ScriptParser.Parse(info.Script);
            }
            catch (ScriptParserException spe)
            {
                throw EngineExceptionFactory.UdfCompilationErrorAtLocation(spe.GetBaseException().Message, info.Name, spe.SourceLine.ToString(),
                    spe.SourceColumn.ToString(), spe);
            }
            catch (Exception ex)
            {
                throw EngineExceptionFactory.UdfCompilationError(ex.GetBaseException().Message, info.Name,
                    ex);
            }

            // Configuration and body must agree in both directions; a mismatch either way stops
            // this function from compiling.
            if (!info.HasReturnValue && parseTree.HasReturnValue)
                throw EngineExceptionFactory.UdfBodyReturnsValueButNotConfigured(info.Name);

            if (info.HasReturnValue && !parseTree.HasReturnValue)
                throw EngineExceptionFactory.UdfConfiguredToReturnValueButBodyReturnsNone(info.Name);

            return parseTree;
        }

        public String LibraryName { get { return _libraryName; } }
        

        /// <summary>
        /// udfName must name one of the compiled functions, because executableUdf is looked up only
        /// among the keys of _udfs.
        /// </summary>
        public Object Execute(string udfName, Object[] arguments, IStateElement contextReference,
            DependencyScope scope, long frameId, IValueStack stack)
        {
            // The scope created here has no dependency tracking. The element tracker built on it
            // with frameId and stack is shared by the context, by argument conversion and by every
            // invoker's script information.
            var noDepsScope = scope.CreateNoDepsScope();
            var elementTracker = new InternalElementContext(noDepsScope, frameId, stack);
            var scriptInfo = new RuntimeScriptInformation(elementTracker);

            // Rebuilt on each call, so output values written into globals by one execution do not
            // carry over to the next.
            var globals = new Dictionary<string, Object>();
            globals.Add("Context", MakeContext(contextReference, elementTracker));

            Object executableUdf = null;
            // Every function, not only the requested one, is registered under its name so scripts
            // can call each other, and each invoker holds this same globals dictionary.
            foreach (var key in _udfs.Keys)
            {
                var udf = _udfs[key];
                var invoker = new UdfInvoker(udf.Info, globals, udf.Delegate, scriptInfo);

                globals.Add(udf.Info.Name, invoker);

                if (key == udfName)
                    executableUdf = invoker;
            }

            // Engine state reaches scripts as SDK elements: entity containers become Entity
            // objects, other containers are refused, collections become their SDK element, and
            // value lists become plain arrays of item values. Everything else passes unchanged.
            arguments = arguments.Select(argument =>
            {
                if (argument is StateContainer)
                {
                    var stateContainer = (StateContainer)argument;

                    if (stateContainer.ContainerInfo.ValueClass == ValueClass.EntityContainer)
                        return (Entity)stateContainer.GetRootElement().ToSdkElement(elementTracker);

                    throw EngineExceptionFactory.ComplexInstancesAreNotSupportedUDFArguments();
                }
                if (argument is StateCollection)
                    return ((StateCollection)argument).GetElement().ToSdkElement(elementTracker);

                if (argument is ValueListDataContainer)
                    return ((ValueListDataContainer)argument).Items.Select(item => item.Value).ToArray();

                return argument;
            }).ToArray();

            // The whole array is passed as one argument. The invoker's meta object binds any
            // member call as top-level and treats that single argument as the object[] of
            // arguments, so the member name does not matter.
            dynamic result = ((dynamic)executableUdf).InvokeTopLevel(arguments);

            // SDK elements returned by the script are mapped back to the engine containers or raw
            // values they wrap. An Element subtype not listed here yields null, and non-Element
            // results are returned as they are.
            if (result is IxbeLix.Runtime.Element)
            {
                if (result is Collection)
                    result = (result as Collection).CollectionContainer;
                else if (result is CollectionMember)
                    result = (result as CollectionMember).MemberContainer;
                else if (result is Entity)
                    result = (result as Entity).Container;
                else if (result is EntityField)
                    result = (result as EntityField).ValueContainer;
                else if (result is ComplexField)
                    result = (result as ComplexField).ValueContainer;
                else if (result is PrimitiveField)
                    result = (result as PrimitiveField).Value.GetValue(false);
                else if (result is RuleElement)
                    result = ((RuleElement)result).Value.GetValue(false);
                else
                    result = null;
            }

            return result;
        }

        private IRuleExecutionContext MakeContext(IStateElement contextReference, IElementContext tracker)
        {
            // A reference whose info slot holds a field info gets a calculation context; anything
            // else gets a rule context.
            return contextReference.Container.ContainerInfo.Values[contextReference.InfoId] is IFieldInfo ?
                IntegrationContext.ForCalc(contextReference, tracker) : IntegrationContext.ForRule(contextReference, tracker);
        }

        /// <summary>
        /// Lets scripts call a compiled function: dynamic calls on it bind to _Invoke, which builds
        /// the variable scope, checks the arguments and runs the delegate.
        /// </summary>
        private class UdfInvoker : IDynamicMetaObjectProvider
        {
            /// <summary>
            /// A throwaway instance made with the parameterless constructor gives the MethodInfo of
            /// _Invoke once, for building call expressions.
            /// </summary>
            private static readonly MethodInfo _invokeMethodInfo = new Func<bool, object[], object>(new UdfInvoker()._Invoke).Method;
            private readonly IUdfInfo _info;
            private readonly Dictionary<string, Object> _globals;
            private readonly Func<Dictionary<String, Object>, RuntimeScriptInformation, Object> _rawUdf;
            private readonly RuntimeScriptInformation _scriptInfo;

            private UdfInvoker()
            {
            }
            public UdfInvoker(IUdfInfo info,
                Dictionary<string, Object> globals, Func<Dictionary<String, Object>, RuntimeScriptInformation, Object> rawUdf, RuntimeScriptInformation scriptInfo)
            {
                _info = info;
                _globals = globals;
                _rawUdf = rawUdf;
                _scriptInfo = scriptInfo;
            }

            public DynamicMetaObject GetMetaObject(Expression parameter)
            {
                return new UdfInvokerMetaObject(this, parameter);
            }

            private sealed class UdfInvokerMetaObject : DynamicMetaObject
            {
                public UdfInvokerMetaObject(UdfInvoker invoker, Expression expr)
                    : base(expr, BindingUtils.GetTypeRestriction(expr, typeof(UdfInvoker), invoker), invoker)
                {
                }

                public override DynamicMetaObject BindInvokeMember(InvokeMemberBinder binder, DynamicMetaObject[] args)
                {
                    // Execute calls in through member invocation, so such calls are top-level and
                    // args[0] already holds the argument array.
                    return Invoke(true, args);
                }

                public override DynamicMetaObject BindInvoke(InvokeBinder binder, DynamicMetaObject[] args)
                {
                    // Direct invocation is not top-level: the first argument is dropped, and the
                    // rest are boxed into a new object array.
                    return Invoke(false, args.Skip(1).ToArray());
                }

                private DynamicMetaObject Invoke(bool isTopLevel, DynamicMetaObject[] args)
                {
                    Expression expressionArgs;
                    if (isTopLevel)
                        expressionArgs = Expression.Convert(args[0].Expression, typeof(object[]));
                    else
                    {
                        var type = typeof(object);
                        var expressions = args.Select(arg => Expression.Convert(arg.Expression, typeof(object))).ToArray();
                        expressionArgs = Expression.NewArrayInit(type, expressions);
                    }
                    return new DynamicMetaObject(GetInvokeExpression(
                        BindingUtils.GetLimitExpression(this),
                        Expression.Constant(isTopLevel), expressionArgs),
                        Restrictions);
                }
            }

            /// <summary>
            /// topLevel separates a call bound through member invocation from a direct one. Only
            /// top-level calls may have output parameters and write them back.
            /// </summary>
            private object _Invoke(bool topLevel, object[] args)
            {
                // Each call works on a copy of globals, so this call's parameter bindings are not
                // visible to other functions or to later calls.
                var scope = new Dictionary<string, object>(_globals);

                try
                {
                    var parameters =
                        _info.Parameters.Where(
                            parm =>
                                parm.ParameterDirection == ParameterDirection.Output ||
                                parm.ParameterDirection == ParameterDirection.InputOutput)
                            .ToList();

                    // Only top-level calls copy outputs back, so a function with Output or
                    // InputOutput parameters is refused when invoked otherwise.
                    if (!topLevel && parameters.Any())
                        throw EngineExceptionFactory.UdfHasOutArgsCannotBeCalledFromUdf(_info.Name);

                    // The count covers all parameters, Output ones included, so a top-level caller
                    // passes a slot for each.
                    if (_info.Parameters.Count != args.Length)
                        throw EngineExceptionFactory.UdfArgCountMismatch(_info.Name, _info.Parameters.Count.ToString(),
                            args.Length.ToString());

                    var inputParameters =
                        _info.Parameters.Where(
                            parm =>
                                parm.ParameterDirection == ParameterDirection.Input ||
                                parm.ParameterDirection == ParameterDirection.InputOutput).ToList();

                    // Bound by position within the filtered input list: for parameters (r Output,
                    // a Input) and args [x, y], a receives x and y is not bound.
                    for (int i = 0; i < inputParameters.Count; ++i)
                    {
                        var info = inputParameters[i];
                        var arg = args[i];

                        // A parameter named like a global, such as Context or another function's
                        // name, would hide it, so it is rejected.
                        if (scope.ContainsKey(info.ParameterName))
                            throw EngineExceptionFactory.UdfArgNameConflictsWithGlobal(_info.Name,
                                info.ParameterName);
                        scope.Add(info.ParameterName, arg);
                    }
                    var result = _rawUdf(scope, _scriptInfo);

                    if (topLevel)
                    {
                        foreach (var info in parameters)
                        {
                            // Output values are read back from the scope the script ran in. An
                            // Output parameter the script never stored makes this indexer throw,
                            // and the catch below wraps that as a function error.
                            _globals[info.ParameterName] = scope[info.ParameterName];
                        }
                    }
                    return result;
                }
                catch (EngineException)
                {
                    // Engine exceptions, including those from nested function calls, pass through
                    // unchanged so they are not wrapped a second time.
                    throw;
                }
                catch (Exception ex)
                {
                    throw FormatError(_info, ex);
                }
            }

            private static Expression GetInvokeExpression(Expression invoker,
                Expression isTopLevel, Expression args)
            {
                return ExpressionFactory.Call(invoker, _invokeMethodInfo, isTopLevel, args);
            }

            private EngineException FormatError(IUdfInfo info, Exception innerException)
            {
                // Uses the innermost exception's message, and adds the script line and column when
                // the exception is a ScriptRuntimeException carrying a source span.
                string msg = innerException.GetBaseException().Message;

                if (innerException is ScriptRuntimeException)
                {
                    ScriptRuntimeException sre = (ScriptRuntimeException)innerException;
                    if (sre.Span != SourceSpan.None)
                        return EngineExceptionFactory.UdfErrorAtLocation(msg, sre.SourceLine.ToString(), sre.SourceColumn.ToString(), info.Name, _info.Library.Name, innerException);
                }
                return EngineExceptionFactory.UdfError(msg, info.Name, _info.Library.Name, innerException);
            }
        }
    }
}
