using System;

namespace IxbeLix.Annotations
{
	/// <summary>
	/// Indicates that the value of the marked element could be null sometimes, so a check for
	/// null is needed before using it.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
		AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
	public sealed class CanBeNullAttribute : Attribute
	{
	}
}
