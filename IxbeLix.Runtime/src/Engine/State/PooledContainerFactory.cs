/*
 * Container factory that reuses StateContainer instances through one ObjectPool for each container
 * info id, kept in a concurrent dictionary. GetContainer asks the pool for the info's InfoId and
 * passes a callback that builds a new container for that info. ContainerDone returns a container
 * to the pool for its own info's id, creating that pool if it is missing, and ClearContainers
 * drops every pool.
 */
using System.Collections.Concurrent;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class PooledContainerFactory : IContainerFactory
    {
        private readonly ConcurrentDictionary<int, ObjectPool<StateContainer>> _containers
            = new ConcurrentDictionary<int, ObjectPool<StateContainer>>();

        public StateContainer GetContainer(IContainerInfo containerInfo)
        {
            return _containers
                .GetOrAdd(containerInfo.InfoId, _ => new ObjectPool<StateContainer>())
                .Get(() => new StateContainer(containerInfo));
        }

        public void ContainerDone(StateContainer container)
        {
            // The pool is chosen from the container's own info id, so it goes back to the same
            // pool that GetContainer used for that info.
            _containers
                .GetOrAdd(container.ContainerInfo.InfoId, _ => new ObjectPool<StateContainer>())
                .Put(container);
        }

        public void ClearContainers()
        {
            _containers.Clear();
        }
    }
}
