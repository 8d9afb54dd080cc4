using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.State
{
	/// <summary>
	/// Creates state containers and keeps released ones so they can be reused.
	/// </summary>
	internal interface IContainerFactory
	{
		/// <summary>
		/// Returns a <see cref="StateContainer"/> for the specified information.
		/// </summary>
		StateContainer GetContainer(IContainerInfo containerInfo);

		/// <summary>
		/// Returns the specified <paramref name="container"/> to a free list for possible future retrieval by <see cref="GetContainer"/>.
		/// </summary>
		void ContainerDone(StateContainer container);

		/// <summary>
		/// Releases and resets all internal containers and data created by this instance.
		/// </summary>
		void ClearContainers();
	}
}
