using System;

namespace IxbeLix.Annotations
{
	/// <summary>
	/// Indicates that the marked element is completely handled while the invoked member is on
	/// the stack: a delegate is not stored for later calls, and an enumerable is enumerated at
	/// once.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	public sealed class InstantHandleAttribute : Attribute
	{
	}
}
