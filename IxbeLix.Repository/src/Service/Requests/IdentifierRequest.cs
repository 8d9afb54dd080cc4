/*
 * Abstract base holding one Identifier in the public Id field, which the second constructor sets.
 */
namespace IxbeLix.Repository.Service.Requests
{
	public abstract class IdentifierRequest : RepositoryWebRequest
	{
		public IxbeLix.Security.Identifier Id;

		public IdentifierRequest()
		{
		}
	
		public IdentifierRequest(IxbeLix.Security.Identifier id)
		{
			this.Id = id;
		}
	}
}
