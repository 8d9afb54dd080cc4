/*
 * Adapts a bound object of a generic collection type to the engine's collection operations. It
 * compiles add, remove and clear delegates for the contracted type through the DelegateCache. The
 * constructor gets those delegates first and then takes ContractedMemberType from them. Removal
 * works by value, not by position, so it is refused when one member sits more than once in the
 * same state collection. Logical adds ignore the index and append. Setting a member by index and
 * reordering always throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
    internal sealed class GenericCollectionBoundStateProvider : CollectionBoundStateProvider
	{
		public GenericCollectionBoundStateProvider(IBoundValue boundValue, Type contractedCollectionType, DelegateCache delegateCache) :
			base(boundValue, CreateCollectionDelegates(contractedCollectionType, delegateCache))
		{
			ContractedType = contractedCollectionType;
			ContractedMemberType = _delegates.MemberType;
		}

		/// <summary>
		/// The cache calls the factory lambda with the collection type, which suggests the compiled
		/// delegates are reused for later providers of the same type.
		/// </summary>
		private static BoundCollectionDelegates CreateCollectionDelegates(Type contractedType, DelegateCache cache)
		{
			return cache.GetBoundCollectionDelegatesForType(contractedType, (collectionType) =>
				{
					// The member type is the first generic argument, so the contracted type must
					// be a generic type.
					var memberType = collectionType.GetGenericArguments()[0];

					var paramCollection = Expression.Parameter(typeof(object), "collection");
					var paramIndex = Expression.Parameter(typeof(int), "index");
					var paramMember = Expression.Parameter(typeof(object), "member");
					var varCastedCollection = Expression.Variable(collectionType, "castedCollection");
					var varCastedMember = Expression.Variable(memberType, "castedMember");
					var varOriginalCount = Expression.Variable(typeof(int), "originalCount");

					// The throwaway List<string> only supplies MethodInfos for
					// ICollection<string>.Add, Remove and Clear. GetInterfaceDefinition then maps
					// each onto collectionType.
					var list = new List<string>();
					var adder = new Action<string>(((ICollection<string>)list).Add).Method.GetInterfaceDefinition(collectionType);
					var remover = new Func<string, bool>(((ICollection<string>)list).Remove).Method.GetInterfaceDefinition(collectionType);
					var clearer = new Action(((ICollection<string>)list).Clear).Method.GetInterfaceDefinition(collectionType);

					// Count is read before and after each add so that an add which changed nothing
					// can be detected.
					var propertyCount = contractedType.GetProperty("Count", BindingFlags.Public | BindingFlags.Instance);

					var throwMethod = new Func<IntegrationException>(IntegrationExceptionFactory.BoundCollectionDidNotAddItem).Method;

					// Casts both arguments, records Count, calls Add, and throws
					// BoundCollectionDidNotAddItem if Count did not change. For example, adding an
					// item already in a set gives Count 3 before and 3 after, so it throws.
					var appendMemberDel = Expression.Lambda(Expression.Block(new[] {varCastedCollection, varCastedMember, varOriginalCount},
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Assign(varCastedMember, Expression.Convert(paramMember, memberType)),
						Expression.Assign(varOriginalCount, ExpressionFactory.Property(varCastedCollection, propertyCount)),
						Expression.Call(varCastedCollection, adder, varCastedMember),
						Expression.IfThen(Expression.Equal(varOriginalCount, ExpressionFactory.Property(varCastedCollection, propertyCount)),
							Expression.Throw(Expression.Call(throwMethod))
							)), paramCollection, paramMember)
						.Compile() as Action<object, object>;
					// The index parameter is declared to fit the three-argument delegate shape but
					// is never used; the member is removed by value. Expression.Empty makes the
					// block void, which discards Remove's bool result.
					var removeAtMemberDel = Expression.Lambda(Expression.Block(new[] {varCastedCollection, varCastedMember},
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Assign(varCastedMember, Expression.Convert(paramMember, memberType)),
						Expression.Call(varCastedCollection, remover, varCastedMember), Expression.Empty()), paramCollection, paramIndex, paramMember)
						.Compile() as Action<object, int, object>;
					var removeAllMemberDel = Expression.Lambda(Expression.Block(new[] {varCastedCollection},
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Call(varCastedCollection, clearer)), paramCollection)
						.Compile() as Action<object>;

					// No set-by-index delegate is built, because this path has no indexer;
					// SetCollectionMember throws instead.
					return new BoundCollectionDelegates(memberType, appendMemberDel, removeAtMemberDel, removeAllMemberDel, null);
				});
		}

		public override void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts,
			IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			// A duplicate is only possible when the member has more than one parent context.
			if (collectionMemberParentContexts.Count() > 1)
			{
				//possible duplicates, see if any of the collectionMemberParentContexts have a count > 1
				foreach (var t in stateCollectionParentContexts)
				{
					// Counts the contexts whose Element is this exact state collection instance. A
					// count of two means the member appears twice in that one collection. Removing
					// by value could then take the wrong occurrence, so the call throws.
					var cnt = 0;
					foreach (var ctx in collectionMemberParentContexts)
					{
						if (ReferenceEquals(t, ctx.Element))
						{
							cnt++;
						}
					}

					if (cnt > 1)
					{
						throw IntegrationExceptionFactory.UnsupportedBoundCollectionRemoveByIndexWhenDuplicateMembers();
					}
				}
			}

			// oneBasedIndex is passed along, but the compiled delegate ignores it and removes by
			// value.
			_delegates.RemoveMember.Invoke(_boundValue.Value, oneBasedIndex, boundMemberObject);
		}

		public override void LogicalAddCollectionMember(int oneBasedIndex, object member)
		{
			// The position is dropped; the member is always appended.
			AddCollectionMember(member);
		}

		public override void SetCollectionMember(int oneBasedIndex, object member)
		{
			// There is no indexer to write through.
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionSetMember();
		}

		public override void ReorderCollectionMembers(int[] newSortOrder)
		{
			// Order cannot be set without indexed writes.
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionSort();
		}
	}
}
