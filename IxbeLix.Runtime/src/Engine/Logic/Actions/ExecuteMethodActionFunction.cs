/*
 * Compiles an "execute method" action into one expression block that either calls a .NET method,
 * found by reflection on an external type, or invokes a UDF. Each configured argument is evaluated
 * into a block-local variable, and those variables become the call's arguments. For external
 * calls, state containers and collections are first swapped for their bound values by the static
 * helpers below, which the nested Expressions class exposes to the tree. After the call, the block
 * writes back the return value and then output arguments, runs any state refreshes, and ends with
 * TrueExpression, all inside external-call instrumentation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.UDFs;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal class ExecuteMethodActionFunction : Function
	{
		private static readonly System.Guid FunctionId = FunctionIds.ExecuteMethodActionFunction;
		public override System.Guid Id
		{
			get { return FunctionId; }
		}

		/// <summary>
		/// Runs inside compiled trees. It yields null when the container or its BoundValue is null,
		/// and otherwise the raw value the container wraps.
		/// </summary>
		public static object GetContainerBoundValue(StateContainer container)
		{
			if(container != null && container.BoundValue != null)
			{
				return container.BoundValue.Value;
			}
			return null;
		}

		/// <summary>
		/// Runs inside compiled trees to turn a state collection into something an external method
		/// can take. A non-primitive collection gives only its bound value or null. A primitive
		/// collection prefers its bound value; if there is none, it builds a typed array from each
		/// member's "Value" field. For example, three integer members holding 1, 2 and 3 give
		/// long[] { 1, 2, 3 }.
		/// </summary>
		public static object GetCollectionBoundValue(StateCollection collection, DependencyScope scope, long frameId, IValueStack stack)
		{
			// This cast assumes the element's data type is a collection info and throws
			// InvalidCastException otherwise.
			var collectionInfo = (ICollectionInfo)collection.GetElement().ElementInfo.DataType;
			if(collectionInfo.MapsToPrimitiveCollection)
			{
				if(collection.BoundValue != null)
				{
					return collection.BoundValue.Value;
				}

				//Field that maps to the Value property of the primitive StateCollectionMember
				var memberValueFieldInfo = ((IContainerInfo)collectionInfo.MemberDataType).Fields.Single(f => f.Name == "Value");

				//Build values into a chosen type
				var values = collection.GetMembers().Select(memberContainer => memberContainer.MemberValue.GetElement(memberValueFieldInfo).GetValue(scope, frameId, stack));


				// The member values are enumerated lazily, so each member is evaluated once,
				// inside ToArray, for the one branch that matches. Date and DateTime both produce
				// DateTime[].
				if(memberValueFieldInfo.DataType.IsString)
				{
					return values.Select(ImplicitCaster.Convert<string>).ToArray();  //string[]
				}
				if(memberValueFieldInfo.DataType.IsBoolean)
				{
					return values.Select(ImplicitCaster.Convert<bool>).ToArray();  //bool[]
				}
				if(memberValueFieldInfo.DataType.IsDateTime || memberValueFieldInfo.DataType.IsDate)
				{
					return values.Select(ImplicitCaster.Convert<System.DateTime>).ToArray();  //DateTime[]
				}
				if(memberValueFieldInfo.DataType.IsDecimal)
				{
					return values.Select(ImplicitCaster.Convert<decimal>).ToArray();  //decimal[]
				}
				if(memberValueFieldInfo.DataType.IsInteger)
				{
					return values.Select(ImplicitCaster.Convert<long>).ToArray();  //long[]
				}

				// A primitive element type outside these five cases yields null rather than an
				// array.
				return null;
			}
			else
			{
				if(collection.BoundValue != null)
				{
					return collection.BoundValue.Value;
				}
				return null;
			}
		}

		/// <summary>
		/// Builds one block with four parts in order: argument variable assignments, the
		/// instrumented call with its optional return write, output-argument writes, and refreshes.
		/// The block's value is TrueExpression. Reflection overload choice depends on the variable
		/// types picked for each argument, so changing that selection changes which .NET method is
		/// bound.
		/// </summary>
		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var actionInfo = (IExecuteMethodActionInfo)targetInfo;
			var methodInfo = actionInfo.FunctionInfo;
			// Any method info that is not an external method is treated as a UDF and later cast to
			// IUdfInfo, which throws if it is neither.
			var isUdfInvocation = !(methodInfo is IExternalMethodInfo);

			// Only for external methods, a StateContainer or StateCollection argument is replaced
			// by a runtime call returning its bound value. The .NET method then gets a plain
			// value, while a UDF keeps the state objects.
			Func<IEvalInfo, IParameterInfo, FunctionCompileContext, int, Expression> evalParameterTypeTreeBuilder = (argInfo, parmInfo, cc, index) =>
			{
				var argExpr = ExpressionBuilder.BuildFunctionArgument(cc, argInfo);
				if(!isUdfInvocation && argInfo.ResultDataType.IsContainer && argExpr.Type == typeof(StateContainer))
				{
					argExpr = Expressions.GetBoundValueFromContainer(argExpr);
				}
				else if(!isUdfInvocation && argInfo.ResultDataType is ICollectionInfo && argExpr.Type == typeof(StateCollection))
				{
					argExpr = Expressions.GetBoundValueFromCollection(cc, argExpr);
				}
				return argExpr;
			};

			// callParameters holds the block's statements in execution order.
			// valueWriteExpressions are held back until after the call, so output targets receive
			// values the method may have changed. parameterExpressions are both the block's
			// variables and the call's arguments.
			List<Expression> callParameters = new List<Expression>();
			List<Expression> valueWriteExpressions = new List<Expression>();
			List<ParameterExpression> parameterExpressions = new List<ParameterExpression>();

			// The loop count comes from the method's parameters, but the values come from
			// actionInfo.Arguments by position. ElementAt throws if fewer arguments than
			// parameters are configured.
			for(var i = 0; i < methodInfo.Parameters.Count; i++)
			{
				var argument = actionInfo.Arguments.ElementAt(i);
				var functionParm = argument.ParameterInfo;

				var evalExpression = ExpressionBuilder.InstrumentFunctionArgument(compileContext, argument.InputValueEval, i,
						evalParameterTypeTreeBuilder(argument.InputValueEval, functionParm, compileContext, i));

				Type paramType;

				// UDF container and collection arguments stay as state objects. Value lists use
				// ValueListDataContainer. Any other argument uses the CLR type resolved from
				// "FullTypeName, AssemblyName".
				if(isUdfInvocation && argument.InputValueEval.ResultDataType.IsContainer)
				{
					paramType = typeof(StateContainer);
				}
				else if(isUdfInvocation && argument.InputValueEval.ResultDataType is ICollectionInfo)
				{
					paramType = typeof(StateCollection);
				}
				else if(((DataTypeInfo)functionParm.ParameterType).IsValueList)
				{
					paramType = typeof(ValueListDataContainer);
				}
				else
				{
					paramType = TypeUtils.GetType(string.Format("{0}, {1}", functionParm.ParameterCLRType.FullTypeName, functionParm.ParameterCLRType.AssemblyName));
				}

				var paramVar = Expression.Variable(paramType, functionParm.ParameterName);
				parameterExpressions.Add(paramVar);

				// The evaluated argument is cast to the variable's type and stored before the
				// call, so the call and any later output write read the same variable.
				var paramAssignExpr = Expression.Assign(paramVar, evalExpression.EnsureCastTo(paramType));
				callParameters.Add(paramAssignExpr);

				if(argument.EvalToOutputValueTarget != null)
				{
					Expression expressionToSet = paramVar;

					//if boundValues are being passed and set back to fields - need to create a container for it
					if(argument.InputValueEval.ResultDataType.IsContainer)
					{
						expressionToSet = CreateContainerFunction.MakeTree(compileContext, (IContainerInfo)argument.InputValueEval.ResultDataType, paramVar, flagAsNewContainerOnDependencyScope: false);
					}

					valueWriteExpressions.Add(ProcessOutputValue(argument.EvalToOutputValueTarget, argument.InputValueEval.ResultDataType is ICollectionInfo, expressionToSet, compileContext));
				}
			}

			Expression callExpr;

			if(!isUdfInvocation)
			{
				var extMethod = (IExternalMethodInfo)methodInfo;
				// The type is resolved by assembly-qualified name, and a type that cannot be
				// loaded stops compilation with an engine exception.
				var typeName = string.Format("{0}, {1}", extMethod.ExternalClassInfo.FullName, extMethod.ExternalClassInfo.ExternalAssemblyInfo.AssemblyName);
				var targetType = TypeUtils.GetType(typeName);

				if(targetType == null) throw EngineExceptionFactory.UnableToLoadTargetType(typeName);

				// instantiate the container
				if(actionInfo.InstanceContainerEval != null)
				{
					// the container holds the value of the type being invoked, so get it
					var instanceExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.InstanceContainerEval);
					// The instance is the value inside the instance container's bound delegate
					// state, cast to the target type.
					var contextExpr = DelegateStateValue.Expressions.Value(StateContainer.Expressions.BoundValue(instanceExpr))
						.EnsureCastTo(targetType);

					// get the best match for the instance method
					var callMethod = TypeUtils.SelectBestMethodMatch(
						parameterExpressions.Select(arg => arg.Type).ToArray(),
						targetType.GetMethods().Where(m => m.Name == methodInfo.Name && !m.IsStatic).ToArray());

					if(callMethod == null)
					{
						throw EngineExceptionFactory.NoInstanceMethodMatchForConfiguredArgumentTypes(methodInfo.Name);
					}
					callExpr = TypeUtils.CallMethod(callMethod, contextExpr, parameterExpressions.Cast<Expression>().ToArray());
				}
				else
				{
					// get the best match for the static method
					var callMethod = TypeUtils.SelectBestMethodMatch(
						parameterExpressions.Select(arg => arg.Type).ToArray(),
						targetType.GetMethods().Where(m => m.Name == methodInfo.Name && m.IsStatic).ToArray());

					if(callMethod == null)
					{
						throw EngineExceptionFactory.NoStaticMethodMatchForConfiguredArgumentTypes(methodInfo.Name);
					}
					var paramExpressionArray = parameterExpressions.ToArray<Expression>();
					callExpr = TypeUtils.CallMethod(callMethod, null, paramExpressionArray);
				}

				// The instrumentation calls run before the call. A block's value is its last
				// expression, so the call's result still flows on. The alias is recorded only when
				// it differs from the method name.
				callExpr = Expression.Block(
						ExpressionBuilder.InstrumentFunctionArgument(compileContext, actionInfo, LogicInfoArgument.SourceLibraryNameInExternalMethodAction, Expression.Constant(actionInfo.SourceLibraryName)),
						ExpressionBuilder.InstrumentFunctionArgument(compileContext, extMethod, LogicInfoArgument.SourceLibraryTypeInExternalMethodAction, Expression.Constant("Function Library")),

						extMethod.Name == extMethod.MethodAlias ?
								ExpressionBuilder.InstrumentFunctionArgument(compileContext, extMethod, LogicInfoArgument.ExternalMethodNameInExternalMethodAction, Expression.Constant(extMethod.Name)) :
								Expression.Block(
										ExpressionBuilder.InstrumentFunctionArgument(compileContext, extMethod, LogicInfoArgument.ExternalMethodNameInExternalMethodAction, Expression.Constant(extMethod.Name)),
										ExpressionBuilder.InstrumentFunctionArgument(compileContext, extMethod, LogicInfoArgument.ExternalMethodAliasInExternalMethodAction, Expression.Constant(extMethod.MethodAlias))
								),

					ExpressionBuilder.InstrumentFunctionArgument(compileContext, extMethod, LogicInfoArgument.IsStaticInExternalMethodAction, Expression.Constant(extMethod.IsStatic)),

					callExpr);

			}
			else
			{
				// UDF arguments are boxed into an object array, and the UDF runs against the
				// element at the action's ordinal in the current context.
				var udfMethod = (IUdfInfo)methodInfo;
				var udfArgsExpr = Expression.NewArrayInit(typeof(object),
					parameterExpressions.Select(argExpr => argExpr.EnsureObjectResult()));
				var udfContextExpr = StateContainer.Expressions.GetElement(compileContext.ContextExpr, actionInfo.ElementOrdinal);

				callExpr = UdfInvokeFunction.Expressions.InvokeUdf(compileContext, udfMethod, udfContextExpr, udfArgsExpr);
				callExpr = Expression.Block(
					ExpressionBuilder.InstrumentFunctionArgument(compileContext, actionInfo, LogicInfoArgument.SourceLibraryNameInExternalMethodAction, Expression.Constant(actionInfo.SourceLibraryName)),
					ExpressionBuilder.InstrumentFunctionArgument(compileContext, udfMethod, LogicInfoArgument.SourceLibraryTypeInExternalMethodAction, Expression.Constant("UDF Library")),
					ExpressionBuilder.InstrumentFunctionArgument(compileContext, udfMethod, LogicInfoArgument.ExternalMethodNameInExternalMethodAction, Expression.Constant(udfMethod.Name)),
					callExpr);
			}

			// The result is written only when the method returns a value and a result target is
			// configured; otherwise the call runs and its result is dropped. An external container
			// result is wrapped in a new container, a non-collection result is cast to its CLR
			// type, and a collection result is passed as is.
			if(methodInfo.HasReturnValue && actionInfo.EvalToResultTarget != null)
			{
				if(methodInfo.ReturnType.IsContainer && !isUdfInvocation)
				{
					callExpr = CreateContainerFunction.MakeTree(compileContext, (IContainerInfo)methodInfo.ReturnType, callExpr, flagAsNewContainerOnDependencyScope: false);
				}
				else if(!(methodInfo.ReturnType is ICollectionInfo))
				{
					callExpr = callExpr.EnsureCastTo(TypeUtils.ToCLRType(methodInfo.ReturnType, true));
				}

				callParameters.Add(ProcessOutputValue(actionInfo.EvalToResultTarget, methodInfo.ReturnType is ICollectionInfo, callExpr, compileContext));
			}
			else
			{
				// not out or return value.
				callParameters.Add(callExpr);
			}

			// Output-argument writes follow the call and its return write, so they see values the
			// method changed.
			callParameters.AddRange(valueWriteExpressions);

			// Refreshes are added after all writes so that refreshed state reflects them.
			if(actionInfo.ValueRefreshEvalInfos != null)
			{
				callParameters.AddRange(MakeRuleWriteInfoExpressions(
					compileContext,
					actionInfo.ValueRefreshEvalInfos,
					actionInfo.Arguments.Count,
					(idx) => actionInfo.Arguments.ElementAt(idx).InputValueEval,
					methodInfo.Name));
			}
			callParameters.Add(TrueExpression);

			// Scoping the argument variables to this block keeps them local to one execution of
			// the action.
			var callBlockExpr = Expression.Block(parameterExpressions.ToArray(), callParameters);
			return ExpressionBuilder.InstrumentExternalCall(compileContext, methodInfo, callBlockExpr);
		}

		/// <summary>
		/// Writes a value to the target evaluation. Collections use the collection setter directly.
		/// Other values are cast to the target's CLR type and held in a temporary so the setter
		/// receives a typed variable.
		/// </summary>
		private static Expression ProcessOutputValue(IEvalInfo targetEval, bool isCollection, Expression valueExpr, FunctionCompileContext compileContext)
		{
			var targetAssignExpr = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, targetEval);
			if(isCollection)
			{
				return SetValueEvalFunction.Expressions.SetValueAndExecuteForCollection(compileContext, targetAssignExpr, valueExpr);
			}
			else
			{
				var collectionClrType = TypeUtils.ToCLRType(targetEval.ResultDataType, true);
				var callResultsVarExpr = Expression.Variable(collectionClrType);
				var calcResultExpr = Expression.Assign(callResultsVarExpr, valueExpr.EnsureCastTo(collectionClrType));
				var setResultExpr = SetValueEvalFunction.Expressions.SetValueAndExecute(compileContext, targetAssignExpr, callResultsVarExpr, collectionClrType);

				return Expression.Block(
					new[] { callResultsVarExpr },
					new Expression[] { calcResultExpr, setResultExpr });
			}
		}

		/// <summary>
		/// A lazy iterator, so its expressions are built when the caller enumerates it. It first
		/// emits an optional log message. Each refresh info that targets an external value becomes
		/// a refresh of one element, recursive or not by its flag. Any other kind of refresh info
		/// becomes a refresh of all state.
		/// </summary>
		public static IEnumerable<Expression> MakeRuleWriteInfoExpressions(
			FunctionCompileContext compileContext,
			IEnumerable<IEvalInfo> refreshInfos,
			int argumentCount,
			System.Func<int, IEvalInfo> getArgumentInfo,
			string methodName)
		{
			if(compileContext.ShouldInstrument_StateRefreshMessage)
			{
				yield return RuleEngine.Expressions.Log_TextFeedbackMessage(compileContext, string.Format(CommonMessages.SDKLogMessageStateRefreshed, methodName));
			}

			foreach(var refreshInfo in refreshInfos)
			{
				if(refreshInfo is IRefreshExternalValueEvalInfo info)
				{
					Expression eval;

					if(info.SwitchContextToArgument)
					{
						// The index selects one of the action's arguments. The refresh target is
						// then evaluated with that argument as its context instead of the current
						// context.
						var argExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, getArgumentInfo(info.SwitchContextToArgumentIndex));
						eval = ExpressionBuilder.BuildFunctionArgumentWithNewContext(compileContext, info.RefreshTargetEvalInfo, argExpr);
					}
					else
					{
						eval = ExpressionBuilder.BuildFunctionArgument(compileContext, info.RefreshTargetEvalInfo);
					}

					yield return StateRefresh.Expressions.RefreshElement(compileContext, eval, info.RefreshTargetRecursivly);
				}
				else
				{
					yield return StateRefresh.Expressions.RefreshAllState(compileContext);
				}
			}
		}

		/// <summary>
		/// Caches the MethodInfo of the two static helpers once, in the static constructor, so
		/// compiled trees can call them.
		/// </summary>
		public static class Expressions
		{
			private static readonly System.Reflection.MethodInfo
			_getGetContainerBoundValueMethodInfo = null;
			private static readonly System.Reflection.MethodInfo
			_getGetCollectionBoundValueMethodInfo = null;

			static Expressions()
			{
				// Taking Method from a typed delegate binds each field to the exact helper
				// overload, checked at compile time.
				_getGetContainerBoundValueMethodInfo = new System.Func<StateContainer, object>(
					GetContainerBoundValue).Method;
				_getGetCollectionBoundValueMethodInfo = new System.Func<StateCollection, DependencyScope, long, IValueStack, object>(
					GetCollectionBoundValue).Method;
			}

			public static Expression GetBoundValueFromContainer(Expression container)
			{
				return ExpressionFactory.Call(_getGetContainerBoundValueMethodInfo, container); 
			}

			public static Expression GetBoundValueFromCollection(FunctionCompileContext compileContext, Expression collection)
			{
				// Passes the scope, frame id and value stack from the compile context, so member
				// values are evaluated against the current runtime frame.
				return ExpressionFactory.Call(_getGetCollectionBoundValueMethodInfo, collection, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr); 
			}
		}
	}
}
