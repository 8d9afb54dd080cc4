/*
 * Creates and configures WCF client proxies for one SOAP web service described in the repository.
 * On first use, a lazy factory loads the generated proxy assembly. After that, each call to
 * GetInnerProxyForOperation finds the endpoint, the contract interface, the ClientBase subclass
 * and the operation, then picks the address and binding. It applies the message size and either
 * certificate or transport security, and creates the proxy. The Override methods set fields that
 * the factory reads on each call, and ClearOverrides resets them and rebuilds the lazy factory.
 * Failures come out as IntegrationException, and the nested Expressions class lets expression-tree
 * code emit calls to GetInnerProxyForOperation.
 */
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities;
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class SoapProxy : ISoapProxy
    {
        /// <summary>
        /// Used for both MaxReceivedMessageSize and MaxBufferSize on the basic HTTP bindings unless
        /// OverrideMaxReceivedMessageSize supplies another value; ClearOverrides restores it.
        /// </summary>
        private const int MaxReceivedMessageSizeDefault = 65535;
        private readonly IWebServiceInfo _info;
        /// <summary>
        /// The proxy assembly is loaded only when the first proxy is requested, and the resulting
        /// delegate is reused for every operation until ClearOverrides replaces the Lazy. Lazy
        /// caches an exception thrown by its factory, so a failed assembly load is rethrown on each
        /// later call until then.
        /// </summary>
        private Lazy<Func<string, ICommunicationObject>> _proxyFactory;
        /// <summary>
        /// Client certificates read from disk, keyed by file path alone and kept for the lifetime
        /// of this instance; ClearOverrides does not empty it, so each path is read from disk once.
        /// </summary>
        private readonly ConcurrentDictionary<string, X509Certificate2> _certificates;
        /// <summary>
        /// Built from the first proxy that needs certificate credentials and reused for every later
        /// proxy.
        /// </summary>
        private Func<ICommunicationObject, ClientCredentials> _credentialsFactory;
        /// <summary>
        /// Built from the first proxy that needs an explicit timeout and reused for later proxies.
        /// </summary>
        private Func<ICommunicationObject, IContextChannel> _channel;
        private EndpointAddress _addressOverride;
        private Binding _bindingOverride;
        private int _maxReceivedMessageSizeOverride;
        private X509Certificate2 _certOverride;
        private string _wsdlUriOverride;

        /// <summary>
        /// Used only by Expressions to get a delegate for GetInnerProxyForOperation; it leaves
        /// every field unset, including the proxy factory.
        /// </summary>
        private SoapProxy()
        {
        }

        public SoapProxy(IWebServiceInfo info)
        {
            _info = info;
            _certificates = new ConcurrentDictionary<string, X509Certificate2>();
            _maxReceivedMessageSizeOverride = MaxReceivedMessageSizeDefault;
            InitProxyFactory();
        }

        /// <summary>
        /// Replaces the factory with a new, unevaluated Lazy; the constructor and ClearOverrides
        /// both call it, and any load failure is translated by HandleExternalException.
        /// </summary>
        private void InitProxyFactory()
        {
            _proxyFactory = new Lazy<Func<string, ICommunicationObject>>(() =>
            {
                try
                {
                    // The first time we generate a proxy call, we'll need to load the assembly for the service proxy contained in this web service info
                    var proxyAssembly = IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader.LoadProxyAssembly(_info, _wsdlUriOverride);
                    return CreateProxyFactory(proxyAssembly, _info);
                }
                catch (Exception ex)
                {
                    throw HandleExternalException(_info, ex);
                }
            });
        }

        /// <summary>
        /// Rule exceptions keep their own message and inner exception. Any other exception becomes
        /// the inner exception under a generic message naming the service. Both cases are returned
        /// with the WebServiceException code for the caller to throw.
        /// </summary>
        private static IntegrationException HandleExternalException(IWebServiceInfo info, Exception ex)
        {
            string message = null;
            Exception inner = null;

            if (ex is RuleException)
            {
                // IxbeLix exceptions can be passed through without any additional context.
                // Exceptions raised internally by the runtime should use the original exception rather than wrapping it (and resetting stacktrace)
                // for the sake of traceability. Only WCF-related exceptions and auto-generated SOAP code should be delegated to an IntegrationException on the outside.
                message = ex.Message;
                inner = ex.InnerException;
            }
            else
            {
                message = string.Format("An error occurred during invocation of web service '{0}'", info.Name);
                inner = ex;
            }
            return new IntegrationException(new RuntimeErrorMessage(RuntimeErrorCode.WebServiceException, message), inner);
        }

        /// <summary>
        /// Returns a delegate that builds a new proxy on every call. It captures the loaded
        /// assembly and the info but reads the override fields when it runs, so address, binding,
        /// size and certificate overrides apply to the next proxy without rebuilding the factory.
        /// </summary>
        private Func<string, ICommunicationObject> CreateProxyFactory(Assembly proxyAssembly, IWebServiceInfo info)
        {
            return (operation) =>
            {
                try
                {
                    var endpoint = IxbeLix.Repository.ViewsAndControllers.WebService.WsdlProxyLoader.LoadEndpoint(proxyAssembly, info.PortName);

                    if (endpoint == null)
                    {
                        throw EngineExceptionFactory.CannotLoadProxyTypeForWebService(info.ServiceName, info.PortName);
                    }

                    // Matched on the simple type name with ordinal comparison; SingleOrDefault
                    // throws if two interfaces share that name, and the catch below wraps that
                    // error.
                    var contractType = proxyAssembly.GetTypes()
                                                    .SingleOrDefault(t => t.Name.Equals(endpoint.ContractName, StringComparison.Ordinal)
                                                                          && t.IsInterface);
                    if (contractType == null)
                    {
                        throw EngineExceptionFactory.CannotLoadProxyTypeForWebService(info.ServiceName, info.PortName);
                    }

                    var clientBaseType = typeof (ClientBase<>).MakeGenericType(contractType);
                    // The proxy class is the single type whose direct base is ClientBase of the
                    // contract; a deeper subclass does not match.
                    var proxyType = proxyAssembly.GetTypes()
                                                 .SingleOrDefault(t => t.GetTypeInfo().BaseType == clientBaseType);
                    if (proxyType == null)
                    {
                        throw EngineExceptionFactory.CannotLoadProxyTypeForWebService(info.ServiceName, info.PortName);
                    }

                    // Operation names match case-insensitively, so 'GetQuote' finds 'getquote';
                    // two operations that differ only in case make SingleOrDefault throw.
                    var operationInfo = info.Operations.SingleOrDefault(op => op.Name.Equals(operation, StringComparison.OrdinalIgnoreCase));
                    if (operationInfo == null)
                    {
                        throw EngineExceptionFactory.CannotLoadProxyTypeForWebService(info.ServiceName, info.PortName);
                    }

                    // Lazy, so ServiceUriOverride is read only when no address override is set,
                    // because the ?? below stops at the first non-null value.
                    var proxyAddress = new Lazy<EndpointAddress>(() =>
                    {
                        if (!string.IsNullOrWhiteSpace(info.ServiceUriOverride))
                        {
                            return new EndpointAddress(info.ServiceUriOverride);
                        }
                        return null;
                    });

                    // Precedence: the address from OverrideAddress, then the info's
                    // ServiceUriOverride, then the address of the loaded endpoint.
                    var selectedAddress = _addressOverride ?? proxyAddress.Value ?? endpoint.Address;
                    var selectedBinding = _bindingOverride ?? endpoint.Binding;

                    // If MaxReceivedMessageSize hasn't been overridden, we'll want to fallback to the default value.
                    if (selectedBinding is BasicHttpBinding)
                    {
                        ((BasicHttpBinding)selectedBinding).MaxReceivedMessageSize = _maxReceivedMessageSizeOverride;
                        ((BasicHttpBinding)selectedBinding).MaxBufferSize = _maxReceivedMessageSizeOverride;
                    }
                    else if (selectedBinding is BasicHttpsBinding)
                    {
                        ((BasicHttpsBinding)selectedBinding).MaxReceivedMessageSize = _maxReceivedMessageSizeOverride;
                        ((BasicHttpsBinding)selectedBinding).MaxBufferSize = _maxReceivedMessageSizeOverride;
                    }
                    else if (selectedBinding is WSHttpBinding)
                    {
                        ((WSHttpBinding)selectedBinding).MaxReceivedMessageSize = _maxReceivedMessageSizeOverride;
                    }
                    // The size settings are written before the proxy is created; the proxy
                    // receives this same binding object, and the security lambdas below modify
                    // that object.
                    var proxy = (ICommunicationObject) TypeUtils.CreateInstance(proxyType, selectedBinding, selectedAddress);

                    // Switches the binding to certificate message credentials, then puts a client
                    // certificate on the proxy's credentials. Any binding type other than the
                    // three listed raises an error, which the outer catch passes to
                    // HandleExternalException.
                    Action<string> configureCertSecurity = (certPath) =>
                                {
                                    if (selectedBinding is BasicHttpBinding)
                                    {
                                        ((BasicHttpBinding)selectedBinding).Security.Mode = BasicHttpSecurityMode.Message;
                                        ((BasicHttpBinding)selectedBinding).Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
                                    }
                                    else if (selectedBinding is BasicHttpsBinding)
                                    {
                                        ((BasicHttpsBinding)selectedBinding).Security.Mode = BasicHttpsSecurityMode.TransportWithMessageCredential;
                                        ((BasicHttpsBinding)selectedBinding).Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;
                                    }
                                    else if (selectedBinding is WSHttpBinding)
                                    {
                                        ((WSHttpBinding)selectedBinding).Security.Mode = SecurityMode.Message;
                                        ((WSHttpBinding)selectedBinding).Security.Message.ClientCredentialType = MessageCredentialType.Certificate;
                                    }
                                    else
                                    {
                                        throw IntegrationExceptionFactory.StateSoapProxyUnsupportedWCFBindingTypeForUseWithX509(selectedBinding.GetType().FullName);
                                    }

                                    // Support for certPath path/ file name + private key
                                    // E.g. certPath = @"C:\MyCert.pfx" or  certPath = @"C:\MyCert.pfx;privateKey"
                                    X509Certificate2 certOverride = _certOverride;
                                    // A certificate given through OverrideCertificate replaces the
                                    // file named by certPath completely.
                                    if (certOverride == null)
                                    {
                                        string filepath = certPath.Split(';')[0];
                                        // A password is taken only when there is exactly one ';';
                                        // 'a.pfx;x;y' splits into three parts, so the password is
                                        // null.
                                        string privateKey = certPath.Split(';').Length == 2 ? certPath.Split(';')[1] : null;
                                        // The key is the path alone, so a later call with the same
                                        // file but another password gets the certificate loaded
                                        // first.
                                        certOverride = _certificates.GetOrAdd(filepath, filesystemPath => new X509Certificate2(filepath, privateKey));
                                    }

                                    if (_credentialsFactory == null)
                                    {
                                        _credentialsFactory = FileSystemUtils.InitCredentialsFactory(proxy);
                                    }

                                    var credentials = _credentialsFactory(proxy);
                                    // The service certificate is accepted if it is in the trusted
                                    // people store or chains to a trusted root.
                                    credentials.ServiceCertificate.Authentication.CertificateValidationMode = X509CertificateValidationMode.PeerOrChainTrust;
                                    credentials.ClientCertificate.Certificate = certOverride;
                                };

                    // Used only when no certificate path is set; binding types other than
                    // BasicHttpBinding and WSHttpBinding are left unchanged.
                    Action configureTransportSecurity = () =>
                    {
                        // SSL is taken from the selected address, so an override's scheme decides
                        // whether transport security is used.
                        var useSsl = selectedAddress.Uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase);
                        if (selectedBinding is BasicHttpBinding)
                        {
                            ((BasicHttpBinding)selectedBinding).Security.Mode = useSsl
                                                                                    ? BasicHttpSecurityMode.Transport
                                                                                    : BasicHttpSecurityMode.None;
                        }
                        else if (selectedBinding is WSHttpBinding)
                        {
                            ((WSHttpBinding)selectedBinding).Security.Mode = useSsl
                                                                                 ? SecurityMode.Transport
                                                                                 : SecurityMode.None;
                        }
                    };

                    // A certificate path on the operation takes priority over one on the service.
                    // With neither, transport security follows the address scheme and
                    // _certOverride is not used.
                    if (!string.IsNullOrWhiteSpace(operationInfo.X509CertificatePath))
                    {
                        // Use client certificate information supplied on the Operation info
                        configureCertSecurity(operationInfo.X509CertificatePath);
                    }
                    else if (!string.IsNullOrWhiteSpace(info.X509CertificatePath))
                    {
                        // Use client certificate information supplied on the Web Service info
                        configureCertSecurity(info.X509CertificatePath);
                    }
                    else
                    {
                        // Use transport security information supplied on the Web Service info
                        configureTransportSecurity();
                    }

                    return proxy;
                }
                catch (Exception ex)
                {
                    throw HandleExternalException(info, ex);
                }
            };
        }

        public IInfo Info
        {
            get { return _info; }
        }

        public ICommunicationObject GetInnerProxyForOperation(string operation)
        {
            // Each call builds a new proxy; the first call also loads the proxy assembly.
            var innerProxy = _proxyFactory.Value(operation);

            // Infinite timeout if negative (e.g. -1)
            if (_info.TimeoutInMs < 0)
            {
                return innerProxy;
            }

            // The web service has an explicit timeout setting defined in the repository.
            _channel = _channel ?? FileSystemUtils.InitChannelFactory(innerProxy);
            // For example, a TimeoutInMs of 30000 sets a 30-second operation timeout, and 0 sets a
            // zero timeout.
            _channel(innerProxy).OperationTimeout = TimeSpan.FromMilliseconds(_info.TimeoutInMs);
            return innerProxy;
        }

        /// <summary>
        /// Restores the defaults and rebuilds the lazy factory, so the next call loads the proxy
        /// assembly again, this time without a WSDL URI override.
        /// </summary>
        public void ClearOverrides()
        {
            _addressOverride = null;
            _bindingOverride = null;
            _certOverride = null;
            _wsdlUriOverride = null;
            _maxReceivedMessageSizeOverride = MaxReceivedMessageSizeDefault;
            InitProxyFactory();
        }

        /// <summary>
        /// Read each time a proxy is created, so it applies to the next GetInnerProxyForOperation
        /// call; null falls back to the service URI override or the endpoint address.
        /// </summary>
        public void OverrideAddress(EndpointAddress addr)
        {
            _addressOverride = addr;
        }

        public void OverrideBinding(Binding binding)
        {
            _bindingOverride = binding;
        }

        public void OverrideMaxReceivedMessageSize(int size)
        {
            _maxReceivedMessageSizeOverride = size;
        }

        /// <summary>
        /// Used as the client certificate only when the operation or the service has a certificate
        /// path; the path then only triggers the switch to certificate security.
        /// </summary>
        public void OverrideCertificate(X509Certificate2 certificate)
        {
            _certOverride = certificate;
        }

        /// <summary>
        /// Read only when the lazy factory is evaluated, so it affects the loaded assembly only if
        /// set before the first proxy request, or after ClearOverrides and before the next request.
        /// </summary>
        public void OverrideWsdlUri(string wsdlUri)
        {
            _wsdlUriOverride = wsdlUri;
        }

        /// <summary>
        /// Lets expression-tree code call GetInnerProxyForOperation through the ISoapProxy
        /// interface.
        /// </summary>
        public static class Expressions
        {
            private static readonly MethodInfo _getInnerProxyForOperationMethodInfo;

            static Expressions()
            {
                // A throwaway instance from the private constructor supplies the delegate, and its
                // MethodInfo is mapped to the ISoapProxy declaration so the emitted call goes
                // through the interface.
                _getInnerProxyForOperationMethodInfo = ((Func<string, ICommunicationObject>)new SoapProxy().GetInnerProxyForOperation).Method.GetInterfaceDefinition(typeof(ISoapProxy));
            }

            /// <summary>
            /// soapProxy must evaluate to an ISoapProxy and operationName to a string.
            /// </summary>
            public static Expression GetInnerProxyForOperation(Expression soapProxy, Expression operationName)
            {
                return ExpressionFactory.Call(soapProxy, _getInnerProxyForOperationMethodInfo, operationName);
            }
        }
    }
}
