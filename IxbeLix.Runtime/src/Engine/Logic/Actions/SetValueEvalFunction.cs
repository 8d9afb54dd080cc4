/*
 * Compiles a set-value eval. The target is resolved as an assignment target and viewed as
 * IStateElement. Collection targets are routed to ExecuteForCollection at run time, and all other
 * targets become a typed store through SetValueAndExecute. ExecuteForCollection turns the incoming
 * value into an object array and resets the collection to that length in a no-dependency scope. It
 * then loads the array in that same scope and finally runs auto rule sets in the caller's scope.
 * The nested Expressions class caches the MethodInfos these calls need and also exposes
 * InitializeForCollection as an expression.
 */
using System;
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	/// <summary>
	/// Represents an eval that sets the value of an element and returns the new value.
	/// </summary>
	internal class SetValueEvalFunction : Function
	{
		#region Fields

		private static readonly Guid FunctionId = FunctionIds.SetValueEvalFunction;

		#endregion

		#region Public Properties
		public override Guid Id
		{
			get { return FunctionId; }
		}
		#endregion

		#region Public Methods
		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var evalInfo = (ISetValueEvalInfo) targetInfo;

			var targetElementExprType = Expression.Convert(
				ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(
					compileContext,
					evalInfo.TargetEvalInfo,
					LogicInfoArgument.Target),
				typeof (IStateElement));

			var valueExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, evalInfo.ValueEvalInfo, LogicInfoArgument.Value);

			// Only the target's declared data type picks the path. A collection target sends the
			// uncast value to the runtime method, because the element type of the items is not
			// known here.
			if (evalInfo.TargetEvalInfo.ResultDataType.IsCollection)
			{
				return Expressions.SetValueAndExecuteForCollection(compileContext, targetElementExprType, valueExpr);
			}

			return Expressions.SetValueAndExecute(compileContext, targetElementExprType, valueExpr, TypeUtils.ToCLRType(evalInfo.TargetEvalInfo.ResultDataType, true));
		}

		/// <summary>
		/// A null incoming value clears the collection to zero members, and a value that is not
		/// IEnumerable throws. A string is IEnumerable, so "abc" would become three char members.
		/// </summary>
		public static void ExecuteForCollection(IStateElement collectionElement, object incomingValue, DependencyScope scope, long frameId, IValueStack stack)
		{
			object[] resultValues;
			if (incomingValue == null)
			{
				resultValues = new object[0];
			}
			else
			{
				var enumerable = incomingValue as IEnumerable;
				if (enumerable != null)
				{
					// The sequence is enumerated exactly once into an array, and both the reset
					// and the load work from that snapshot. For example, a List of three
					// containers becomes an object[3].
					resultValues = enumerable.Cast<object>().ToArray();
				}
				else
				{
					throw EngineExceptionFactory.CannotAssignValueToCollection(incomingValue.GetType().FullName, ((CollectionElement) collectionElement).ElementInfo.Name);

				}
			}

			// The reset and the load go through the no-deps scope. The original scope is kept for
			// the final ExecuteAutoRuleSets call, which runs against the freshly loaded collection
			// value.
			var noDepsScope = scope.CreateNoDepsScope();

			// Wipe out any existing collection state and event history
			InitializeForCollection(collectionElement, resultValues, true, noDepsScope, frameId, stack);

			// Set the collection to the new value without tracking dependencies.
			var collection = (CollectionElement)collectionElement;
			collection.SetValueFromExternalResult(resultValues, noDepsScope, frameId, stack);

			// Now execute, if there are any state-level rule sets
			RuleEngine.ExecuteAutoRuleSets(collection.GetCachedValue(), scope, frameId, stack);
		}

		/// <summary>
		/// Counts the incoming items and re-initializes the collection to that size, keeping
		/// existing members unless clearExistingMembers is true. The return value is read back from
		/// the element, not taken from the local count. For example, three items with
		/// clearExistingMembers true call InitializeValue(3, false, ...) and then return the
		/// element's resulting count.
		/// </summary>
		public static int InitializeForCollection(IStateElement collectionElement, object incomingValue, bool clearExistingMembers, DependencyScope scope, long frameId, IValueStack stack)
		{
			int resultValuesCount;
			if (incomingValue == null)
			{
				resultValuesCount = 0;
			}
			else
			{
				var enumerable = incomingValue as IEnumerable;
				if (enumerable != null)
				{
					// When called from ExecuteForCollection the value is already an object array.
					// Cast<object> then passes it through as it is, and Count() reads its length
					// without a second walk.
					resultValuesCount = enumerable.Cast<object>().Count();
				}
				else
				{
					throw EngineExceptionFactory.CannotAssignValueToCollection(incomingValue.GetType().FullName, ((CollectionElement) collectionElement).ElementInfo.Name);
				}
			}

			// Initialize the collection with the (new) count - and don't initialize to default because we might be getting a Set Collection Member.
			((CollectionElement) collectionElement).InitializeValue(resultValuesCount, !clearExistingMembers, scope, frameId);

			return ((CollectionElement)collectionElement).GetTypedValue(scope, frameId, stack).Count;
		}
		#endregion
		public static class Expressions
		{
			private static readonly MethodInfo _executeForCollectionMethodInfo;
			private static readonly MethodInfo _initializeForCollectionMethodInfo;

			static Expressions()
			{
				// The typed delegates pin the exact overloads, so their Method properties give the
				// MethodInfos used to build call expressions later.
				Action<IStateElement, object, DependencyScope, long, IValueStack> executeForCollectionDelegate = ExecuteForCollection;
				_executeForCollectionMethodInfo = executeForCollectionDelegate.Method;

				Func<IStateElement, object, bool, DependencyScope, long, IValueStack, int> initializeForCollectionDelegate = InitializeForCollection;
				_initializeForCollectionMethodInfo = initializeForCollectionDelegate.Method;
			}

			public static Expression SetValueAndExecute(FunctionCompileContext compileContext, Expression targetElement, Expression value, Type type)
			{
				// In the StateContainer case the target and value are stored in locals so each is
				// evaluated once. The store happens first, and the container auto rule sets run
				// afterwards only for a non-null value.
				if (type == typeof(StateContainer))
				{
					var targetElementVar = Expression.Variable(targetElement.Type);

					var valueVar = Expression.Variable(typeof(StateContainer));

					var typedTargetElement = Expression.Convert(targetElementVar, typeof(IStateElement<>).MakeGenericType(type));

					var typedValue = value.EnsureCastTo(type);


					var list = new System.Collections.Generic.List<Expression>();
					list.Add(Expression.Assign(targetElementVar, targetElement));
					list.Add(Expression.Assign(valueVar, typedValue));
					list.Add(StateElementExpressions.SetTypedValue(compileContext, typedTargetElement, valueVar));

					var rule = RuleEngine.Expressions.ExecuteNewContainerAutoRuleSets(compileContext, targetElementVar, valueVar);

					// Expression.Empty is the else branch, so a null container skips the rule sets
					// and only the store takes effect.
					var condition = Expression.Condition(
						Expression.Not(ExpressionFactory.IsNull(valueVar)), rule, Expression.Empty());

					list.Add(condition);

					return Expression.Block(new[] { targetElementVar, valueVar }, list);
				}

				// For any other type the element is converted to IStateElement of that type and
				// the value is cast to match. No rule step is added.
				var typedTargetElement2 = Expression.Convert(targetElement, typeof(IStateElement<>).MakeGenericType(type));

				var typedValue2 = value.EnsureCastTo(type);

				return StateElementExpressions.SetTypedValue(compileContext, typedTargetElement2, typedValue2);
			}

			public static Expression SetValueAndExecuteForCollection(FunctionCompileContext compileContext, Expression targetCollectionElement, Expression value)
			{
				// The value is passed through EnsureObjectResult so that it fits
				// ExecuteForCollection's object parameter whatever its static type is.
				return ExpressionFactory.Call(
					_executeForCollectionMethodInfo,
					targetCollectionElement,
					BindingUtils.EnsureObjectResult(value),
					compileContext.ScopeExpr,
					compileContext.FrameIdExpr,
					compileContext.ValueStackExpr);
			}

			/// <summary>
			/// Unlike the other builders, the scope is supplied by the caller rather than taken
			/// from compileContext.ScopeExpr. clearExistingMembers is fixed as a constant.
			/// </summary>
			public static Expression InitializeForCollectionExpression(FunctionCompileContext compileContext, Expression targetCollectionElement, Expression value, bool clearExistingMembers, Expression scope)
			{
				return ExpressionFactory.Call(
					_initializeForCollectionMethodInfo,
					targetCollectionElement,
					value,
					Expression.Constant(clearExistingMembers),
					scope,
					compileContext.FrameIdExpr,
					compileContext.ValueStackExpr);
			}
		}
	}
}
