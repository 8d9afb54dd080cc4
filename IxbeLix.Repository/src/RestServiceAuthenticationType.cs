/*
 * Authentication schemes for a REST service: none, Basic, NTLM, Kerberos or custom.
 */
namespace IxbeLix.Repository
{
	public enum RestServiceAuthenticationType
	{
		None,
		Basic,
		NTLM,
		Kerberos,
		Custom
	}
}
