/*
 * Declares a read-only Name marked DataMember, hidden from editor completion lists.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IProviderProperties
	{
		[DataMember]
		string Name { get; }
	}

}
