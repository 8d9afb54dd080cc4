/*
 * Creates catalog proxies through a swappable delegate and builds the WCF binding they use. The
 * static constructor stores a delegate that constructs WcfCatalogProxy and installs it as the
 * active factory, so GetCatalogProxy works without any setup. SetProxyFactory replaces the active
 * factory for every later call in the process, and the WcfCatalogProxy property keeps the default
 * so it can be put back. GetWcfEndpointBinding starts from a WSHttpBinding with sessions,
 * transaction flow and credentials off and sizes at their maximum. It then picks the security mode
 * from the URI scheme and returns the result as a CustomBinding.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Client
{
    static class CatalogProxyFactory
    {
        /// <summary>
        /// Static state shared by every GetCatalogProxy call; if SetProxyFactory is given null,
        /// later calls throw NullReferenceException.
        /// </summary>
        private static Func<Uri, bool, string, string, string, bool, TimeSpan, ICatalogProxy> _getCatalogProxy;

        static CatalogProxyFactory()
        {
            WcfCatalogProxy = (catalogUri, useSso, senderUser, username, password, tryAuthenticateNow, operationTimeout) =>
                            new WcfCatalogProxy(catalogUri, useSso, senderUser, username, password, tryAuthenticateNow, operationTimeout);

            SetProxyFactory(WcfCatalogProxy);
        }

        public static Func<Uri, bool, string, string, string, bool, TimeSpan, ICatalogProxy> WcfCatalogProxy { get; private set; }

        /// <summary>
        /// The replacement is not scoped to the caller; every later GetCatalogProxy in the process
        /// uses it.
        /// </summary>
        public static void SetProxyFactory(Func<Uri, bool, string, string, string, bool, TimeSpan, ICatalogProxy> getCatalogProxy)
        {
            _getCatalogProxy = getCatalogProxy;
        }

        public static ICatalogProxy GetCatalogProxy(Uri catalogUri, bool useSso, string senderUser, string username,
            string password, bool tryAuthenticateNow, TimeSpan operationTimeout)
        {
            return _getCatalogProxy(catalogUri, useSso, senderUser, username, password, tryAuthenticateNow, operationTimeout);
        }

        public static Binding GetWcfEndpointBinding(Uri destination)
        {
            WSHttpBinding b = new WSHttpBinding();
            b.Name = "WSHttpBinding";
            b.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            b.ReliableSession.Enabled = false;
            b.TransactionFlow = false;
            b.Security.Message.ClientCredentialType = MessageCredentialType.None;
            b.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            b.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            // 2147483647 is int.MaxValue, so the message size and reader quotas below are lifted
            // as far as the types allow.
            b.MaxReceivedMessageSize = 2147483647;
            b.ReaderQuotas.MaxStringContentLength = 2147483647;
            b.ReaderQuotas.MaxArrayLength = 2147483647;
            
            // Only "http" and "https" are accepted: http runs with no security, https with
            // transport security, and any other scheme, such as net.tcp, throws RuleException.
            switch (destination.Scheme)
            {
                case "http":
                    b.Security.Mode = SecurityMode.None;
                    break;
                case "https":
                    b.Security.Mode = SecurityMode.Transport;
                    break;
                default:
				    throw new RuleException("Unsupported URI scheme '" + destination.Scheme + "'");
            }

            // With TransactionFlow off no transaction flows; Mono's WSHttpBinding adds its transaction flow
            // element all the same, whose channel factory and listener leave a completed TransactionScope
            // on the thread that opens them, so the binding is built without it.
            var elements = new List<BindingElement>();
            foreach (BindingElement element in b.CreateBindingElements())
                if (!(element is TransactionFlowBindingElement))
                    elements.Add(element);
            // The remaining elements keep their original order, and the binding keeps the
            // WSHttpBinding name.
            return new CustomBinding(elements) { Name = b.Name };
        }
    }
}
