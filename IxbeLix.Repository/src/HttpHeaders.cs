/*
 * Declares an HTTP header category enum with values 1 to 3, and an internal XML-serialize
 * interface.
 */
namespace IxbeLix.Repository
{
	public enum HttpHeaderType
	{
		Request =	1,
		Response =	2,
		Content =	3,
	}

	internal interface IAttributeSerializable
	{
		string XmlSerialize();
	}
}
