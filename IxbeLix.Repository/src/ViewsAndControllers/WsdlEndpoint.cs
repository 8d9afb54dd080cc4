/*
 * Wraps a WCF ServiceEndpoint so that DataContractSerializer can carry it as WSDL metadata. On
 * write, the endpoint is exported to a MetadataSet. On read, that metadata is imported again and
 * must hold exactly one endpoint. Every endpoint stored here has its contract reduced to a bare
 * name and namespace first, which keeps the operation descriptions out of the exported metadata.
 */
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using IxbeLix.Repository.Web;

namespace IxbeLix.Repository.ViewsAndControllers
{
	[DataContract]
	internal sealed class WsdlEndpoint
	{
		private ServiceEndpoint _endpoint;

		/// <summary>
		/// A private property can still carry DataMember; the getter runs during serialization and
		/// the setter runs during deserialization.
		/// </summary>
		[DataMember(IsRequired = true)]
		private MetadataSet Metadata
		{
			get
			{

				WsdlExporter wsdlExporter = new WsdlExporter();
				wsdlExporter.ExportEndpoint(_endpoint);
				return wsdlExporter.GetGeneratedMetadata();
			}
			set
			{
				ServiceEndpointCollection endpoints = new WsdlImporter(value).ImportAllEndpoints();
				// Metadata holding zero endpoints or more than one endpoint is rejected.
				if (endpoints.Count != 1)
					throw new SoapProxyException(SoapProxyError.WsdlMetadataMustContainOnlyOneEndpoint);
				_endpoint = SanitizeContractInEndpoint(endpoints[0]);
			}
		}

		private static ServiceEndpoint SanitizeContractInEndpoint(ServiceEndpoint endpoint)
		{
			// Only the contract's name and namespace survive, while the address, binding and
			// endpoint name are carried over from the source endpoint.
			return new ServiceEndpoint(new ContractDescription(endpoint.Contract.Name, endpoint.Contract.Namespace))
				{Address = endpoint.Address, Binding = endpoint.Binding, Name = endpoint.Name};
		}

		public WsdlEndpoint(ServiceEndpoint endpoint)
		{
			_endpoint = SanitizeContractInEndpoint(endpoint);
		}

		public static Stream Serialize(WsdlEndpoint endpoint)
		{
			DataContractSerializer serializer = new DataContractSerializer(typeof(WsdlEndpoint));
			// The returned stream is left positioned at its end, so the caller must reset Position
			// before reading it and is responsible for disposing it.
			MemoryStream stream = new MemoryStream();
			serializer.WriteObject(stream, endpoint);
			return stream;
		}

		public static Stream Serialize(ServiceEndpoint endpoint)
		{
			// Serializes the raw ServiceEndpoint type, not the wrapper, so Deserialize cannot read
			// this output.
			DataContractSerializer serializer = new DataContractSerializer(typeof(ServiceEndpoint));
			MemoryStream stream = new MemoryStream();
			serializer.WriteObject(stream, endpoint);
			return stream;
		}

		public static WsdlEndpoint Deserialize(Stream stream)
		{
			DataContractSerializer dataContractSerializer =
				new DataContractSerializer(typeof(WsdlEndpoint));
			return (WsdlEndpoint) dataContractSerializer.ReadObject(stream);
		}

		public EndpointAddress Address
		{
			get { return _endpoint.Address; }
		}

		public Binding Binding
		{
			get { return _endpoint.Binding; }
		}

		public string ContractName
		{
			get { return _endpoint.Contract.Name; }
		}

		public string ContractNamespace
		{
			get { return _endpoint.Contract.Namespace; }
		}

		public string Name
		{
			get { return _endpoint.Name; }
		}
	}
}
