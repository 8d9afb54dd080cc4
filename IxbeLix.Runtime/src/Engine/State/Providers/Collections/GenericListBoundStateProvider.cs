/*
 * Adapts a bound generic list to the engine's collection operations, using compiled delegates
 * cached per contracted type. Beyond add, remove and clear, it also builds an indexer-setter
 * delegate. That delegate is what lets members be set by position and reordered. Callers pass
 * one-based positions, which are converted to zero-based slots before the delegate is invoked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
	internal class GenericListBoundStateProvider : CollectionBoundStateProvider
	{
		public GenericListBoundStateProvider(IBoundValue boundValue, Type contractedCollectionType, DelegateCache delegateCache) :
			base(boundValue, CreateCollectionDelegates(contractedCollectionType, delegateCache))
		{
			ContractedType = contractedCollectionType;
			ContractedMemberType = _delegates.MemberType;
		}

		private static BoundCollectionDelegates CreateCollectionDelegates(Type contractedType, DelegateCache cache)
		{
			return cache.GetBoundCollectionDelegatesForType(contractedType, (collectionType) =>
				{
					// The member type is the first generic argument, so the contracted type must
					// be a generic type.
					var memberType = collectionType.GetGenericArguments()[0];

					var paramCollection = Expression.Parameter(typeof(object), "collection");
					var paramMember = Expression.Parameter(typeof(object), "member");
					var paramIndex = Expression.Parameter(typeof(int), "index");
					var varCastedCollection = Expression.Variable(collectionType, "castedCollection");
					var varCastedMember = Expression.Variable(memberType, "castedMember");
					var varOriginalCount = Expression.Variable(typeof(int), "originalCount");

					// Add, Clear and Count are resolved on ICollection<memberType>. This way they
					// are found through the interface, whatever the concrete list type declares.
					var iCollectionDef = typeof(ICollection<>).MakeGenericType(memberType);
					var collectionAdderTemp = new Action<string>(new List<string>().Add).Method;
					var adder = iCollectionDef.GetMethod(collectionAdderTemp.Name);
					// RemoveAt comes from a throwaway List<string> and is mapped onto
					// collectionType through GetInterfaceDefinition.
					var collectionRemoverTemp = new Action<int>(new List<string>().RemoveAt).Method;
					var remover = collectionRemoverTemp.GetInterfaceDefinition(collectionType);
					var collectionClearerTemp = new Action(new List<string>().Clear).Method;
					var clearer = iCollectionDef.GetMethod(collectionClearerTemp.Name);
					// This is the indexer setter taking (int, memberType). SetMemberByIndex and
					// reordering both depend on it.
					var setter = collectionType.GetMethod("set_Item", new[] {typeof (int), memberType});

					var propertyCount = iCollectionDef.GetProperty("Count", BindingFlags.Public | BindingFlags.Instance);

					var throwMethod = new Func<IntegrationException>(IntegrationExceptionFactory.BoundCollectionDidNotAddItem).Method;

					// Same add-then-verify as the plain collection provider. If Count is 2 before
					// Add and still 2 after, BoundCollectionDidNotAddItem is thrown.
					var appendMemberDel = Expression.Lambda(Expression.Block(new[] { varCastedCollection, varCastedMember, varOriginalCount },
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Assign(varCastedMember, Expression.Convert(paramMember, memberType)),
						Expression.Assign(varOriginalCount, ExpressionFactory.Property(varCastedCollection, propertyCount)),
						Expression.Call(varCastedCollection, adder, varCastedMember),
						Expression.IfThen(Expression.Equal(varOriginalCount, ExpressionFactory.Property(varCastedCollection, propertyCount)),
							Expression.Throw(Expression.Call(throwMethod))
							)), paramCollection, paramMember)
						.Compile() as Action<object, object>;
					// The index goes to RemoveAt exactly as received, and the member argument is
					// ignored.
					var removeAtMemberDel = Expression.Lambda(Expression.Block(new[] { varCastedCollection },
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Call(varCastedCollection, remover, paramIndex)), paramCollection, paramIndex, paramMember)
						.Compile() as Action<object, int, object>;
					var removeAllMemberDel = Expression.Lambda(Expression.Block(new[] { varCastedCollection },
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Call(varCastedCollection, clearer)), paramCollection)
						.Compile() as Action<object>;
					// Casts the list and the member, then writes the member into the slot given by
					// the index through the indexer.
					var setMemberDel = Expression.Lambda(Expression.Block(new[] { varCastedCollection, varCastedMember },
						Expression.Assign(varCastedCollection, Expression.Convert(paramCollection, collectionType)),
						Expression.Assign(varCastedMember, Expression.Convert(paramMember, memberType)),
						Expression.Call(varCastedCollection, setter, paramIndex, varCastedMember)), paramCollection, paramIndex, paramMember)
						.Compile() as Action<object, int, object>;

					return new BoundCollectionDelegates(memberType, appendMemberDel, removeAtMemberDel, removeAllMemberDel, setMemberDel);
				});
		}

		public override void LogicalAddCollectionMember(int oneBasedIndex, object member)
		{
			// The position is dropped; the member is always appended at the end.
			AddCollectionMember(member);
		}

		public override void SetCollectionMember(int oneBasedIndex, object member)
		{
			// Converts the one-based engine position to a zero-based slot, so position 1 writes
			// slot 0.
			_delegates.SetMemberByIndex.Invoke(_boundValue.Value, oneBasedIndex - 1, member);
		}

		//  <summary>
		//  Reorders the colleciton based on the new one-based sorting position of each element.
		//
		//  Example of sorted collection before
		//  [3] =>
		//    .[0] => "foo"
		//    .[1] => "bar"
		//    .[2] => "baz"
		//  
		//  call ReorderCollectionMembers() with [2, 1, 3]
		//
		//  Example of sorted collection after
		//  [3] =>
		//    .[0] => "bar"
		//    .[1] => "foo"
		//    .[2] => "baz"
		//  
		//  
		//  </summary>
		//  <param name="newOneBasedSortOrder"></param>
		public override void ReorderCollectionMembers(int[] newOneBasedSortOrder)
		{
			// The snapshot must be taken before any write. Writes overwrite slots in place, so
			// reading the live list would return values already moved. With [2, 1, 3], slot 0 gets
			// snapshot[1] and slot 1 gets snapshot[0]. Each entry must lie between 1 and the
			// member count.
			var originalOrder = ((IEnumerable)_boundValue.Value).Cast<object>().ToArray();
			for (var i = 0; i < newOneBasedSortOrder.Length; i++)
				_delegates.SetMemberByIndex.Invoke(_boundValue.Value, i, originalOrder[newOneBasedSortOrder[i] - 1]);
		}
	}
}
