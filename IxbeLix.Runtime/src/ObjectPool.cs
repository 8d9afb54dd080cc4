/*
 * Pools reusable objects in a thread-safe bag: Get returns any pooled item or calls the factory
 * when none is left, and Put adds items back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IxbeLix.Runtime
{
    internal class ObjectPool<T>
    {
        private readonly ConcurrentBag<T> _objects = new ConcurrentBag<T>();

        private IProducerConsumerCollection<T> Collection => _objects;

        public void Put(T item)
        {
            Collection.TryAdd(item);
        }

        public T Get(Func<T> makeNew)
        {
            return Collection.TryTake(out var item) ? item : makeNew();
        }

        //For our debug logging purposes
        public int Count => _objects.Count;

        /// <summary>
        /// Takes items until the bag reports empty and returns them, so the caller receives
        /// whatever the pool held.
        /// </summary>
        public IEnumerable<T> Clear()
        {
            var contents = new List<T>();
            while (Collection.TryTake(out var item))
                contents.Add(item);

            return contents;
        }
    }
}
