/*
 * Body formats for a REST operation: XML, JSON or form-encoded, values 0 to 2.
 */
namespace IxbeLix.Repository
{
	public enum RestOperationBodyFormat
	{
		Xml,
		Json,
		FormEncoded
	}
}
