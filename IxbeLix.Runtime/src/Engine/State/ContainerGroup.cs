/*
 * Holds state containers keyed by a sequence number that it assigns itself, plus a second lookup
 * from bound value to container. A container enters the bound-value lookup only if it is not a
 * mapped primitive collection member and has a bound value. UpdateBoundValue must be given the
 * previous bound value so that the old key can be dropped.
 */
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State
{
    internal class ContainerGroup
    {
        /// <summary>
        /// Each Add takes the current value and then increments it, so the first container gets 1
        /// and the second gets 2; Remove never lowers it, so numbers are not reused.
        /// </summary>
        private int _count = 1;
        private readonly Dictionary<int, StateContainer> _containers = new Dictionary<int, StateContainer>();
        private readonly Dictionary<object, StateContainer> _containersByBoundValue = new Dictionary<object, StateContainer>();

        public StateContainer GetByBoundValue(object boundValue)
        {
            // Returns null when no container matches; a null boundValue makes TryGetValue throw.
            _containersByBoundValue.TryGetValue(boundValue, out StateContainer result);
            return result;
        }

        public void UpdateBoundValue(object oldBoundValue, StateContainer container)
        {
            if (StoreByBoundValue(container, container.BoundValue))
            {
                _containersByBoundValue.Remove(oldBoundValue);
                // Dictionary.Add throws if another container already uses the new value as its
                // key.
                _containersByBoundValue.Add(container.BoundValue.Value, container);
            }
        }

        public void Add(StateContainer container)
        {
            // The sequence number is stored on the container so that Remove can find its key
            // later.
            container.TypeLoadSequence = _count;
            _containers.Add(_count++, container);

            if (StoreByBoundValue(container, container.BoundValue))
                _containersByBoundValue.Add(container.BoundValue.Value, container);
        }

        public void Remove(StateContainer container, IBoundValue boundValue)
        {
            _containers.Remove(container.TypeLoadSequence);

            // The key removed is the value of the boundValue argument, not the container's current
            // BoundValue.
            if (StoreByBoundValue(container, boundValue))
                _containersByBoundValue.Remove(boundValue.Value);
        }

        private static bool StoreByBoundValue(StateContainer container, IBoundValue boundValue)
        {
            return !container.ContainerInfo.IsMappedPrimitiveCollectionMember && boundValue != null;
        }

        public int Count => _containers.Count;

        /// <summary>
        /// An unknown sequence number gives null instead of an exception.
        /// </summary>
        public StateContainer this[int sequence] => _containers.TryGetValue(sequence, out StateContainer result) ? result : null;
    }
}
