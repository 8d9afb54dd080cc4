/*
 * Response message carrying a single Boolean in its body; the parameterless constructor leaves it
 * false until the serializer fills it.
 */
namespace IxbeLix.Repository.Service.Responses
{
	[System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[System.ServiceModel.MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class BooleanResponse : RepositoryWebResponse
	{
		[System.ServiceModel.MessageBodyMember]
		public bool Value;

		public BooleanResponse()
		{
		}

		public BooleanResponse(bool value)
		{
			Value = value;
		}
	}
}
