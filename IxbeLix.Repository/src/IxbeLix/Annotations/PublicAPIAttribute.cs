using System;

namespace IxbeLix.Annotations
{
	/// <summary>
	/// Marks a publicly available API that should not be removed and so is treated as used.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class PublicAPIAttribute : Attribute
	{
	}
}
