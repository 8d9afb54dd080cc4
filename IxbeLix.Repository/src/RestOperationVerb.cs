/*
 * HTTP verbs: Get, Post and Put take 0 to 2, while Delete is explicitly 4.
 */
namespace IxbeLix.Repository
{
	public enum RestOperationVerb
	{
		Get,
		Post,
		Put,
		Delete = 4,
	}
}
