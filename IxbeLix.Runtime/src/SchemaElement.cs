namespace IxbeLix.Runtime
{
	using System;
    using Engine.State.Elements;
    using Repository;
	using Repository.Infos;

	/// <summary>
	/// Represents a schema element that has context during rule execution.  This element type
	/// is read-write and operations are synchronized against concurrent rule sessions executing
	/// against the shared <see cref="Project"/>.
	/// </summary>
	public abstract class SchemaElement : Element
	{
		/// <summary>
		/// Internal constructor keeps creation inside the runtime; container id, info and context
		/// go straight to Element.
		/// </summary>
		internal SchemaElement(Guid containerId, IInfo valueInfo, IElementContext context)
			:base(containerId, valueInfo, context)
		{
		}

        /// <summary>
        /// Null by default; derived elements that are backed by engine state override this to
        /// expose it.
        /// </summary>
        internal virtual IStateElement ContextElement => null;
	}
}
