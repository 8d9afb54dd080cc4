using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Marks a method that exists to help debugging, with the area it serves.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
	public sealed class DebugUtilityAttribute : Attribute
	{
		public DebugUtilityAttribute(DebugUtilityType type)
		{
			Type = type;
		}

		public DebugUtilityType Type { get; }
	}
}
