/*
 * Compiles a call to a method on an external .NET class described by repository metadata.
 * BuildExpression loads the class by name and picks the single method whose name, static or
 * instance kind and parameter count match. It then emits a block that evaluates each argument into
 * a typed local, calls the method on those locals, converts the result into the engine's value
 * form, runs any value-refresh writes and yields the stored result. Container and collection
 * arguments are unwrapped to their bound CLR values before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using ParameterInfo = System.Reflection.ParameterInfo;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal class ExecuteMethodExpressionFunction : Function
    {
        private static readonly Guid FunctionId = FunctionIds.MethodExpressionEvalFunction;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
        {
            var functionInfo = (IExternalMethodEvalInfo) targetInfo;
            IExternalMethodInfo externalMethodInfo = functionInfo.ExternalMethodInfo;


            // Forms a type name of the form "Namespace.Class, AssemblyName" from the class and
            // assembly metadata; if no type is found, an engine exception is thrown.
            string fullClassName = externalMethodInfo.ExternalClassInfo.FullName + ", " +
                                   externalMethodInfo.ExternalClassInfo.ExternalAssemblyInfo.AssemblyName;

            Type targetType = TypeUtils.GetType(fullClassName);

            if (targetType == null)
            {
                throw EngineExceptionFactory.UnableToLoadTargetType(fullClassName);
            }

            string methodName = externalMethodInfo.Name;
           
            // A method container eval marks an instance call; without one, only static methods are
            // considered.
            bool isInstanceMethod = functionInfo.MethodContainerEval != null;

            
            // Matching uses only the ordinal name, static-ness and parameter count, not parameter
            // types. So two static overloads with one parameter each, such as Foo(int) and
            // Foo(string), raise the ambiguity error with a count of 2.
            MethodInfo[] methods = targetType.GetMethods()
                .Where(delegate(MethodInfo m)
                {
                    return string.Equals(m.Name, methodName, StringComparison.Ordinal) &&
                        m.IsStatic != isInstanceMethod &&
                        m.GetParameters().Length == externalMethodInfo.Parameters.Count;
                }).ToArray();

            if (methods.Length > 1)
            {
                throw EngineExceptionFactory.ExecuteMethodAmbiguousMethodMatch(isInstanceMethod ? "instance" : "static", fullClassName, methodName, methods.Length.ToString());
            }
            if (methods.Length == 0)
            {
                throw EngineExceptionFactory.ExecuteMethodNoMatchFound(isInstanceMethod ? "instance" : "static", fullClassName, methodName);
            }

            MethodInfo method = methods[0];

            // Container and collection arguments are replaced by the CLR values bound to them, so
            // the external method receives its own types rather than engine state objects; other
            // arguments pass through unchanged.
            var argExprMaker = new Func<IEvalInfo, FunctionCompileContext, int, Expression>(delegate(IEvalInfo argInfo, FunctionCompileContext cc, int index)
            {
                Expression argExpr = ExpressionBuilder.BuildFunctionArgument(cc, argInfo);

                if (argInfo.ResultDataType.IsContainer && argExpr.Type == typeof(StateContainer))
                {
                    argExpr = ExecuteMethodActionFunction.Expressions.GetBoundValueFromContainer(argExpr);
                }
                else if (argInfo.ResultDataType is ICollectionInfo && argExpr.Type == typeof(StateCollection))
                {
                    argExpr = ExecuteMethodActionFunction.Expressions.GetBoundValueFromCollection(cc, argExpr);
                }

                return argExpr;
            });

            var exprs = new List<Expression>();
            var vars = new List<ParameterExpression>();

            // Each argument is stored in a local of the parameter's type ahead of the call, so all
            // arguments are evaluated in parameter order before the instance expression. Arguments
            // is read by the same index, so it must hold at least Parameters.Count entries.
            for (var param = 0; param < externalMethodInfo.Parameters.Count; param++)
            {
                ParameterInfo parameterInfo = method.GetParameters()[param];
                IEvalInfo argInfo = functionInfo.Arguments.ElementAt(param);

                int paramIdx = param;
                Expression instrumentedArgExpr = ExpressionBuilder.InstrumentFunctionArgument(compileContext, argInfo, param,
                    argExprMaker(argInfo, compileContext, paramIdx));
                Type instrumentedArgType = parameterInfo.ParameterType;
                // A ref or out parameter type is reduced to its element type so that a local of
                // the plain type can be declared for it.
                if (instrumentedArgType.IsByRef)
                {
                    instrumentedArgType = instrumentedArgType.GetElementType();
                }

                var tempArgExpr = Expression.Variable(instrumentedArgType, parameterInfo.Name);
                vars.Add(tempArgExpr);
                
                exprs.Add(Expression.Assign(tempArgExpr, instrumentedArgExpr.EnsureCastTo(instrumentedArgType)));
            }

            Expression instanceExpr = null;
            if (isInstanceMethod)
            {
                // The instance is the CLR object bound to the method container's StateContainer,
                // cast to the loaded type.
                instanceExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, functionInfo.MethodContainerEval).Property<StateContainer>(container => container.BoundValue).Property<IBoundValue>(boundValue => boundValue.Value).EnsureCastTo(targetType);
            }

            Expression callMethodExpr = TypeUtils.CallMethod(method, instanceExpr, vars.Cast<Expression>().ToArray());
            // Container results are wrapped into a new engine container and collection results are
            // left as returned. Any other result is converted to the CLR type of the declared
            // result data type.
            if (functionInfo.ResultDataType.IsContainer)
            {
                callMethodExpr = CreateContainerFunction.MakeTree(compileContext,
                                                                  (IContainerInfo)
                                                                  functionInfo.ResultDataType, callMethodExpr, false);
            }
            else if (!(functionInfo.ResultDataType is ICollectionInfo))
            {
                callMethodExpr = callMethodExpr.EnsureCastTo(functionInfo.ResultDataType.ToCLRType());
            }

            // The result is held in a local so the value-refresh writes can run after the call
            // while the block still ends with, and therefore evaluates to, the method's result.
            var returnValueExpr = Expression.Variable(callMethodExpr.Type);
            exprs.Add(Expression.Assign(returnValueExpr, callMethodExpr));

            if (functionInfo.ValueRefreshEvalInfos != null)
            {
                exprs.AddRange(ExecuteMethodActionFunction.MakeRuleWriteInfoExpressions(compileContext,
                    functionInfo.ValueRefreshEvalInfos, functionInfo.Arguments.Count,
                    idx => functionInfo.Arguments.ElementAt(idx), methodName));
            }

            exprs.Add(returnValueExpr);


            BlockExpression block = Expression.Block(vars.Concat<ParameterExpression>(new[] { returnValueExpr }), exprs);
            // The whole block, including argument evaluation and refresh writes, is wrapped by the
            // external-call instrumentation.
            return ExpressionBuilder.InstrumentExternalCall(compileContext,externalMethodInfo, block);
        }
    }
}
