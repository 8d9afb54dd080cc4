/*
 * Two provider kinds, Authentication and Repository, implicitly numbered 0 and 1, hidden from
 * IntelliSense.
 */
using System.ComponentModel;

namespace IxbeLix.Repository.Service
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ProviderType
	{
		Authentication,
		Repository,
	}
}
