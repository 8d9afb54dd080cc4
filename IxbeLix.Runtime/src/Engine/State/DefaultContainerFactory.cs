/*
 * Container factory without pooling: every request builds a new StateContainer, and ContainerDone
 * and ClearContainers do nothing.
 */
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class DefaultContainerFactory : IContainerFactory
    {
        public StateContainer GetContainer(IContainerInfo containerInfo)
        {
            return new StateContainer(containerInfo);
        }

        public void ContainerDone(StateContainer container)
        {
            // noop
        }

        public void ClearContainers()
        {
            // noop
        }
    }
}
