using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Common.Xml.Schema.Xsd;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.EndPoints
{
/// <summary>
/// A web service end point described by a WSDL: its services, ports and operations, with the
/// type mappings of each operation.
/// </summary>
[Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
public class WebServiceDef : EndPointDef, IWebServiceDef
{
    private string _wsdlUri = string.Empty;
    private string _serviceName;
    private string _portName;
    private string _serviceUriOverride;
    private string _x509Certificate;
    private int _timeoutMs = 60000;
    private int _retry;
    private bool _useEmbeddedWsdl;
    private EmbeddedXmlSchema[] _embeddedWsdl;
    private OperationDefCollection _operations;
    private ServicesDefCollection _services;

    public WebServiceDef() { }

    public WebServiceDef(string endPointName) : base(endPointName) { }

    public override EndPointType EndPointType
    {
        get { return EndPointType.WebService; }
    }

    public override bool SupportsOverrideString
    {
        get { return true; }
    }

    [XmlIgnore]
    public override string EndPointDescription
    {
        get { return this._wsdlUri; }
    }

    [ModelProperty]
    public string WsdlUri
    {
        get { return this._wsdlUri; }
        set { this._wsdlUri = value; }
    }

    [ModelProperty]
    public string ServiceName
    {
        get { return this._serviceName; }
        set { this._serviceName = value; }
    }

    [ModelProperty]
    public string PortName
    {
        get { return this._portName; }
        set { this._portName = value; }
    }

    /// <summary>
    /// The address to call instead of the one in the WSDL, if any.
    /// </summary>
    [ModelProperty]
    public string ServiceUriOverride
    {
        get { return this._serviceUriOverride; }
        set { this._serviceUriOverride = value; }
    }

    /// <summary>
    /// The path of the client certificate, if any.
    /// </summary>
    [ModelProperty]
    public string X509Certificate
    {
        get { return this._x509Certificate; }
        set { this._x509Certificate = value; }
    }

    /// <summary>
    /// Timeout of a call in milliseconds.
    /// </summary>
    [ModelProperty]
    public int TimeoutMs
    {
        get { return this._timeoutMs; }
        set { this._timeoutMs = value; }
    }

    /// <summary>
    /// Number of times a failed call is retried.
    /// </summary>
    [ModelProperty]
    public int Retry
    {
        get { return this._retry; }
        set { this._retry = value; }
    }

    /// <summary>
    /// Gets or sets whether the WSDL kept in <see cref="EmbeddedWsdl"/> is used instead of the
    /// one at <see cref="WsdlUri"/>.
    /// </summary>
    [ModelProperty]
    public bool UseEmbeddedWsdl
    {
        get { return this._useEmbeddedWsdl; }
        set { this._useEmbeddedWsdl = value; }
    }

    /// <summary>
    /// The WSDL and the schemas it imports, kept in the rule application.
    /// </summary>
    public EmbeddedXmlSchema[] EmbeddedWsdl
    {
        get { return this._embeddedWsdl; }
        set { this._embeddedWsdl = value; }
    }

    [XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
    public bool EmbeddedWsdlSpecified
    {
        get { return this._embeddedWsdl != null && this._embeddedWsdl.Length > 0; }
        set { }
    }

    public OperationDefCollection Operations
    {
        get { return this._operations ?? (this._operations = new OperationDefCollection(this)); }
        set
        {
            this._operations = value;
            if (this._operations != null)
                this._operations._itemParent = this;
        }
    }

    public ServicesDefCollection Services
    {
        get { return this._services ?? (this._services = new ServicesDefCollection(this)); }
        set
        {
            this._services = value;
            if (this._services != null)
                this._services._itemParent = this;
        }
    }

    public override RuleRepositoryDefCollection[] GetAllChildCollections()
    {
        return new RuleRepositoryDefCollection[] { Operations, Services };
    }

    #region Nested types

    /// <summary>
    /// An operation of the web service, with the type mappings of its inputs, outputs and headers.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class OperationDef : RuleRepositoryDefBase
    {
        private string _x509Certificate;
        private TypeMappingCollection _inputs;
        private TypeMappingCollection _outputs;
        private TypeMappingCollection _requestHeaders;
        private TypeMappingCollection _responseHeaders;

        public OperationDef() { }

        public OperationDef(string name) : base(name) { }

        /// <summary>
        /// The path of the client certificate for this operation, if any.
        /// </summary>
        public string X509Certificate
        {
            get { return this._x509Certificate; }
            set { this._x509Certificate = value; }
        }

        public TypeMappingCollection Inputs
        {
            get { return this._inputs ?? (this._inputs = new TypeMappingCollection(this)); }
            set { this._inputs = SetOwner(value); }
        }

        public TypeMappingCollection Outputs
        {
            get { return this._outputs ?? (this._outputs = new TypeMappingCollection(this)); }
            set { this._outputs = SetOwner(value); }
        }

        public TypeMappingCollection RequestHeaders
        {
            get { return this._requestHeaders ?? (this._requestHeaders = new TypeMappingCollection(this)); }
            set { this._requestHeaders = SetOwner(value); }
        }

        public TypeMappingCollection ResponseHeaders
        {
            get { return this._responseHeaders ?? (this._responseHeaders = new TypeMappingCollection(this)); }
            set { this._responseHeaders = SetOwner(value); }
        }

        private TypeMappingCollection SetOwner(TypeMappingCollection collection)
        {
            if (collection != null)
                collection._itemParent = this;
            return collection;
        }

        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[] { Inputs, Outputs, RequestHeaders, ResponseHeaders };
        }
    }

    /// <summary>
    /// The operations of a web service or port.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class OperationDefCollection : RuleRepositoryDefCollection, IEnumerable<OperationDef>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public OperationDefCollection() { }

        public OperationDefCollection(IParent parent) : base(parent) { }

        public new OperationDef this[int index]
        {
            get { return (OperationDef)base[index]; }
            set { base[index] = value; }
        }

        public new OperationDef this[string name]
        {
            get { return (OperationDef)base[name]; }
            set { base[name] = value; }
        }

        public OperationDef Add(OperationDef value)
        {
            return (OperationDef)base.Add(value);
        }

        IEnumerator<OperationDef> IEnumerable<OperationDef>.GetEnumerator()
        {
            return new GenericEnumerator<OperationDef>(this);
        }
    }

    /// <summary>
    /// A port of a service, with the binding and operations it offers.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class PortDef : RuleRepositoryDefBase
    {
        private string _binding;
        private List<string> _extensionTypeNames = new List<string>();
        private OperationDefCollection _operations;

        public PortDef() { }

        public string Binding
        {
            get { return this._binding; }
            set { this._binding = value; }
        }

        /// <summary>
        /// The type names of the port's WSDL extensions.
        /// </summary>
        public List<string> ExtensionTypeNames
        {
            get { return this._extensionTypeNames; }
            set { this._extensionTypeNames = value; }
        }

        /// <summary>
        /// The operations of the port. The collection can be shared with the web service, so the
        /// port does not take ownership of it.
        /// </summary>
        public OperationDefCollection Operations
        {
            get { return this._operations ?? (this._operations = new OperationDefCollection(this)); }
            set { this._operations = value; }
        }
    }

    /// <summary>
    /// The ports of a service.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class PortDefCollection : RuleRepositoryDefCollection, IEnumerable<PortDef>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PortDefCollection() { }

        public PortDefCollection(IParent parent) : base(parent) { }

        public new PortDef this[int index]
        {
            get { return (PortDef)base[index]; }
            set { base[index] = value; }
        }

        public PortDef Add(PortDef value)
        {
            return (PortDef)base.Add(value);
        }

        IEnumerator<PortDef> IEnumerable<PortDef>.GetEnumerator()
        {
            return new GenericEnumerator<PortDef>(this);
        }
    }

    /// <summary>
    /// A service of the WSDL with its ports.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ServicesDef : RuleRepositoryDefBase
    {
        private PortDefCollection _ports;

        public ServicesDef() { }

        public ServicesDef(string name) : base(name) { }

        public PortDefCollection Ports
        {
            get { return this._ports ?? (this._ports = new PortDefCollection(this)); }
            set
            {
                this._ports = value;
                if (this._ports != null)
                    this._ports._itemParent = this;
            }
        }

        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[] { Ports };
        }
    }

    /// <summary>
    /// The services of the WSDL.
    /// </summary>
    [Serializable, XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    public class ServicesDefCollection : RuleRepositoryDefCollection, IEnumerable<ServicesDef>
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ServicesDefCollection() { }

        public ServicesDefCollection(IParent parent) : base(parent) { }

        public new ServicesDef this[int index]
        {
            get { return (ServicesDef)base[index]; }
            set { base[index] = value; }
        }

        public ServicesDef Add(ServicesDef value)
        {
            return (ServicesDef)base.Add(value);
        }

        IEnumerator<ServicesDef> IEnumerable<ServicesDef>.GetEnumerator()
        {
            return new GenericEnumerator<ServicesDef>(this);
        }
    }

    #endregion
}
}
