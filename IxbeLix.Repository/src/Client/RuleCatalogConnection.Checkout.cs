using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.UDFs;
using IxbeLix.Security;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Client {
	/// <summary>
	/// Represents a connection to a RuleCatalog.
	/// </summary>
	public partial class RuleCatalogConnection : IRuleCatalogConnection {
		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCatalogConnection"/> class with the given 
		/// connection timeout value and a RuleCatalog located at the specified service uri. This constructor
		/// will automatically resolve the user's Windows Identity using Windows authentication.
		/// </summary>
		/// <param name="serviceUri">The service uri.</param>
		/// <param name="connTimeout">The conn timeout.</param>
		/// <param name="usernameOrEmailAddress">The username or email address of the user.</param>
		/// <param name="password">The password.</param>
		/// <param name="authenticationType">The fully qualified username of the user.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string usernameOrEmailAddress, string password, RuleCatalogAuthenticationType authenticationType)
			: this(serviceUri, connTimeout, usernameOrEmailAddress, password, false, authenticationType, null, null, false, Guid.Empty) {
		}

		/// <summary>
		/// Internal overload that also records background-compile settings and a rule session id,
		/// which appear only in the stats report written by LogEvents.
		/// </summary>
		internal RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string usernameOrEmailAddress, string password, RuleCatalogAuthenticationType authenticationType, bool backgroundCompileEnabled, bool backgroundCompileConfigured, Guid ruleSessionId)
			: this(serviceUri, connTimeout, usernameOrEmailAddress, password, false, authenticationType, null, backgroundCompileEnabled, backgroundCompileConfigured, ruleSessionId) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCatalogConnection"/> class using Built-in authentication with 
		/// the given connection timeout value and a RuleCatalog located at the specified service uri.
		/// </summary>
		/// <param name="serviceUri">The service uri.</param>
		/// <param name="connTimeout">The conn timeout.</param>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		[Obsolete("This method will be deprecated in the future. Please choose another override.", false)]
		public RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string username, string password)
			: this(serviceUri, connTimeout, username, password, false, RuleCatalogAuthenticationType.BuiltIn, null, null, false, Guid.Empty) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCatalogConnection"/> class using Windows authentication with 
		/// the given connection timeout value and a RuleCatalog located at the specified service uri.
		/// </summary>
		/// <param name="serviceUri">The service uri.</param>
		/// <param name="connTimeout">The conn timeout.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout)
			: this(serviceUri, connTimeout, null, null, false, RuleCatalogAuthenticationType.SingleSignOn, null, null, false, Guid.Empty) {
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCatalogConnection"/> class using Windows authentication with 
		/// the given connection timeout value and a RuleCatalog located at the specified service uri.
		/// The RuleCatalog checkout sender is provided as a separate parameter to the constructor.
		/// </summary>
		/// <param name="serviceUri">The service uri.</param>
		/// <param name="connTimeout">The conn timeout.</param>
		/// <param name="sender">Overrides the user's sender identity. Use this to set the checkin user as a string.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string sender)
			: this(serviceUri, connTimeout, null, null, false, RuleCatalogAuthenticationType.SingleSignOn, sender, null, false, Guid.Empty) {
		}

		/// <summary>
		/// Internal single-sign-on overload; the null casts pick the private constructor whose
		/// backgroundCompileEnabled is a nullable bool.
		/// </summary>
		internal RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string sender, bool backgroundCompileEnabled, bool backgroundCompileConfigured, Guid ruleSessionId)
			: this(serviceUri, connTimeout, null, null, false, RuleCatalogAuthenticationType.SingleSignOn, sender, backgroundCompileEnabled, backgroundCompileConfigured, ruleSessionId) {
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RuleCatalogConnection"/> class using Windows authentication with 
		/// the default connection timeout value and a RuleCatalog located at the specified service uri.
		/// </summary>
		/// <param name="serviceUri">The service uri.</param>
		public RuleCatalogConnection(Uri serviceUri)
			: this(serviceUri, RuleRepositoryConstants.DefaultRepositoryConnTimeout) {
		}
		
		/// <summary>
		/// Initializes a new instance of <see cref="RuleCatalogConnection"/> from an existing connection, except for a new timeout value.
		/// </summary>
		public RuleCatalogConnection(RuleCatalogConnection existingConn, TimeSpan newConnTimeout)
			: this(new Uri(existingConn.ServiceUri), newConnTimeout, existingConn.User.Name, existingConn.User.Password, true, existingConn.AuthenticationType, existingConn._senderuser, null, false, Guid.Empty) {
			// Also applies the new timeout to the source connection, so both share one timeout
			// value after the copy.
			existingConn.SetConnTimeout(newConnTimeout); // in case we were passed a different timeout
		}

		/// <summary>
		/// Every public constructor ends here. tryAuthenticateNow is true only when copying an
		/// existing connection, and only then are a null username or password rejected up front.
		/// </summary>
		private RuleCatalogConnection(Uri serviceUri, TimeSpan connTimeout, string usernameOrEmailAddress, string password, bool tryAuthenticateNow, RuleCatalogAuthenticationType authenticationType, string sender, bool? backgroundCompileEnabled, bool backgroundCompileConfigured, Guid ruleSessionId) {
			if(serviceUri == null) {
				throw new ArgumentNullException("serviceUri");
			}

			// A null backgroundCompileEnabled means "not reported", and LogEvents then leaves the
			// background compilation line out of the report.
			_backgroundCompileEnabled = backgroundCompileEnabled;
			_backgroundCompileConfigured = backgroundCompileConfigured;
			_ruleSessionId = ruleSessionId;

			_serviceaggExecStats = new RepositoryServiceClientAggExecStats();
			// Set the default first so the field holds a value before SetConnTimeout replaces it;
			// _proxy is still null here, so SetConnTimeout only stores the value.
			_serviceConntimeOut = RuleRepositoryConstants.DefaultRepositoryConnTimeout;

			SetConnTimeout(connTimeout);

			// Non-single-sign-on connections ignore sender, and only single-sign-on connections
			// try to derive a sender from the Windows identity.
			if(authenticationType != RuleCatalogAuthenticationType.SingleSignOn) {
				if(tryAuthenticateNow) { 
					if(usernameOrEmailAddress == null) {
						throw new ArgumentNullException("usernameOrEmailAddress");
					}

					if(password == null) {
						throw new ArgumentNullException("password");
					}
				}
			}
			else {
				_senderuser = sender;
				
				if(_senderuser == null && ComputeSenderMethod != null) {
					// Try to obtain the "sender" in a manner appropriate for the running version of Edit,
					// if the method was found via reflection. ComputeSenderMethod may have been left null if
					// for some reason an assembly along the call stack could not be loaded, as the exception
					// is swallowed inside ResolveComputeSender.
					try {
						// Static method found by reflection, so the first argument is null; it is
						// given this connection and the current Windows identity.
						var senderObject = ComputeSenderMethod.Invoke(null, new object[] {this, WindowsIdentity.GetCurrent()});
						// If the method returns null, this line throws NullReferenceException.
						_senderuser = senderObject.ToString();
					}
					catch(TargetInvocationException tie) {
						// If an exception happened inside this invocation, we want callers would want
						// to know about that, not TargetInvocationException. So rethrow the inner exception.
						if(tie.InnerException != null) { throw tie.InnerException; }
						// With no inner exception, rethrow the TargetInvocationException itself
						// with its stack intact.
						throw;
					}
				}
			}

			// These must be set before the proxy is built, because UseIntegratedSecurity is read
			// from AuthenticationType.
			_catalogserviceuri = serviceUri; 
			AuthenticationType = authenticationType;

			// Try to obtain a proxy for the Catalog service.
			_proxy = CatalogProxyFactory.GetCatalogProxy(serviceUri, UseIntegratedSecurity, _senderuser, usernameOrEmailAddress, password, tryAuthenticateNow, Timeout);
		}
	}
}
