/*
 * Wraps a bound generic enumerable so that the engine can read its member type, while every change
 * to it fails. All four delegates are null. Add, remove, set and reorder always throw. Clear
 * succeeds only when no object is bound.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State.Providers.Collections
{
    internal sealed class GenericEnumerableBoundStateProvider : CollectionBoundStateProvider
	{
		/// <summary>
		/// The member type is the first generic argument; all operation delegates are null because
		/// none are used here.
		/// </summary>
		public GenericEnumerableBoundStateProvider(IBoundValue boundValue, Type contractedCollectionType) :
			base(boundValue, new BoundCollectionDelegates(contractedCollectionType.GetGenericArguments()[0], null, null, null, null))
		{
			//Same as GenericCollectionBoundStateProvider, but remove/add are unsupported
			ContractedType = contractedCollectionType;
			ContractedMemberType = contractedCollectionType.GetGenericArguments()[0];
		}

		public override void RemoveCollectionMember(List<CollectionElement> stateCollectionParentContexts,
			IEnumerable<IContainerContext> collectionMemberParentContexts, int oneBasedIndex, object boundMemberObject)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionRemoveByIndex();
		}

		public override void LogicalAddCollectionMember(int oneBasedIndex, object member)
		{
			// This forwards to the override below, so a logical add throws as well.
			AddCollectionMember(member);
		}

		public override void AddCollectionMember(object newMember)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionAddMember();
		}

		public override void SetCollectionMember(int oneBasedIndex, object member)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionSetMember();
		}

		public override void ClearCollectionMembers()
		{
			//If the bound member is null, that's ok, otherwise we can't support this
			if(_boundValue.Value == null)
			{
				// With nothing bound there is nothing to clear, so returning counts as success.
				return;
			}

			throw IntegrationExceptionFactory.UnsupportedBoundCollectionClear();
		}

		public override void ReorderCollectionMembers(int[] newSortOrder)
		{
			throw IntegrationExceptionFactory.UnsupportedBoundCollectionSort();
		}
	}
}
