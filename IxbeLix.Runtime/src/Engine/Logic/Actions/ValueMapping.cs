using System;
using System.Collections;
using System.Reflection;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	internal abstract class ValueMapping
	{

		#region Static Helper Methods

		private static class Expressions
		{

			#region Private/Protected Properties

			private static readonly MethodInfo _addNewMemberMethodInfo;
			private static readonly MethodInfo _makeArrayMethodInfo;

			#endregion Private/Protected Properties

			#region Public Properties

			#endregion Public Properties

			#region Static Constructors

			static Expressions()
			{
				Action<object, int, object> addNewMember = AddNewCollectionMember;
				Func<int, object[]> makeArray = ValueMapping.MakeArray<object>;
				// The lambdas only capture the generic methods. GetGenericMethodDefinition lets
				// each call site close them over the member type it needs.
				_addNewMemberMethodInfo = addNewMember.Method.GetGenericMethodDefinition();
				_makeArrayMethodInfo = makeArray.Method.GetGenericMethodDefinition();
			}

			#endregion Static Constructors

			#region Public Methods

			public static Expression AddNewMember(Expression collection, Expression oneBasedIndex,
				Expression newMember)
			{
				return ExpressionFactory.Call(
					_addNewMemberMethodInfo.MakeGenericMethod(newMember.Type), BindingUtils.EnsureObjectResult(collection),
					oneBasedIndex, newMember);
			}

			public static Expression MakeArray(Expression capacity, Type memberType)
			{
				return ExpressionFactory.Call(_makeArrayMethodInfo.MakeGenericMethod(memberType), capacity);
			}

			#endregion Public Methods

			#region Private/Protected Methods

			#endregion Private/Protected Methods

			#region Public Events

			#endregion Public Events
		}

		#endregion

		#region Private/Protected Properties

		protected IValueMappingInfo MappingInfo { get; set; }

		#endregion Private/Protected Properties

		#region Public Properties

		#endregion Public Properties

		#region Constructors

		#endregion Constructors

		#region Public Methods

		public abstract bool IsCollection();
		public abstract bool IsPrimitiveCollection();
		public abstract bool IsContainer();
		public abstract bool IsPrimitive();
		public abstract bool IsNull();

		protected abstract bool AppendToCollection { get; }

		// These methods are used only when mapping an in-memory representation of an external value to IxbeLix

		protected abstract string GetExternalValueDescription();
		protected abstract Type GetExternalMemberType(Type externalObjectType);
		protected abstract Func<Expression, Expression> GetExternalMemberAssignmentFactory(Expression externalObjectExpr);
		protected abstract Expression GetExternalMemberValueExpression(Expression externalObjectExpr);

		// These methods are used only when mapping an IxbeLix value to an in-memory representation of that value

		protected abstract string GetInternalValueDescription();
		protected abstract Expression GetInternalValueExpression(FunctionCompileContext compileContext);
		protected abstract Expression GetInternalValueAssignmentTargetExpression(FunctionCompileContext compileContext);
		protected abstract Expression MapToObject(Expression internalSourceExpr, Type externalType, FunctionCompileContext compileContext);

		// Common methods used by both directions

		protected abstract Expression MapFromObject(Expression externalSourceExpr, Expression internalTargetExpr,
			FunctionCompileContext compileContext);
		protected abstract IContainerInfo GetMemberDataType();

		private static Type GetGenericCollectionInterface(Type candidate)
		{
			// Returns null if the type implements ICollection<T> for none or for more than one T,
			// because the member type would then be ambiguous.
			var found = candidate.FindInterfaces((t, o) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof (ICollection<>), null);
			return found.Length == 1 ? found[0] : null;
		}

		protected Expression GetPrimitiveMemberValueExpression(Expression memberContainerExpr,
			FunctionCompileContext compileContext)
		{
			// The member data type must have exactly one field named "value", compared without
			// case. Single throws if there is none or more than one.
			var valueField = GetMemberDataType().Fields.Single(f => f.Name.ToLowerInvariant() == "value");
			return StateElementExpressions.GetValue(compileContext,
				StateContainer.Expressions.GetElement(memberContainerExpr, valueField.ElementOrdinal));
		}

		// Note: no OnValueChanging is needed here since this is for newly-created instances.
		// The old value will likely be null unless something else fiddled with things after
		//  the element was created.
		protected Expression GetPrimitiveMemberValueAssignmentExpression(Expression memberContainerExpr,
			Expression valueExpr, FunctionCompileContext compileContext)
		{
			var valueField = GetMemberDataType().Fields.Single(f => f.Name.ToLowerInvariant() == "value");
			var elementOrdinalExpr = StateContainer.Expressions.GetElement(memberContainerExpr, valueField.ElementOrdinal);
			return Expression.Block(StateElementExpressions.SetValue(compileContext, elementOrdinalExpr, valueExpr),
				RecordAssignmentDependencyOnTarget(elementOrdinalExpr, compileContext));
		}

		public static TElement[] MakeArray<TElement>(int length)
		{
			return new TElement[length];
		}

		public static void AddNewCollectionMember<TMember>(object collection, int oneBasedIndex, TMember member)
		{
			// Arrays are pre-sized by MakeArray, so the one-based index is shifted to zero-based
			// and written in place. For example, index 1 stores into slot 0 and index 3 into slot
			// 2. Lists ignore the index and append, so members must arrive in order 1, 2, 3 for
			// positions to line up.
			if (collection is Array)
			{
				((IList)collection)[oneBasedIndex - 1] = member;
			}
			else if (collection is IList)
			{
				((IList) collection).Add(member);
			}
			else
			{
				// Any target that is neither an array nor an IList fails here at run time, not
				// when the expression is compiled.
				throw new InvalidOperationException("Type '" + collection.GetType().FullName +
				                                    "' is not supported for web service inputs.");
			}
		}

		public Expression RecordAssignmentDependencyOnTarget(Expression targetExpr,
			FunctionCompileContext compileContext)
		{
			return StateElementExpressions.RegisterAssignmentFromExternalResult(compileContext, targetExpr);
		}

		public Expression MapInbound(Expression externalObjectExpr, FunctionCompileContext compileContext, bool mapChildValue)
		{
			return IsCollection()
				? MapInboundCollection(externalObjectExpr, compileContext, mapChildValue)
				: IsContainer()
					? MapInboundContainer(externalObjectExpr, compileContext, mapChildValue)
					: MapInboundPrimitive(externalObjectExpr, compileContext, mapChildValue);
		}

		private Expression MapInboundPrimitive(Expression externalObjectExpr, FunctionCompileContext compileContext, bool mapChildValue)
		{
			Expression body;
			
			// This first variable and assignment are replaced at once by the object-typed pair
			// below and are never placed in the block.
			var sourceObjectVar = Expression.Variable(externalObjectExpr.Type);
			Expression resultAssignment = Expression.Assign(sourceObjectVar, externalObjectExpr);
			
			sourceObjectVar = Expression.Variable(typeof(object));
			resultAssignment = Expression.Assign(sourceObjectVar, BindingUtils.EnsureObjectResult(externalObjectExpr));
			
			if(mapChildValue)
			{
				var externalObjectValueExpr = BindingUtils.EnsureObjectResult(GetExternalMemberValueExpression(externalObjectExpr));
				// When the external container is null, the member value is read as its default
				// rather than dereferenced.
				resultAssignment = Expression.Assign(sourceObjectVar,
					Expression.Condition(
						ExpressionFactory.IsNull(externalObjectExpr),
						Expression.Default(externalObjectValueExpr.Type),
						externalObjectValueExpr));
			}
			Expression internalValueAssignmentExpr = GetInternalValueAssignmentTargetExpression(compileContext);

			body = Expression.Block(StateElementExpressions.SetValue(compileContext,
					Expression.Convert(internalValueAssignmentExpr, typeof (IStateElement)), sourceObjectVar),
				RecordAssignmentDependencyOnTarget(internalValueAssignmentExpr, compileContext));

			body = Expression.Block(
				new[] {sourceObjectVar},
				resultAssignment,
				body);

			// The false flag marks this handler as inbound. MapOutbound passes true.
			return ValueMappingHelpers.MakeErrorHandler(false, body);
		}

		private Expression MapInboundContainer(Expression externalObjectExpr, FunctionCompileContext compileContext, bool mapChildValue)
		{
			// Retain the external type for use in the rest of the routine.
			var sourceObjectVar = Expression.Variable(externalObjectExpr.Type);
			Expression resultAssignment = Expression.Assign(sourceObjectVar, externalObjectExpr);

			// If midway through the expression chain, ensure we're operating on the value of the member/property, not its container
			// If the value expression is null, coalesce it to the type's default to avoid runtime failure
			// when the conditional expression is built.
			if (mapChildValue)
			{
				var externalObjectValueExpr = GetExternalMemberValueExpression(externalObjectExpr);
				sourceObjectVar = Expression.Variable(externalObjectValueExpr.Type);
				resultAssignment = Expression.Assign(sourceObjectVar,
					Expression.Condition(
						ExpressionFactory.IsNull(externalObjectExpr),
						Expression.Default(externalObjectValueExpr.Type),
						externalObjectValueExpr));
			}

			// Inline external argument
			// If the external argument is null, don't process the mapping. This prevents a NullReferenceException from occurring
			// if the value is used during subsequent logic steps. The map function will have already failed once if the value is null.
			var targetStateContainerVar = Expression.Variable(typeof(StateContainer));
			var targetStateContainerAssignment = Expression.Assign(targetStateContainerVar, GetInternalValueExpression(compileContext));

			// Set the variable corresponding the result
			var executeAutoRuleSets = RuleEngine.Expressions.ExecuteNewContainerAutoRuleSets(compileContext,
				GetInternalValueAssignmentTargetExpression(compileContext), targetStateContainerVar);
			Expression resultAssignmentValue = Expression.Block(
				MapFromObject(sourceObjectVar, targetStateContainerVar, compileContext),
				executeAutoRuleSets);

			var resultAssignmentValueOrNull = Expression.Condition(ExpressionFactory.IsNull(targetStateContainerVar),
				Expression.Empty(), StateContainer.Expressions.NullAllFieldValues(compileContext, targetStateContainerVar));
			// With no child mappings, a null source only clears the fields of an existing target
			// container. Otherwise the full map still runs, so MapFromObject must handle a null
			// source.
			resultAssignmentValue = (MappingInfo.ChildMappings.Count == 0)
				? Expression.Condition(ExpressionFactory.IsNull(sourceObjectVar),
					resultAssignmentValueOrNull, resultAssignmentValue)
				: resultAssignmentValue;
			var body = Expression.Block(
				new[] {targetStateContainerVar},
				targetStateContainerAssignment,
				resultAssignmentValue);

			// If the internal value eval's result type is a member or a container that is
			// wider than the external object...
			if (MappingInfo.InternalValueEval.ResultDataType.ValueClass == ValueClass.ComplexFieldContainer
				|| IsPartialMap())
			{
				// ...perform a full map. (If we don't do this, the internal element isn't
				// guaranteed to be populated with a value since, for example, object construction
				// logic may have populated only the fields known to exist at that time.)
				body = Expression.Block(
					new[] {sourceObjectVar},
					resultAssignment,
					body);
			}
			else
			{
				// ...else, preassign the internal element with a member container of the
				// exact type since we'll overwrite it wholesale.
				var setValueTarget = ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, MappingInfo.InternalValueEval,
					default(LogicInfoArgument));
				// A null source makes the target null through SetValueAndExecute, so the map body
				// and its auto rule sets are skipped.
				var createNewInternalValue = SetValueEvalFunction.Expressions.SetValueAndExecute(compileContext, setValueTarget,
					Expression.Constant(null, typeof (StateContainer)), typeof (StateContainer));
				var conditionedBody = Expression.IfThenElse(ExpressionFactory.IsNull(sourceObjectVar), createNewInternalValue, body);
				body = Expression.Block(
					new[] {sourceObjectVar},
					resultAssignment,
					conditionedBody);
			}

			return ValueMappingHelpers.MakeErrorHandler(false, body);
		}

		private bool IsPartialMap()
		{
			// A map is partial only when the child mappings cover fewer or more non-system fields
			// than the target has and AutoMap is off. For example, 5 fields with 3 mappings and
			// AutoMap off is partial, but the same counts with AutoMap on are not.
			return ((IContainerInfo)MappingInfo.InternalValueEval.ResultDataType).NonSystemFields.Count !=
			       MappingInfo.ChildMappings.Count && !MappingInfo.AutoMap;
		}

		private Expression MapInboundCollection(Expression externalObjectExpr, FunctionCompileContext compileContext, bool mapChildValue)
		{
			Expression body;

			var sourceObjectVar = Expression.Variable(externalObjectExpr.Type);
			Expression resultAssignment = Expression.Assign(sourceObjectVar, externalObjectExpr);

			// If midway through the expression chain, ensure we're operating on the value of the member/property, not its container
			// If the value expression is null, coalesce it to the type's default to avoid runtime failure
			// when the conditional expression is built.
			if (mapChildValue)
			{
				var externalObjectValueExpr = GetExternalMemberValueExpression(externalObjectExpr);
				sourceObjectVar = Expression.Variable(externalObjectValueExpr.Type);
				resultAssignment = Expression.Assign(sourceObjectVar,
					Expression.Condition(
						ExpressionFactory.IsNull(externalObjectExpr),
						Expression.Default(externalObjectValueExpr.Type),
						externalObjectValueExpr));
			}
			
			body = MapFromCollection(sourceObjectVar, compileContext);
			
			body = Expression.Block(
				new[] {sourceObjectVar},
				resultAssignment,
				body);

			return ValueMappingHelpers.MakeErrorHandler(false, body);
		}

		public Expression MapOutbound(Expression externalObjectExpr, FunctionCompileContext compileContext)
		{
			Expression body;
			var externalMemberType = GetExternalMemberType(externalObjectExpr.Type);
			var assignmentFactory = GetExternalMemberAssignmentFactory(externalObjectExpr);

			if (IsCollection())
			{
				var targetStateCollection = Expression.Convert(GetInternalValueExpression(compileContext), typeof(StateCollection));
				body = MapToCollection(targetStateCollection, externalMemberType, compileContext);
			}
			else if (IsContainer())
			{
				var sourceContainer = GetInternalValueExpression(compileContext).EnsureCastTo(typeof (StateContainer));
				body = MapToObject(sourceContainer, externalMemberType, compileContext);
			}
			else
			{
				// Primitive values are assigned as they are, cast to the external member type
				// below.
				body = GetInternalValueExpression(compileContext);
			}

			var assignmentTarget = assignmentFactory.Invoke(body.EnsureCastTo(externalMemberType));
			return ValueMappingHelpers.MakeErrorHandler(true, assignmentTarget);
		}

		/// <summary>
		///   Maps a collection of primitives or objects from external to IxbeLix format.
		/// </summary>
		/// <param name="externalCollectionExpr">Expression that evaluates to the externally-held collection or array.</param>
		/// <param name="compileContext">IxbeLix function compile context.</param>
		/// <returns>Expression that maps the external collection to the target IxbeLix collection.</returns>
		protected  Expression MapFromCollection(Expression externalCollectionExpr, FunctionCompileContext compileContext)
		{
			var bodyExpressions = new List<Expression>();

			var externalMemberType = TypeUtils.GetMemberType(externalCollectionExpr.Type);

			// SETUP

			// Unroll the source collection values into an array. This supports
			// a wider range of collection-valued types, such as IEnumerable.
			var sourceArrayVar = Expression.Variable(externalMemberType.MakeArrayType());
			var unrolledArrayOrNull = TypeUtils.Expressions.EnumerableToArray(externalCollectionExpr, externalMemberType);
			var emptyArray = Expression.NewArrayInit(externalMemberType, Array.Empty<Expression>());
			var externalCollectionExprIsNull = ExpressionFactory.IsNull(externalCollectionExpr);
			// A null external collection becomes an empty array, so the loop below runs zero times
			// instead of failing on a null array.
			bodyExpressions.Add(Expression.Condition(externalCollectionExprIsNull, Expression.Assign(sourceArrayVar, emptyArray), Expression.Assign(sourceArrayVar, unrolledArrayOrNull)));

			// Construct new collection var
			var stateCollectionAsElementVar = Expression.Variable(typeof(IStateElement));
			// We don't want this logic treated as a dependency, as the new collection is the result of all implicit data.
			bodyExpressions.Add(Expression.Assign(stateCollectionAsElementVar, compileContext.MakeScopeWithNoDependencyTracking(GetInternalValueAssignmentTargetExpression)));

			var collectionStartingIndexVar = Expression.Variable(typeof(int));
			var newProcedureDependencyScopeExpr = DependencyScope.Expressions.NewProcedureDependencyScope(compileContext.ScopeExpr);
			// The returned starting index is used only when AppendToCollection is true, as the
			// offset after which new members are added.
			bodyExpressions.Add(Expression.Assign(collectionStartingIndexVar,
				SetValueEvalFunction.Expressions.InitializeForCollectionExpression(compileContext,
					stateCollectionAsElementVar, sourceArrayVar, !AppendToCollection, newProcedureDependencyScopeExpr)));

			// Loop over set values, assigning each to the new collection we made.
			// Could be more optimal, many perf optimizations were stripped out since the
			//   nested logic makes it impractical. However, a few basic perf optimization
			//   opportunities are somewhat easily achieved:

			// One, construct the element for index 0, grab all the member container
			//   constructs from its elements and build a new set of container constructors
			//   for each member of the collection to be "mapped from."
			var currentIndex = Expression.Variable(typeof(int), "currentIndex");
			var currentSourceMember = Expression.Variable(externalMemberType, "currentSourceMember");
			bodyExpressions.Add(Expression.Assign(currentIndex, Int32Caster.Zero));

			// Two, dont bother declaring a new var and instead do an assignment each loop iteration. The
			//   new var is never used anywhere else as it is only used for creating the list value.
			var stateCollectionVar = Expression.Variable(typeof (StateCollection));
			bodyExpressions.Add(Expression.Assign(stateCollectionVar,
				StateElementExpressions.GetTypedValue(compileContext, newProcedureDependencyScopeExpr,
					Expression.Convert(stateCollectionAsElementVar, typeof(CollectionElement)), typeof(StateCollection))));
			// Replace mode clears existing object members before adding. Primitive collections
			// skip the clear here, since InitializeForCollectionExpression is told to replace, not
			// append.
			if (!AppendToCollection && !IsPrimitiveCollection())
			{
				bodyExpressions.Add(StateCollection.Expressions.Clear(compileContext, stateCollectionVar));
			}

			// My loop can really have three bodies:
			// First,
			//	Grab the current source member out.
			//	Grab the member at the current index on the target set value and assign it into the target container var
			//	Get the current member of the list to map from
			//	Add a 1 to the collection index. If AppendToCollection is false, make sure the current index is 0
			//	Assign the value into the target set value at the new index.
			var getSourceMemberExpr =
				Expression.Assign(currentSourceMember, Expression.ArrayIndex(sourceArrayVar, currentIndex));
			var targetStateContainer = Expression.Variable(typeof (StateContainer));
			// Collection positions are one-based. For example, when replacing, source index 0 goes
			// to position 1. When appending after 4 existing members, source index 0 goes to
			// position 5.
			Expression additive = Int32Caster.One;
			if (AppendToCollection)
				additive = Expression.Add(additive, collectionStartingIndexVar);
			var assignIndexExpr = Expression.Assign(targetStateContainer,
				StateCollection.Expressions.LogicalAdd(compileContext, stateCollectionVar, Expression.Add(currentIndex, additive)));
			// Second,
			//  With all members grabbed and ready to go, just dump them into the corresponding indexes
			//  of the container constructors (directly in the code since known ahead of time...
			Expression mapSourceMemberExpr;
				// For primitives, just grab the member "value" element and assign it directly into the target loop
				// statement. Extremely important perf tweak as to not have to recalc the member container every
				// loop in the case of primitives
			if (IsPrimitiveCollection() && (TypeUtils.IsPrimitiveConvertibleType(externalMemberType) ||
			                                TypeUtils.IsNullablePrimitiveConvertibleType(externalMemberType)))
			{
				var getValueExpr = GetPrimitiveMemberValueAssignmentExpression(targetStateContainer, currentSourceMember, compileContext);
				mapSourceMemberExpr = Expression.Block(new[] {targetStateContainer}, assignIndexExpr, getValueExpr);
			}
			else
			{
				mapSourceMemberExpr = MapFromObject(currentSourceMember, targetStateContainer, compileContext);
				mapSourceMemberExpr = Expression.Block(new[] {targetStateContainer}, assignIndexExpr, mapSourceMemberExpr);
			}

			// Third,
			//   Increment the current index
			var incrementIndex = Expression.Assign(currentIndex, Expression.Increment(currentIndex));

			// Four, combine these all together into one big loop!
			var indexLoopLabel = Expression.Label("enterLoop");
			bodyExpressions.Add(Expression.Label(indexLoopLabel));
			// This is a hand-built while loop: the Goto jumps back to the label until currentIndex
			// reaches the array length. The trailing Empty makes both branches void, so Condition
			// accepts them.
			bodyExpressions.Add(Expression.Condition(
				Expression.LessThan(currentIndex, Expression.ArrayLength(sourceArrayVar)),
				Expression.Block(getSourceMemberExpr, mapSourceMemberExpr,
					incrementIndex,
					Expression.Goto(indexLoopLabel), Expression.Empty()),
				Expression.Empty()));
			// Collection auto rule sets run once, after every member has been added, not per
			// member.
			bodyExpressions.Add(RuleEngine.Expressions.ExecuteCollectionAutoRuleSets(compileContext, stateCollectionVar));

			// All done here, kid. Fin.
			return Expression.Block(
				new[] {sourceArrayVar, stateCollectionAsElementVar, collectionStartingIndexVar, currentIndex, currentSourceMember, stateCollectionVar},
				bodyExpressions);
		}

		/// <summary>
		///   Maps an IxbeLix-format collection of primitives or objects to an external representation.
		///   All members of the target collection will be of the same type.
		/// </summary>
		/// <param name="sourceCollectionContainerExpr">Expression that evaluates to the IxbeLix collection being mapped from.</param>
		/// <param name="targetCollectionType">CLR type to produce as a result of the mapping.</param>
		/// <param name="compileContext">IxbeLix function compile context.</param>
		/// <returns>Expression that maps the IxbeLix-format collection to an external collection.</returns>
		protected Expression MapToCollection(Expression sourceCollectionContainerExpr, Type targetCollectionType, FunctionCompileContext compileContext)
		{
			// Number of elements in the collection to map
			var sourceMemberCountExpr = StateCollection.Expressions.Count(sourceCollectionContainerExpr);

			// Result variable
			var targetCollectionVar = Expression.Variable(targetCollectionType, "targetCollection");

			// Loop iteration management
			var collectionIndexVar = Expression.Variable(typeof (int), "currentIndex");
			var currentIxbeLixMemberVar = Expression.Variable(typeof (StateContainer), "currentMember");

			Type targetMemberType;
			Expression constructTargetCollectionExpr;

			// Construct the appropriate collection
			if (targetCollectionType.IsArray)
			{
				targetMemberType = targetCollectionType.GetElementType();
				// Arrays are sized from the source count up front, and AddNewCollectionMember
				// fills them by index. Other collection types start empty and grow by Add.
				constructTargetCollectionExpr = Expressions.MakeArray(sourceMemberCountExpr, targetMemberType);
			}
			else
			{
				// Get the interface that represents the collection.
				targetMemberType = GetGenericCollectionInterface(targetCollectionType).GetGenericArguments()[0];
				constructTargetCollectionExpr = Expression.New(targetCollectionType);
			}

			// Construct the building blocks
			var returnLoopStatementsExpr = new List<Expression>();
			returnLoopStatementsExpr.Add(Expression.Assign(targetCollectionVar, constructTargetCollectionExpr));
			// The source collection is read with one-based indexes, 1 through Count inclusive. The
			// same index is passed on to AddNewMember.
			returnLoopStatementsExpr.Add(Expression.Assign(collectionIndexVar, Int32Caster.One));
			var assignLoopConditionExpr = Expression.LessThanOrEqual(collectionIndexVar, sourceMemberCountExpr);
			var grabSourceMemberExpr = Expression.Assign(currentIxbeLixMemberVar, StateCollection.Expressions.GetMember(sourceCollectionContainerExpr, collectionIndexVar));
			var mappedMemberExpr = IsPrimitiveCollection() ?
				GetPrimitiveMemberValueExpression(currentIxbeLixMemberVar, compileContext).EnsureCastTo(targetMemberType) :
				MapToObject(currentIxbeLixMemberVar, targetMemberType, compileContext);

			var assignTargetMemberExpr = Expressions.AddNewMember(targetCollectionVar, collectionIndexVar, mappedMemberExpr);
			var incrementIndex = Expression.Assign(collectionIndexVar, Expression.Increment(collectionIndexVar));

			// Add a dance around the dinner table
			var indexLoopLabel = Expression.Label("enterLoop");
			returnLoopStatementsExpr.Add(Expression.Label(indexLoopLabel));
			returnLoopStatementsExpr.Add(Expression.Condition(assignLoopConditionExpr,
				Expression.Block(grabSourceMemberExpr, assignTargetMemberExpr,
					incrementIndex,
					Expression.Goto(indexLoopLabel), Expression.Empty()),
				Expression.Empty()));

			// All done here as well, my friend.
			returnLoopStatementsExpr.Add(targetCollectionVar);
			return Expression.Block(
				new[] {targetCollectionVar, collectionIndexVar, currentIxbeLixMemberVar},
				returnLoopStatementsExpr);
		}

		#endregion Public Methods

		#region Private/Protected Methods

		#endregion Private/Protected Methods

		#region Public Events

		#endregion Public Events
	}

	/// <summary>
	/// Collects the chain of mappings that failed, outermost last pushed, so the error can name the
	/// path to the failing value.
	/// </summary>
	public sealed class ValueMappingException : Exception
	{
		private readonly Stack<IValueMappingInfo> _mappings = new Stack<IValueMappingInfo>();

		internal ValueMappingException(IValueMappingInfo mapping, Exception inner) : base(inner.Message, inner)
		{
			AddMapping(mapping);
		}

		private ValueMappingException(Stack<IValueMappingInfo> mappings, Exception inner) : base(inner.Message, inner)
		{
			_mappings = mappings;
		}

		internal void AddMapping(IValueMappingInfo mapping)
		{
			// A null mapping is ignored, so callers can pass one along without checking.
			if (mapping != null)
			{
				_mappings.Push(mapping);
			}
		}

		internal EngineException ToEngineException()
		{
			var valueMappingException = this;
			// When the inner error is already an EngineException, mapping details are injected
			// into it instead of wrapping it again. Its own inner exception, if any, becomes the
			// cause recorded with the same mapping stack.
			if (InnerException is EngineException)
			{
				if (InnerException.InnerException != null)
				{
					valueMappingException = new ValueMappingException(_mappings, InnerException.InnerException);
				}

				return ((EngineException) InnerException).InjectValueMappingDetails(valueMappingException);
			}

			return new EngineException("An error occurred during value mapping", valueMappingException);
		}
	}
}
