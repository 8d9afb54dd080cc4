using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State.Elements
{
	/// <summary>
	/// Typed form of a state element, which avoids boxing when reading and writing values.
	/// </summary>
	internal interface IStateElement<TValue> : IStateElement
	{
		/// <summary>
		/// Called by the engine anytime this element has a value requested of it.
		/// </summary>
		/// <returns>The typed value for this element.</returns>
		TValue GetTypedValue(DependencyScope scope, long frameId, IValueStack valueStack);
		/// <summary>
		/// Returns the stored value without evaluating it and without recording a dependency.
		/// </summary>
		TValue GetCachedValue();
		/// <summary>
		/// Called by the engine when a value is set for this element.
		/// </summary>
		/// <param name="value">The new value to use for this element.</param>
		void SetTypedValue(TValue value, DependencyScope scope, long frameId, IValueStack stack);
	}
}
