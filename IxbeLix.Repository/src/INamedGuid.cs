/*
 * Contract for objects identified by a settable Guid and a settable name.
 */
namespace IxbeLix.Repository
{
	using System;

	public interface INamedGuid
	{
		Guid Guid { get; set; }
		string Name { get; set; }
	}
}
