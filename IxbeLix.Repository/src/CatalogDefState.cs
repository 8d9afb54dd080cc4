/*
 * Internal two-value state for a catalog definition: None or Deprecated.
 */
namespace IxbeLix.Repository
{
	using System.Reflection;

	[Obfuscation(Exclude = false)]
	enum CatalogDefState
	{
		None,
		Deprecated,
	}
}
