using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.State;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.UDFs
{
	/// <summary>
	/// Compiles a call to a user-defined script function and adapts the result to its declared
	/// type.
	/// </summary>
	internal sealed class UdfInvokeFunction : Function
	{
		public static readonly Guid FunctionId = FunctionIds.InvokeUdfFunction;

		public static class Expressions
		{
			static readonly MethodInfo _getInvokeMethodInfo;

			static Expressions()
			{
				// Binds Invoke through a typed delegate so the MethodInfo matches its exact
				// signature.
				var dummy = new Func<IUdfInfo, IStateElement, object[], DependencyScope, long, IValueStack, object>(Invoke);
				_getInvokeMethodInfo = dummy.Method;
			}

			public static Expression InvokeUdf(
				FunctionCompileContext compileContext,
				IUdfInfo udfInfo,
				Expression contextElement,
				Expression args)
			{
				return ExpressionFactory.Call(
					_getInvokeMethodInfo, 
					compileContext.RegisterConstant(udfInfo), // UDF info
					contextElement, // Calc field or rule calling the function
					args, // rest of the arguments passed to the function
					compileContext.ScopeExpr, // the scope from which this function is executing
					compileContext.FrameIdExpr, // the current frame the function is executing within
					compileContext.ValueStackExpr // the current value stack
					);
			}
		}

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var info = (IUdfFunctionEvalInfo) targetInfo;

			// Arguments are boxed into an object array to match the Invoke signature.
			var args = Expression.NewArrayInit(typeof(object), GetUdfParametersExpressions(compileContext, info));

			// The calling element is the calc field when one is set, otherwise the rule.
			var contextElementExpression = compileContext.MakeUdfEvalContextScope(cc => StateContainer.Expressions.GetElement(cc.ContextExpr, 
				info.ContextCalcField == null ? info.ContextRule.ElementOrdinal : info.ContextCalcField.ElementOrdinal));

			// Invoke the target udf
			var invokeUdfExpression = UdfInvokeFunction.Expressions.InvokeUdf(
				compileContext,
				info.Udf,
				contextElementExpression, // This is the calcfield or rule calling the function
				args
				);

			Expression expression;
			// Container results return straight away and skip external-call instrumentation.
			if(info.ResultDataType.IsContainer)
			{
				// Holds the result so the invocation runs once, for both the type test and the
				// chosen branch.
				var resultObjectVariable = Expression.Variable(invokeUdfExpression.Type);

				// If the result of the function is a state container it can only be a container definition for a 
				// collection or a structure.  In this case, just return the result expression as it is known it will
				// already be a state container based on the corresponding library function.

				// Otherwise CreateContainerFunction is used to create an empty container/collection instance
				// of just the defined structure/collection that has been assigned to the function as its return
				// data type so that the caller receives a conforming model.
				var resultObjectContainer = Expression.Condition(
					Expression.TypeIs(resultObjectVariable, typeof(StateContainer)),
					resultObjectVariable.EnsureCastTo(info.ResultDataType.ToCLRType(true)),
					CreateContainerFunction.MakeTree(compileContext, (IContainerInfo)info.ResultDataType, invokeUdfExpression, flagAsNewContainerOnDependencyScope: false));

				return Expression.Block(new[] { resultObjectVariable }, Expression.Assign(resultObjectVariable, invokeUdfExpression), resultObjectContainer);
			}
			else
			{
				expression = invokeUdfExpression.EnsureCastTo(info.ResultDataType.ToCLRType(true));
			}

			// We need to instrument the external call...
			return ExpressionBuilder.InstrumentExternalCall(compileContext, info.Udf, expression);
		}

		private static IEnumerable<Expression> GetUdfParametersExpressions(FunctionCompileContext compileContext, IUdfFunctionEvalInfo info)
		{
			// Because we don't have access to the udf's parameter definitions from
			// a udf evalinfo, they may only be accessed via the referenced udf info. 

			for(var i = 0; i < info.Arguments.Count; i++)
			{
				// Parameters are matched to arguments by position; fewer parameters than arguments
				// throws an index error.
				var parameterInfo = info.Udf.Parameters.ToArray()[i];

				// Pass the arguments any containers as they are without unwrapping them.
				// Because valuelist arguments need to be exposed to the underlying scripting API as a special ValueListDataContainer concrete type
				// and we are unable to rely on inherent CLR type inference for these at the level of the underlying C# language, two
				// calls to EnsureObjectResult() are required, when the evalinfo argument is primitive and the parameter type is define as valueList.
				if(info.Arguments[i].ResultDataType.IsPrimitive)
				{
					// Primitive arguments are cast to the parameter's declared CLR type, or to
					// ValueListDataContainer for value lists, before boxing.
					Type destinationParameterType;
					if(((DataTypeInfo)parameterInfo.ParameterType).IsValueList)
					{
						destinationParameterType = typeof(ValueListDataContainer);
					}
					else
					{
						// The type is resolved by its assembly-qualified name built from the
						// parameter's metadata.
						destinationParameterType = TypeUtils.GetType(string.Format("{0}, {1}", parameterInfo.ParameterCLRType.FullTypeName, parameterInfo.ParameterCLRType.AssemblyName));
					}
					yield return ExpressionBuilder.BuildFunctionArgument(compileContext, info.Arguments[i])
						.EnsureCastTo(destinationParameterType).EnsureObjectResult();
				}
				else
				{
					yield return ExpressionBuilder.BuildFunctionArgument(compileContext, info.Arguments[i]).EnsureObjectResult();
				}
			}
		}

		// This method must remain public and is referenced by its exact name within dependency trees - DependencyScope.DependencyScopeOverrides.
		// Where interface changes would benefit public/private access, it will be necessary to reconfigure the structure of dependency trees to refer to a new
		// overloaded version of Invoke(), specifically to aid in codegen-based and expression-tree rule evaluation.
		public static Object Invoke(IUdfInfo udfInfo, IStateElement contextReference, object[] arguments, DependencyScope scope, long frameId, IValueStack stack)
		{
			// Looks up the script executor for the function's library from the delegate cache,
			// then runs the function by name.
			return scope.Engine.DelegateCache.GetScriptExecutor(udfInfo.Library, scope.Engine.SessionState, scope.Engine.Arguments).Execute(udfInfo.Name, arguments, contextReference, scope, frameId, stack);
		}
	}
}
