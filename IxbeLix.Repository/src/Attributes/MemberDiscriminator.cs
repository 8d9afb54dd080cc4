namespace IxbeLix.Repository.Attributes
{
	using System.Reflection;

	/// <summary>
	/// The enum is marked with [Flags], so values are meant to combine bitwise. Any new member
	/// needs its own unused power of two.
	/// </summary>
	[Obfuscation]
	[System.Flags()]
	internal enum MemberDiscriminator
	{
		/// <summary>
		/// This is the lowest bit. A test such as (value &amp; DisallowedForUdfs) != 0 stays
		/// correct when more flags are added.
		/// </summary>
		DisallowedForUdfs = 0x0001,
		/// <summary>
		/// Marks an asynchronous variant of a member.
		/// </summary>
		Async = 0x0002,
		/// <summary>
		/// Marks a member that rule language type inference should not use.
		/// </summary>
		AvoidIxbeLixInference = 0x0004,
		/// <summary>
		/// Marks a runtime property to be shown only for enumerable values.
		/// </summary>
		RuntimePropertyShowOnlyForEnumerable = 0x0008
	}
}
