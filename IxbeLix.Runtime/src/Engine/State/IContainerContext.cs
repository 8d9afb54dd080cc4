using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
	/// <summary>
	/// Indicates the context type of a <see cref="IContainerContext"/>.
	/// </summary>
	internal enum StateContainerParentContextType
	{
		/// <summary>
		/// A contextual field.
		/// </summary>
		ContainerField,

		/// <summary>
		/// A collection member.
		/// </summary>
		CollectionMember
	}

	/// <summary>
	/// Links a container to the element that holds it, either as a field or as a collection member.
	/// </summary>
	internal interface IContainerContext
	{
		string ElementId { get; }
		/// <summary>
		/// A container can have more than one context, so this returns every element id and not
		/// just ElementId.
		/// </summary>
		IEnumerable<string> GetAllElementIds();

		IStateElement Element { get; }
		StateContainer ContextContainer { get; }
		StateContainerParentContextType ContextType { get; }
	}
}
