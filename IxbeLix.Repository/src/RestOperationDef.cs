using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A call of a REST service: the verb, the URI and body prototypes (with $input$ tokens), the
	/// headers, the named inputs, and how the call is retried, timed out, cached and judged.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RestOperationDef : DataElementDef
	{
		private RestOperationInputParameterDefCollection _inputs;
		private List<RestOperationHeaderDef> _headers;

		public RestOperationDef()
		{
		}

		public RestOperationDef(string name)
			: base(name)
		{
		}

		public override DataElementType DataElementType
		{
			get { return DataElementType.RestOperation; }
		}

		/// <summary>
		/// Gets or sets the name of the REST service end point that is called.
		/// </summary>
		[XmlAttribute]
		public string RestService { get; set; }

		[XmlAttribute]
		public RestOperationVerb Verb { get; set; }

		[XmlAttribute]
		public RestOperationBodyFormat BodyFormat { get; set; }

		/// <summary>
		/// Gets or sets the URI, relative to the service's root URL, with $input$ tokens.
		/// </summary>
		public string UriPrototype { get; set; }

		/// <summary>
		/// Gets or sets the request body (used for POST and PUT), with $input$ tokens.
		/// </summary>
		public string BodyPrototype { get; set; }

		/// <summary>
		/// Gets or sets how often a failed call is retried (0 or 1).
		/// </summary>
		[XmlAttribute]
		public int NumberOfRetries { get; set; }

		/// <summary>
		/// Gets or sets the timeout of a call, in seconds.
		/// </summary>
		[XmlAttribute]
		public int Timeout { get; set; }

		/// <summary>
		/// Gets or sets how long a response is cached, in seconds (0 for no caching).
		/// </summary>
		[XmlAttribute]
		public int CacheDuration { get; set; }

		/// <summary>
		/// Gets or sets whether rule execution halts when the response code is not one of
		/// <see cref="HttpStatusCodesIndicatingSuccess"/>.
		/// </summary>
		[XmlAttribute]
		public bool HaltRuleExecutionBasedOnResponseCode { get; set; }

		/// <summary>
		/// Gets or sets the range of response codes taken as success, e.g. "200-299".
		/// </summary>
		[XmlAttribute]
		public string HttpStatusCodesIndicatingSuccess { get; set; }

		[XmlAttribute]
		public bool WaitForResponse { get; set; }

		/// <summary>
		/// Gets or sets the headers sent with the request.
		/// </summary>
		public List<RestOperationHeaderDef> Headers
		{
			get { return _headers ?? (_headers = new List<RestOperationHeaderDef>()); }
			set { _headers = value; }
		}

		/// <summary>
		/// Gets or sets the inputs whose values fill the tokens of the prototypes.
		/// </summary>
		public RestOperationInputParameterDefCollection Inputs
		{
			get { return _inputs ?? (_inputs = new RestOperationInputParameterDefCollection(this)); }
			set
			{
				_inputs = value;
				if (_inputs != null)
					_inputs._itemParent = this;
			}
		}

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			if (IxbeLix.Common.Utilities.ReflectionUtils.IsOrIsSubclassOf(typeof(RestOperationInputParameterDef), collectionMemberType))
				return Inputs;
			return base.GetChildCollection(collectionMemberType);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Inputs };
		}
	}

	/// <summary>
	/// A header sent with the request of a REST operation.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RestOperationHeaderDef
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Value { get; set; }
	}

	/// <summary>
	/// A named input of a REST operation; its value fills the $name$ tokens of the prototypes.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RestOperationInputParameterDef : RuleRepositoryDefBase
	{
		public RestOperationInputParameterDef()
		{
		}

		public RestOperationInputParameterDef(string name, DataType dataType)
			: base(name)
		{
			DataType = dataType;
		}

		/// <summary>
		/// Gets or sets the (simple) data type of the input.
		/// </summary>
		[XmlAttribute]
		public DataType DataType { get; set; }
	}
}
