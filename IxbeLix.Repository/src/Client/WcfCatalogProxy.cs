/*
 * Wraps each operation of a remote catalog service as a typed request sent over WCF, using a fresh
 * channel from one shared ChannelFactory for every call. Most public methods go through the
 * two-argument SendRequest, which first makes sure the lazily resolved service user is
 * authenticated. It then calls the three-argument SendRequest, which sets up the endpoint's
 * object-graph limit on first use, stamps the request id and security header, times the call,
 * keeps the server's execution statistics and turns failures into clearer exceptions through
 * ProcessError. A few methods pass a null user, so those requests go out without authentication or
 * a security header. The lazy user, the cached graph limit, the last request id and the last
 * server statistics are shared by all calls on an instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Text;
using System.Text.RegularExpressions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
using IxbeLix.Repository.Service.Headers;
using IxbeLix.Repository.Service.Requests;
using IxbeLix.Repository.Service.Responses;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.Configuration;
using IxbeLix.Security;

namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// The catalog proxy implementation used by clients; callers dispose it to release the channel
	/// factory.
	/// </summary>
	internal sealed class WcfCatalogProxy : ICatalogProxy, IDisposable
	{
		private static readonly byte[] Key = Encoding.ASCII.GetBytes("KEY_HERE");
		private static readonly byte[] Iv = Encoding.ASCII.GetBytes("IV_HERE_");

		/// <summary>
		/// Substring looked for in exception messages to recognize that the serializer's
		/// object-graph item limit was exceeded.
		/// </summary>
		private const string MaxItemsInObjectGraphError = "MaxItemsInObjectGraph";
		/// <summary>
		/// The {0} placeholder is filled with the cached MaxItemsInObjectGraph value when that
		/// value is known (non-zero).
		/// </summary>
		private const string MaxItemsInObjectGraphErrorMsgWithValue = "Exception thrown during this catalog operation. The maximum number of rule elements that can be saved to or retrieved from the catalog has been exceeded. This maximum is currently set to {0} objects and can be increased by modifying the configuration file on the server. For more information, please see the irSDK help file topic 'Additional Catalog Service Config Settings'.";
		/// <summary>
		/// Used instead of the message with a value when MaxItemsInObjectGraph is still 0, meaning
		/// the server limit was never fetched or the fetch gave nothing positive.
		/// </summary>
		private const string MaxItemsInObjectGraphErrorMsgWithoutValue = "Exception thrown during this catalog operation. The maximum number of rule elements that can be saved to or retrieved from the catalog has been exceeded. This maximum can be increased by modifying the configuration file on the server. For more information, please see the irSDK help file topic 'Additional Catalog Service Config Settings'.";

		/// <summary>
		/// Message given to the TimeoutException that GetTimeoutError builds; the original timeout
		/// is kept as its inner exception.
		/// </summary>
		private const string TimeoutErrorMsg = "The catalog service did not respond within the given timeout. Please adjust the timeout setting for the catalog connection and try again. Note that a client timeout does not necessarily indicate that a server side operation did not complete.";

		private readonly string		_friendlyServiceName;
		private readonly string     _senderUser;
		private readonly bool		_useSingleSignOn;
		private readonly string     _username;
		/// <summary>
		/// Resolved on first access by calling GetServiceUser with the constructor's username and
		/// password. IsValueCreated is what the two-argument SendRequest checks to decide whether
		/// authentication still has to run.
		/// </summary>
		private readonly Lazy<RuleServiceUser>      _serviceUser;
		private readonly Uri								_catalogUri;
		private readonly RepositoryServiceClientAggExecStats _clientStats;
		/// <summary>
		/// Shared by every call; each request creates its own channel from it and disposes that
		/// channel afterwards.
		/// </summary>
		private readonly ChannelFactory<ICatalogServiceContract> _channelFactory;
		/// <summary>
		/// Kept so the MaxItemsInObjectGraph setter can reconfigure this endpoint after the factory
		/// is built.
		/// </summary>
		private readonly ServiceEndpoint _serviceEndpoint;
		/// <summary>
		/// Set only after a request in SendRequest succeeds, so it stays null until the first
		/// successful typed request.
		/// </summary>
		private RepositoryServiceServerAggExecStats _lastServiceStats;
		/// <summary>
		/// Null until a positive limit has been fetched from the server. While it is null, each
		/// request that has a user or a request object tries the fetch again.
		/// </summary>
		private int? _maxItemsInObjectGraph;

		private static string GenerateIntegratedToken(object logSender, WindowsIdentity identity)
		{
			if (!identity.IsAuthenticated)
				throw new AuthenticationException("Single-signon security user is not authenticated.");

			string   thisMachine = System.Environment.MachineName.ToLower();
			Regex    reWinUserName = new Regex(@"^([^\\/]+)[\\/]([^\\/]+)$");
			Match    winUserNameMatch = reWinUserName.Match(identity.Name);
			Exception ex = new AuthenticationException("Single-signon only valid on a Windows domain - identity '" + identity.Name + "' is invalid.");

			if (!winUserNameMatch.Success)
			{
				Global.Log.LogDebugMessage(logSender, string.Format("'{0}' does not match pattern '{1}': {2}", identity.Name, reWinUserName, ex.Message));
				throw ex;
			}

			string thisUserDomain = winUserNameMatch.Groups[1].Value.ToLower();
			if (thisMachine == string.Empty)
			{
				Global.Log.LogDebugMessage(logSender, "Environment.MachineName is null or empty: " + ex.Message);
				throw ex;
			}
			if (thisMachine == thisUserDomain)
			{
				Global.Log.LogDebugMessage(logSender, "Identity domain is machinename '" + thisMachine + "': " + ex.Message);
				throw ex;
			}

			string hashPayload = identity.Name;

			return CryptoUtil.Encrypt(hashPayload);
		}

		/// <summary>
		/// Maps a raw channel exception to the exception callers should see, logs it, and returns
		/// it for the caller to throw. Service faults are rebuilt from their detail. A missing
		/// endpoint becomes a ServiceCommunicationException. A serialization or nested rule failure
		/// that mentions the graph limit becomes the limit message. A timeout is rewrapped with
		/// advice. Anything else passes through unchanged.
		/// </summary>
		private static Exception ProcessError(
			object sender,
			Exception ex,
			string friendlyServiceName,
			Uri destination,
			int maxItemsInObjectGraph)
		{
			Exception exception;
			var faultException = ex as FaultException<IxbeLix.Common.Exceptions.ServiceFault>;
			if (faultException != null)
			{
				// The server's fault detail produces the exception the service side reported.
				exception = faultException.Detail.CreateException();
				// The limit is only checked two levels down, where a RuleException from the server
				// would hold the serializer's message. If that message doesn't mention the limit,
				// the rebuilt fault exception is kept.
				if (exception.InnerException?.InnerException is RuleException)
				{
					var maxItemsInObjectGraphError = GetMaxItemsInObjectGraphError(exception.InnerException.InnerException, maxItemsInObjectGraph);
					if (maxItemsInObjectGraphError != null)
					{
						exception = maxItemsInObjectGraphError;
					}
				}
			}
			else if (ex is EndpointNotFoundException)
			{
				// When the connection failed at the HTTP level, the deepest available message is
				// used. For example, a WebException that wraps a socket error reports the socket
				// error's text after the service name and address.
				if (ex.InnerException is WebException)
				{
					string errorMessage = $"Exception thrown while connecting to {friendlyServiceName} at {destination}: ";
					exception = ex.InnerException.InnerException != null ? new ServiceCommunicationException(errorMessage + ex.InnerException.InnerException.Message) : new ServiceCommunicationException(errorMessage + ex.InnerException.Message);
				}
				else
				{
					exception = new ServiceCommunicationException(string.Format("There was no {0} endpoint listening at '{1}' ({2})", friendlyServiceName, destination, ex.GetType().Name));
				}
			}
			else if (ex is CommunicationException && ex.InnerException is SerializationException)
			{
				// A communication failure caused by serialization is reported as the limit message
				// only if the text matches. Otherwise the original exception is returned so no
				// detail is lost.
				exception = GetMaxItemsInObjectGraphError(ex, maxItemsInObjectGraph) ?? ex;
			}
			else if (ex is TypeInitializationException && ex.InnerException is UnauthorizedAccessException)
			{
				// The type initializer failed because access was denied, so the inner message is
				// brought to the top and the original is kept as the inner exception.
				exception = GetUnauthorizedAccessError(ex) ?? ex;
			}
			else if (ex is TimeoutException)
			{
				exception = GetTimeoutError(ex);
			}
			else
			{
				exception = ex;
			}

			// Authentication failures are logged as warnings and every other failure as an error.
			// The exception passed through is the same in both cases.
			if (exception is AuthenticationException)
			{
				Global.Log.LogWarning(sender, exception);
			}
			else
			{
				Global.Log.LogError(sender, exception);
			}

			return exception;
		}

		/// <summary>
		/// Returns null when neither the configured marker nor the serializer's own wording appears
		/// in the message, which lets callers fall back with ??. For example, with a limit of 65536
		/// the message ends "currently set to 65536 objects"; with 0 the message without a number
		/// is used.
		/// </summary>
		private static Exception GetMaxItemsInObjectGraphError(Exception ex, int maxItemsInObjectGraph)
		{
			if (ex.Message.Contains(MaxItemsInObjectGraphError) || ex.Message.Contains("Maximum number of items that can be serialized"))
			{
				return new Exception(maxItemsInObjectGraph == 0 ? MaxItemsInObjectGraphErrorMsgWithoutValue : string.Format(MaxItemsInObjectGraphErrorMsgWithValue, maxItemsInObjectGraph));
			}
			return null;
		}

		/// <summary>
		/// Returns null when there is no inner exception, so the caller keeps the original.
		/// </summary>
		private static Exception GetUnauthorizedAccessError(Exception ex)
		{
			if (ex.InnerException != null)
			{
				return new Exception(ex.InnerException.Message, ex);
			}
			return null;
		}

		private static Exception GetTimeoutError(Exception ex)
		{
			return new TimeoutException(TimeoutErrorMsg, ex);
		}

		/// <summary>
		/// Builds the security header for a request. Without single sign-on the user's name and
		/// password must be non-empty; these checks run before the null-request check, so missing
		/// credentials are reported first.
		/// </summary>
		private void AddSecurityHeader(RepositoryWebRequest request, RuleServiceUser user)
		{
			if (!_useSingleSignOn)
			{
				if (string.IsNullOrEmpty(user.Name))
					throw new RuleException("username arg is null or blank");

				if (string.IsNullOrEmpty(user.Password))
					throw new RuleException("password arg is null or blank");
			}

			if (request == null)
				throw new RuleException("Request must not be null");

			RepositorySecurityHeader securityHeader = null;
			if (_useSingleSignOn)
			{
				// Under single sign-on the header carries the sender user and an encrypted fixed
				// marker instead of a password, and the flag is set to true. The time spent
				// encrypting is added to the client statistics.
				_clientStats.EncryptionTime.RecordDuration(() => securityHeader = new RepositorySecurityHeader(_senderUser, CryptoUtil.Encrypt("**integrated**"), true));
			}
			else
			{
				// Without single sign-on the header carries the user's identity and encrypted
				// password. The result is checked afterwards so that an empty encryption output is
				// rejected before anything is sent.
				_clientStats.EncryptionTime.RecordDuration(() => securityHeader = new RepositorySecurityHeader(user.Identity, CryptoUtil.Encrypt(user.Password), false));
				if (string.IsNullOrEmpty(securityHeader.Password))
					throw new RuleException("token.Password arg is null or blank");
			}
			request.SecurityHeader = securityHeader;
		}

		/// <summary>
		/// Both arguments being null is how GetMaxItemsInObjectGraph sends its own request. That
		/// guard keeps the fetch from calling itself again.
		/// </summary>
		private void EnsureMaxItemsInObjectGraphConfigured(RuleServiceUser serviceUser, RepositoryWebRequest request)
		{
			if (!_maxItemsInObjectGraph.HasValue)
			{
				if (serviceUser != null || request != null)
				{
					var value = GetMaxItemsInObjectGraph();
					
					// A result of 0, meaning the value could not be parsed, is not stored, so the
					// next request will ask the server again.
					if (value > 0)
					{
						MaxItemsInObjectGraph = value;
					}
				}
			}
		}

		/// <summary>
		/// With a null request nothing is recorded. With a null user the request still gets its id
		/// recorded but is sent without a security header.
		/// </summary>
		private void PrepareRequest(RuleServiceUser serviceUser, RepositoryWebRequest request)
		{
			if (request != null)
			{
				LastRequestId = request.MessageIdHeader.Id;
				if (serviceUser != null)
				{
					AddSecurityHeader(request, serviceUser);
				}
			}
		}

		/// <summary>
		/// Entry point for authenticated calls. The first call runs AuthenticateServiceUser, which
		/// resolves the lazy user and probes it. Later calls reuse _serviceUser.Value.
		/// </summary>
		private TResponse SendRequest<TRequest, TResponse>(TRequest request, Func<ICatalogServiceContract, TRequest, TResponse> sendChannelRequest) where TRequest : RepositoryWebRequest where TResponse : RepositoryWebResponse
		{
			if (!_serviceUser.IsValueCreated)
				AuthenticateServiceUser();
			return SendRequest(request, _serviceUser.Value, sendChannelRequest);
		}

		/// <summary>
		/// Core send path used by every typed request. The endpoint limit is set up before the
		/// request is prepared, because changing the limit reconfigures the endpoint that
		/// CreateChannel uses.
		/// </summary>
		private TResponse SendRequest<TRequest, TResponse>(TRequest request, RuleServiceUser serviceUser, Func<ICatalogServiceContract, TRequest, TResponse> sendChannelRequest) where TRequest : RepositoryWebRequest where TResponse : RepositoryWebResponse
		{
			EnsureMaxItemsInObjectGraphConfigured(serviceUser, request);
			PrepareRequest(serviceUser, request);
			// A new channel is created per call so that calls don't share channel state, and the
			// using block disposes it after the call.
			ICatalogServiceContract channel = _channelFactory.CreateChannel();
			((IClientChannel)channel).OperationTimeout = OperationTimeout;
			using (channel as IDisposable)
			{
				try
				{
					TResponse response;
					// The timer covers only the remote call, not channel creation or request
					// preparation.
					using (_clientStats.WebServiceCallTime.RecordDuration())
					{
						response = sendChannelRequest(channel, request);
					}
					// Saved only on success; a failed call leaves the previous statistics in
					// place.
					_lastServiceStats = response.AggExecStats;
					return response;
				}
				catch (Exception ex)
				{
					// Every failure, including ones thrown while building or reading the response
					// in the lambda, goes through ProcessError, and its result replaces the
					// original exception.
					throw ProcessError(this, ex, _friendlyServiceName, _catalogUri, MaxItemsInObjectGraph);
				}
			}
		}

		/// <summary>
		/// Used for calls that have no request object. It skips authentication, header preparation,
		/// the graph-limit setup and the server statistics update.
		/// </summary>
		private void SendVoidRequest(Action<ICatalogServiceContract> sendChannelRequest)
		{
			ICatalogServiceContract channel = _channelFactory.CreateChannel();
			((IClientChannel)channel).OperationTimeout = OperationTimeout;
			using (channel as IDisposable)
			{
				try
				{
					using (_clientStats.WebServiceCallTime.RecordDuration())
					{
						sendChannelRequest(channel);
					}
				}
				catch (Exception ex)
				{
					throw ProcessError(this, ex, _friendlyServiceName, _catalogUri, MaxItemsInObjectGraph);
				}
			}
		}

		/// <summary>
		/// Resolving the lazy value runs GetServiceUser, which uses the three-argument SendRequest
		/// with an explicit user, so this does not loop back into itself. A null user is reported
		/// as an authentication failure, with different wording for single sign-on.
		/// </summary>
		private void AuthenticateServiceUser()
		{
			RuleServiceUser serviceUser = _serviceUser.Value;
			if (serviceUser == null)
			{
				if (_useSingleSignOn)
					throw new AuthenticationException("Authentication Failed: single-signon failed to authenticate. Probable cause: Server not configured for single-signon. Check server event log for more details.");
				throw new AuthenticationException("Authentication Failed: Bad username '" + _username + "' or password.");
			}

			// the lazy object above *should* catch this, but it's not getting
			// hit. doing a "real" call to force the exception.

			try
			{
				// By now _serviceUser has a value, so this two-argument call goes straight to
				// sending with that user.
				GetUserByName(serviceUser.Name);
			}
			catch (AuthenticationException)
			{
				// Authentication errors from the probe are passed on unchanged so their specific
				// messages are kept.
				throw;
			}
			catch (Exception)
			{
				// Any other failure of the probe is reported as bad credentials, with the original
				// exception dropped.
				throw new AuthenticationException("Authentication Failed: Bad username '" + _username + "' or password.");
			}
		}

		/// <summary>
		/// Builds the binding and channel factory for the given address and defers resolving the
		/// user to the lazy field. Authentication runs here only when tryAuthenticateNow is set;
		/// otherwise it runs on the first authenticated call.
		/// </summary>
		public WcfCatalogProxy(Uri catalogUri, bool useSingleSignOn, string senderUser, string username, string password, bool tryAuthenticateNow, TimeSpan operationTimeout)
		{
			_catalogUri = catalogUri;
			_useSingleSignOn = useSingleSignOn;
			_senderUser = senderUser;
			_username = username;
			OperationTimeout = operationTimeout;
			_clientStats = new RepositoryServiceClientAggExecStats();
			_friendlyServiceName = "IxbeLixCatalogService";
			Binding binding = CatalogProxyFactory.GetWcfEndpointBinding(_catalogUri);
			EndpointAddress remoteAddress = new EndpointAddress(_catalogUri);
			

			_channelFactory = new ChannelFactory<ICatalogServiceContract>(binding, remoteAddress);
			_serviceEndpoint = _channelFactory.Endpoint;

			// The username and password are captured by this closure, not stored as fields, so
			// they are only available to this one resolution.
			_serviceUser = new Lazy<RuleServiceUser>(() =>
			{
				return GetServiceUser(username, password);
			});

			binding.OpenTimeout = operationTimeout;

			if (RepositoryConfigSectionHandler.Config.CertificateValidation.Ignore)
			{
				ServicePointManager.ServerCertificateValidationCallback += delegate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
				{
					return true;
				};
			}

			if (tryAuthenticateNow)
			{
				AuthenticateServiceUser();
			}
		}

		/// <summary>
		/// Any exception thrown while disposing the factory is swallowed, so disposal never throws.
		/// </summary>
		public void Dispose()
		{
			try
			{
				((IDisposable)_channelFactory).Dispose();
			}
			catch ( Exception )
			{}
		}

		/// <summary>
		/// Reading it returns 0 while no limit has been stored. ProcessError treats 0 as "unknown"
		/// and uses the message without a number.
		/// </summary>
		internal int MaxItemsInObjectGraph
		{
			get
			{
				return _maxItemsInObjectGraph.GetValueOrDefault();
			}
			set
			{
				// The endpoint is reconfigured before the value is cached, so the cached value
				// only changes after Configure has run without throwing.
				LargeRuleappWcfConfigurator.Configure(_serviceEndpoint, value);
				_maxItemsInObjectGraph = value;
			}
		}

		/// <summary>
		/// Set in PrepareRequest from the message id header of the latest request that had a
		/// request object; calls through SendVoidRequest leave it unchanged.
		/// </summary>
		public Guid LastRequestId { get; private set; }
		/// <summary>
		/// Read each time a channel is created, so a change affects the next call. It is also
		/// applied to the binding's open timeout in the constructor.
		/// </summary>
		public TimeSpan OperationTimeout { get; set; }
		public RuleServiceUser ServiceUser
		{
			get
			{
				// Reading this triggers user resolution through GetServiceUser if it hasn't
				// happened yet, but it does not run the probe in AuthenticateServiceUser.
				return _serviceUser.Value;
			}
		}

		public void Ping()
		{
			SendVoidRequest(channel => channel.Ping());
		}

		public CatalogInfo GetCatalogInformation()
		{
			// The null user means this call never triggers authentication and sends no security
			// header. The request still gets its id recorded and can trigger the graph-limit
			// fetch.
			return SendRequest(new GetCatalogInformationRequest(), null, (channel, req) => channel.GetCatalogInformation(req)).CatalogInfo;
		}

		public CatalogInfo UpdateCatalogInformation(UpdateCatalogInformation updateCatalogInformation)
		{
			return SendRequest(new UpdateCatalogInformationRequest(updateCatalogInformation), (channel, req) => channel.UpdateCatalogInformation(req)).CatalogInfo;
		}

		public int GetMaxItemsInObjectGraph()
		{
			// Both the request and the user are null, so EnsureMaxItemsInObjectGraphConfigured and
			// PrepareRequest skip this call. A value that can't be parsed gives 0, which callers
			// treat as "unknown".
			if (!int.TryParse(SendRequest((GetCatalogInformationRequest)null, null, (channel, req) => channel.GetMaxItemsInObjectGraph()).Value, out var maxItemsInObjectGraph))
				return 0;
			return maxItemsInObjectGraph;
		}

		/// <summary>
		/// Under single sign-on a missing username falls back to the sender user and the token is
		/// empty. Otherwise a missing username becomes an empty string and the token is the
		/// encrypted password.
		/// </summary>
		public RuleServiceUser GetServiceUser(string username, string password)
		{
			string token;
			if (_useSingleSignOn)
			{
				username = username ?? _senderUser;
				token = "";
			}
			else
			{
				username = username ?? "";
				token = _clientStats.EncryptionTime.RecordDuration(() => CryptoUtil.Encrypt(password));
			}

			GetServiceUserRequest req = new GetServiceUserRequest(username, token, _useSingleSignOn);
			// Pass in password for the user making this request to generate a security header.
			// Using blank password would result in empty security headers getting written.
			RuleServiceUser requestingUser = new RuleServiceUser(username, password, -1);
			return SendRequest(req, requestingUser, (channel, request) => channel.GetServiceUser(request)).RuleServiceUser;
		}

		public RuleApplicationValidationErrorCollection ValidatePermissions(RuleApplicationDef ruleApp)
		{
			return SendRequest(new ValidatePermissionsRequest(ruleApp), (channel, req) => channel.ValidatePermissions(req)).ValidationErrors;
		}

		public IProviderProperties GetProviderProperties(ProviderType providerType)
		{
			return SendRequest(new GetProviderPropertiesRequest(providerType), (channel, request) => channel.GetProviderProperties(request)).Properties;
		}

		/// <summary>
		/// The requesting user is not sent; the request goes out as the authenticated service user.
		/// </summary>
		public RuleUserRole[] GetAllRoles(RuleServiceUser requestingUser)
		{
			return SendRequest(new GetAllRolesRequest(), (channel, req) => channel.GetAllRoles(req)).RuleUserRoles;
		}

		public RuleUserRole GetRoleByName(string name)
		{
			return SendRequest(new GetRoleByNameRequest(name), (channel, req) => channel.GetRoleByName(req)).RuleUserRole;
		}

		public RuleUserRole GetRole(Identifier roleId)
		{
			return SendRequest(new GetRoleRequest(roleId), (channel, req) => channel.GetRole(req)).RuleUserRole;
		}

		public void UpdateRole(RuleUserRole role)
		{
			SendRequest(new UpdateRoleRequest(role), (channel, req) => channel.UpdateRole(req));
		}

		public void AddUserToRole(Identifier userId, Identifier roleId)
		{
			SendRequest(new AddUserToRoleRequest(userId, roleId), (channel, req) => channel.AddUserToRole(req));
		}

		public void AddGroupToRole(Identifier groupId, Identifier roleId)
		{
			SendRequest(new AddGroupToRoleRequest(groupId, roleId), (channel, req) => channel.AddGroupToRole(req));
		}

		public RuleUser AddUser(string username, string password)
		{
			return SendRequest(new AddUserRequest(username, password), (channel, req) => channel.AddUser(req)).RuleUser;
		}

		public RuleUser AddHashedUser(string username, string password)
		{
			// Sends the same request type as AddUser but calls a different service operation.
			return SendRequest(new AddUserRequest(username, password), (channel, req) => channel.AddHashedUser(req)).RuleUser;
		}

		public RuleGroup AddGroup(string groupName)
		{
			return SendRequest(new AddGroupRequest(groupName), (channel, req) => channel.AddGroup(req)).RuleUser;
		}

		public RuleUser GetUserByName(string username)
		{
			return SendRequest(new GetUserByNameRequest(username), (channel, req) => channel.GetUserByName(req)).RuleUser;
		}

		public RuleUser GetUserByEmail(string emailAddress)
		{
			return SendRequest(new GetUserByEmailRequest(emailAddress), (channel, req) => channel.GetUserByEmail(req)).RuleUser;
		}

		public RuleGroup GetGroupByName(string groupname)
		{
			return SendRequest(new GetGroupByNameRequest(groupname), (channel, req) => channel.GetGroupByName(req)).RuleUser;
		}

		public RuleUser GetUser(Identifier userId)
		{
			return SendRequest(new GetUserRequest(userId), (channel, req) => channel.GetUser(req)).RuleUser;
		}

		public RuleGroup GetGroup(Identifier groupId)
		{
			return SendRequest(new GetGroupRequest(groupId), (channel, req) => channel.GetGroup(req)).RuleUser;
		}

		public void SetUserPassword(Identifier userId, string password)
		{
		SendRequest(new SetUserPasswordRequest(userId,password), (channel, req) => channel.SetUserPassword(req));
		}

	  	public bool RemoveUser(Identifier userId)
		{
			return SendRequest(new RemoveUserRequest(userId), (channel, req) => channel.RemoveUser(req)).Value;
		}

		public bool RemoveGroup(Identifier groupId)
		{
			return SendRequest(new RemoveGroupRequest(groupId), (channel, req) => channel.RemoveGroup(req)).Value;
		}

		public void RemoveUserFromRole(Identifier userId, Identifier roleId)
		{
			SendRequest(new RemoveUserFromRoleRequest(userId, roleId), (channel, req) => channel.RemoveUserFromRole(req));
		}

		public void RemoveGroupFromRole(Identifier groupId, Identifier roleId)
		{
			SendRequest(new RemoveGroupFromRoleRequest(groupId, roleId), (channel, req) => channel.RemoveGroupFromRole(req));
		}

		public void UpdateUser(RuleUser user)
		{
			SendRequest(new UpdateUserRequest(user), (channel, req) => channel.UpdateUser(req));
		}

		public void UpdateGroup(RuleGroup group)
		{
			SendRequest(new UpdateGroupRequest(group), (channel, req) => channel.UpdateGroup(req));
		}

		public RuleUserRole AddRole(string roleName)
		{
			return SendRequest(new AddRoleRequest(roleName), (channel, req) => channel.AddRole(req)).RuleUserRole;
		}

	  	public bool RemoveRole(Identifier roleId)
		{
			return SendRequest(new RemoveRoleRequest(roleId), (channel, req) => channel.RemoveRole(req)).Value;
		}

		public bool DoesUserHavePermissions(Identifier userId, RuleUserRolePermissions permissions)
		{
			return SendRequest(new DoesUserHavePermissionsRequest(userId, permissions), (channel, req) => channel.DoesUserHavePermissions(req)).Value;
		}

		public RuleUser[] GetAllUsers(bool includeInactive)
		{
			return SendRequest(new GetAllUsersRequest(includeInactive), (channel, req) => channel.GetAllUsers(req)).RuleUsers;
		}

		public RuleGroup[] GetAllGroups(bool includeInactive)
		{
			return SendRequest(new GetAllGroupsRequest(includeInactive), (channel, req) => channel.GetAllGroups(req)).RuleGroups;
		}

		public string GetConfigParam(string paramName)
		{
			return SendRequest(new GetConfigParamRequest(paramName), (channel, req) => channel.GetConfigParam(req)).Value;
		}

		public void SetConfigParam(string paramName, string paramValue)
		{
			SendRequest(new SetConfigParamRequest(paramName, paramValue), (channel, req) => channel.SetConfigParam(req));
		}

		public RuleUser[] GetUsers(Identifier[] userIds)
		{
			return SendRequest(new GetUsersRequest(userIds), (channel, req) => channel.GetUsers(req)).RuleUsers;
		}

		public RuleGroup[] GetGroups(Identifier[] userIds)
		{
			return SendRequest(new GetGroupsRequest(userIds), (channel, req) => channel.GetGroups(req)).RuleGroups;
		}

		public bool DoesUserExist(Identifier userId)
		{
			return SendRequest(new DoesUserExistRequest(userId), (channel, req) => channel.DoesUserExist(req)).Value;
		}

		public bool DoesGroupExist(Identifier groupId)
		{
			return SendRequest(new DoesGroupExistRequest(groupId), (channel, req) => channel.DoesGroupExist(req)).Value;
		}

		public bool DoesUserNameExist(string userName)
		{
			return SendRequest(new DoesUserNameExistRequest(userName), (channel, req) => channel.DoesUserNameExist(req)).Value;
		}

		public bool DoesGroupNameExist(string groupName)
		{
			return SendRequest(new DoesGroupNameExistRequest(groupName), (channel, req) => channel.DoesGroupNameExist(req)).Value;
		}

		public bool DoesRoleExist(Identifier roleId)
		{
			return SendRequest(new DoesRoleExistRequest(roleId), (channel, req) => channel.DoesRoleExist(req)).Value;
		}

		public bool DoesRoleNameExist(string roleName)
		{
			return SendRequest(new DoesRoleNameExistRequest(roleName), (channel, req) => channel.DoesRoleNameExist(req)).Value;
		}

		public bool IsUserInRole(Identifier userId, Identifier roleId)
		{
			return SendRequest(new IsUserInRoleRequest(userId, roleId), (channel, req) => channel.IsUserInRole(req)).Value;
		}

		public RuleUserRole[] GetRolesForUser(Identifier userId)
		{
			return SendRequest(new GetRolesForUserRequest(userId), (channel, req) => channel.GetRolesForUser(req)).RuleUserRoles;
		}

		public RuleUserRole[] GetExplicitRolesForUser(Identifier userId)
		{
			// Reuses the request type of GetRolesForUser but calls the explicit-roles operation.
			return SendRequest(new GetRolesForUserRequest(userId), (channel, req) => channel.GetExplicitRolesForUser(req)).RuleUserRoles;
		}

		public RuleGroupRole[] GetRolesForGroup(Identifier groupId)
		{
			return SendRequest(new GetRolesForGroupRequest(groupId), (channel, req) => channel.GetRolesForGroup(req)).RuleGroupRole;
		}

		public RuleUser[] GetUsersInRole(Identifier roleId)
		{
			return SendRequest(new GetUsersInRoleRequest(roleId), (channel, req) => channel.GetUsersInRole(req)).RuleUsers;
		}

		public RuleGroup[] GetGroupsInRole(Identifier roleId)
		{
			return SendRequest(new GetGroupsInRoleRequest(roleId), (channel, req) => channel.GetGroupsInRole(req)).RuleGroups;
		}

		public DefXml CreateRuleApp(Guid appId, string comments, RuleAppMetadata metadata, bool shareExistingDefs)
		{
			// setting keepLock to true so that you can deny checkins after you create the app if you want
			return SendRequest(new CreateRuleAppRequest(appId, comments, false, metadata, true, shareExistingDefs), (channel, req) => channel.CreateRuleApp(req)).AppXml;
		}

		public DefXml PromoteRuleApp(Def app, string description, string comment, RuleAppMetadata metadata)
		{
			return SendRequest(new PromoteRuleAppRequest(app, description, comment, metadata), (channel, req) => channel.PromoteRuleApp(req)).AppXml;
		}

		public DefXml OverwriteRuleApp(Guid targetAppGuid, bool checkin, string comment, RuleAppMetadata metadata)
		{
			return SendRequest(new OverwriteRuleAppRequest(targetAppGuid, checkin, comment, metadata), (channel, req) => channel.OverwriteRuleApp(req)).AppXml;
		}

		public DefXml Checkin(string comment, Def app, RuleAppMetadata metadata, List<Def> defs, out IDictionary<Guid, Guid> reGuids)
		{
			// The server may give some definitions new ids while checking them in; the map it
			// returns (keyed by the ids in its DefsWithNewGuids) is passed back through reGuids.
			CheckinRuleAppResponse response = SendRequest(new CheckinRuleAppRequest(app, metadata, comment, defs), (channel, req) => channel.CheckinRuleApp(req));
			reGuids = response.DefsWithNewGuids;
			return response.RuleAppXml;
		}

		public DefXml Save(Def app, string ruleApp, RuleAppMetadata metadata, out IDictionary<Guid, Guid> reGuids, bool forceOverwrite)
		{
			// Same id remapping as Checkin, handed back through reGuids.
			SaveRuleAppResponse response = SendRequest(new SaveRuleAppRequest(app, forceOverwrite, metadata), (channel, req) => channel.SaveRuleApp(req));
			reGuids = response.DefsWithNewGuids;
			return response.RuleAppXml;
		}

		public List<Def> Checkout(string comment, Def app, List<Def> defs, CheckoutType lockType)
		{
			var result = SendRequest(new CheckoutDefsRequest(app , defs, comment, lockType), (channel, req) => channel.CheckoutDefs(req));
			return result.CheckedOutDefs;
		}

		public DefXml UndoRuleAppCheckout(Def app, bool allowAnyUser)
		{
			// All three undo methods call the same UndoCheckout operation. The factory method
			// chosen (whole rule app, a list of definitions, or one checkout id) decides what gets
			// undone.
			var response = SendRequest(UndoCheckoutRequest.CreateForRuleApp(app, allowAnyUser), (channel, req) => channel.UndoCheckout(req));
			return response.RuleAppXml;
		}

		public DefXml UndoDefCheckouts(Def app, RuleApplicationDef ruleapp, List<Def> defs, bool allowAnyUser)
		{
			var response = SendRequest(UndoCheckoutRequest.CreateForDefs(app, RuleAppMetadata.Create(ruleapp), defs, allowAnyUser), (channel, req) => channel.UndoCheckout(req));
			return response.RuleAppXml;
		}

		public DefXml UndoCheckoutSet(Def app, RuleApplicationDef ruleapp, long checkoutId, bool allowAnyUser)
		{
			var response = SendRequest(UndoCheckoutRequest.CreateForCheckoutId(app, RuleAppMetadata.Create(ruleapp), checkoutId, allowAnyUser), (channel, req) => channel.UndoCheckout(req));
			return response.RuleAppXml;
		}

		public DefXml DeleteLatestRuleAppRevision(Guid appGuid)
		{
			// Only this delete variant returns XML from the response; the "previous revisions" and
			// "all" variants discard it.
			DeleteRuleAppResponse response = SendRequest(new DeleteRuleAppRequest(appGuid, DeleteRuleAppRequest.DeleteRuleAppType.Latest), (channel, req) => channel.DeleteRuleApp(req));
			return response.RuleAppXml;
		}

		public void DeletePreviousRuleAppRevisions(Guid appGuid, int maxRevisionToKeep)
		{
			// maxRevisionToKeep goes to the server along with the PreviousRevisions mode.
			SendRequest(new DeleteRuleAppRequest(appGuid, maxRevisionToKeep, DeleteRuleAppRequest.DeleteRuleAppType.PreviousRevisions), (channel, req) => channel.DeleteRuleApp(req));
		}

		public void DeleteWorkspaceRevision(Guid appGuid, int userId)
		{
			SendRequest(new DeleteWorkspaceRequest(appGuid, userId), (channel, req) => channel.DeleteWorkspace(req));
		}

		public void DeleteAllRuleAppRevisions(Guid appGuid)
		{
			SendRequest(new DeleteRuleAppRequest(appGuid, DeleteRuleAppRequest.DeleteRuleAppType.All), (channel, req) => channel.DeleteRuleApp(req));
		}

		public RuleAppRef GetRuleAppRef(Guid appGuid, string label, int? publicRevision)
		{
			var request = GetRuleAppRefRequest.Create(appGuid, label, publicRevision);
			return SendRequest(request, (channel, req) => channel.GetRuleAppRef(req)).AppRef;
		}

		public RuleAppRef GetRuleAppRef(string appName, string label, int? publicRevision)
		{
			GetRuleAppRefRequest request;
			// Chooses the lookup form. With no label and no revision the lookup is by name only.
			// With only a revision it is by revision. Whenever a label is given the lookup is by
			// label and any revision is ignored; for example ("App", "Prod", 3) looks up label
			// "Prod".
			if (label == null && !publicRevision.HasValue)
				request = GetRuleAppRefRequest.Create(appName);
			else if (label == null)
				request = GetRuleAppRefRequest.Create(appName, publicRevision.Value);
			else
				request = GetRuleAppRefRequest.Create(appName, label);
			return SendRequest(request, (channel, req) => channel.GetRuleAppRef(req)).AppRef;
		}

		public bool DoesRuleAppExist(Guid appGuid, string label, int? publicRevision)
		{
			DoesRuleAppExistRequest request;
			// Same choice as GetRuleAppRef by name: label first, then revision, then id alone.
			if (label == null && !publicRevision.HasValue)
				request = DoesRuleAppExistRequest.Create(appGuid);
			else if (label == null)
				request = DoesRuleAppExistRequest.Create(appGuid, publicRevision.Value);
			else
				request = DoesRuleAppExistRequest.Create(appGuid, label);
			return SendRequest(request, (channel, req) => channel.DoesRuleAppExist(req)).Exist;
		}

		public bool DoesRuleAppExist(string appName, string label, int? publicRevision)
		{
			DoesRuleAppExistRequest request;
			// Same choice again, keyed by name instead of id.
			if (label == null && !publicRevision.HasValue)
				request = DoesRuleAppExistRequest.Create(appName);
			else if (label == null)
				request = DoesRuleAppExistRequest.Create(appName, publicRevision.Value);
			else
				request = DoesRuleAppExistRequest.Create(appName, label);
			return SendRequest(request, (channel, req) => channel.DoesRuleAppExist(req)).Exist;
		}

		public DefXml GetRuleApp(Def app)
		{
			GetRuleAppResponse response = SendRequest(GetRuleAppRequest.Create(app), (channel, req) => channel.GetRuleApp(req));
			return response.RuleAppXml;
		}

		public DefXml GetLatestRuleAppRevision(string ruleappName)
		{
			return SendRequest(GetRuleAppRequest.Create(ruleappName), (channel, req) => channel.GetRuleApp(req)).RuleAppXml;
		}

		public DefXml GetLatestRuleAppRevision(Guid appId)
		{
			return SendRequest(GetRuleAppRequest.Create(appId), (channel, req) => channel.GetRuleApp(req)).RuleAppXml;
		}

		public DefXml GetSpecificRuleAppRevision(Guid appId, int publicRevision)
		{
			return SendRequest(GetRuleAppRequest.Create(appId, publicRevision), (channel, req) => channel.GetRuleApp(req)).RuleAppXml;
		}

		public DefXml GetRuleAppByLabel(Guid appId, string label)
		{
			return SendRequest(GetRuleAppRequest.Create(appId, label), (channel, req) => channel.GetRuleApp(req)).RuleAppXml;
		}

		public SchemaSharingInfo GetSchemaSharingInfo(Def schema)
		{
			return SendRequest(new GetSchemaSharingInfoRequest(schema), (channel, req) => channel.GetSchemaSharingInfo(req)).Info;
		}


		public List<DefXml> GetDefsForRuleAppSchema(Def schema)
		{
			return SendRequest(new GetDefsForSchemaRequest(schema), (channel, req) => channel.GetDefsForSchema(req)).Defs;
		}

		public DefXml GetDef(Def def)
		{
			// Indexing the first element throws ArgumentOutOfRangeException if the server returns
			// an empty list.
			return SendRequest(GetDefRequest.Create(def), (channel, req) => channel.GetDef(req)).DefXmls[0];
		}

		public List<DefXml> GetLatestDefRevisions(ICollection<Guid> defGuids)
		{
			return SendRequest(GetDefRequest.Create(defGuids), (channel, req) => channel.GetDef(req)).DefXmls;
		}

		public List<DefXml> GetLatestDefRevisions(Def app, ICollection<Guid> defGuids)
		{
			return SendRequest(GetDefRequest.Create(defGuids, app), (channel, req) => channel.GetDef(req)).DefXmls;
		}

		public DefXml GetSpecificDefRevision(Guid defGuid, int publicRevision)
		{
			// Also takes the first element, so an empty result throws here too.
			return SendRequest(GetDefRequest.Create(defGuid, publicRevision), (channel, req) => channel.GetDef(req)).DefXmls[0];
		}

		public void ApplyLabel(string label, Def app)
		{
			SendRequest(new ApplyLabelRequest(app, label), (channel, req) => channel.ApplyLabel(req));
		}

		public void RemoveLabel(string label, Guid ruleAppGuid)
		{
			SendRequest(new RemoveLabelRequest(ruleAppGuid, label), (channel, req) => channel.RemoveLabel(req));
		}

		public void RemoveLabel(string label, Guid ruleAppGuid, int revision)
		{
			SendRequest(new RemoveLabelRequest(ruleAppGuid, revision, label), (channel, req) => channel.RemoveLabel(req));
		}

		public void CreateLabel(string label, string comment)
		{
			SendRequest(new CreateLabelRequest(label, comment), (channel, req) => channel.CreateLabel(req));
		}

		public void RenameLabel(string oldLabel, string newLabel)
		{
			SendRequest(new RenameLabelRequest(oldLabel, newLabel), (channel, req) => channel.RenameLabel(req));
		}

		public List<RuleAppInfo> GetRuleAppSummary(bool includeCheckoutsForAllUsers)
		{
			return SendRequest(new GetRuleAppSummaryRequest(includeCheckoutsForAllUsers), (channel, req) => channel.GetRuleAppSummary(req)).RuleApps;
		}

		public List<DefInfo> GetAllRuleApps(RuleServiceUser requestingUser)
		{
			return SendRequest(new GetAllRuleappsRequest(), (channel, req) => channel.GetAllRuleapps(req)).RuleApps;
		}

		public StaleDefInfo GetStaleDefsForRuleApp(Def app, List<Def> sharedDefs)
		{
			return SendRequest(new GetStaleDefsForRuleAppRequest(app, sharedDefs), (channel, req) => channel.GetStaleDefsForRuleApp(req)).StaleDefs;
		}

		public DefXml UpdateStaleDefs(Def app, RuleAppMetadata metadata, List<Def> staleDefs, long savedDataSessionToken)
		{
			return SendRequest(new UpdateStaleDefsRequest(app, metadata, staleDefs, savedDataSessionToken), (channel, req) => channel.UpdateStaleDefs(req)).AppXml;
		}

		public RuleApplicationDefInfo GetDefsForRuleApp(Def app)
		{
			return SendRequest(new GetDefsForRuleAppRequest(app), (channel, req) => channel.GetDefsForRuleApp(req)).Defs;
		}

		public void GetRuleAppRefreshInfo(Def app, Def schema, List<Def> clientRefreshedDefs, bool allUsers, out RuleAppInfo appInfo, out RuleApplicationDefInfo defInfos, out IDictionary<Guid, DefInfo> checkedOutDefs, out IEnumerable<Def> refreshedDefs, out IEnumerable<Guid> schemaGuids)
		{
			// One request fetches all the refresh data, and the response is split into the five
			// out parameters.
			GetRuleAppRefreshInfoResponse rsp = SendRequest(new GetRuleAppRefreshInfoRequest(app, schema, allUsers, clientRefreshedDefs), (channel, req) => channel.GetRuleAppRefreshInfo(req));
			appInfo = rsp.AppInfo;
			defInfos = rsp.DefInfos;
			checkedOutDefs = rsp.CheckedOutDefs;
			refreshedDefs = rsp.RefreshedDefs;
			schemaGuids = rsp.SchemaGuids;
		}

		public Dictionary<DefInfo, List<DefInfo>> GetAllShareableDefs(RuleServiceUser requestingUser)
		{
			return SendRequest(new GetShareableDefsRequest(), (channel, req) => channel.GetAllShareableDefs(req)).Defs;
		}

		public List<DefInfo> GetDefInfos(ICollection<Def> defs)
		{
			// The collection is copied into a new list because the request takes a List.
			return SendRequest(new GetDefInfosRequest(new List<Def>(defs)), (channel, req) => channel.GetDefInfos(req)).Defs;
		}

		public List<CheckoutInfo> GetCheckedOutDefs(bool forAllUsers)
		{
			return SendRequest(new GetCheckedOutDefsRequest(forAllUsers), (channel, req) => channel.GetCheckedOutDefs(req)).Defs;
		}

		public Dictionary<int, CheckinInfo> GetCheckinHistoryForDef(Guid defGuid)
		{
			return SendRequest(new GetCheckinHistoryRequest(defGuid), (channel, req) => channel.GetCheckinHistoryForDef(req)).Checkins;
		}

		public Dictionary<Def, List<LabelInfo>> GetLabelsForDef(Guid defGuid)
		{
			return SendRequest(new GetLabelsForDefRequest(defGuid), (channel, req) => channel.GetLabelsForDef(req)).Labels;
		}

		public List<DefInfo> GetDefsForLabel(string label)
		{
			return SendRequest(new GetDefsForLabelRequest(label), (channel, req) => channel.GetDefsForLabel(req)).Defs;
		}

		public Dictionary<LabelInfo, List<DefInfo>> GetAllLabels(RuleServiceUser requestingUser)
		{
			return SendRequest(new GetAllLabelsRequest(), (channel, req) => channel.GetAllLabels(req)).Labels;
		}

		public void SetDeprecatedFlagForDef(Guid defGuid, bool isDeprecated)
		{
			// All three definition updates use the UpdateDef operation; the factory method decides
			// which single property the request changes.
			SendRequest(UpdateDefRequest.CreateForDeprecatedFlag(defGuid, isDeprecated), (channel, req) => channel.UpdateDef(req));
		}

		public void SetShareableFlagForDef(Guid defGuid, bool isShareable)
		{
			SendRequest(UpdateDefRequest.CreateForShareableFlag(defGuid, isShareable), (channel, req) => channel.UpdateDef(req));
		}

		public void SetMasterRuleappForDef(Guid defGuid, Guid? masterAppGuid)
		{
			SendRequest(UpdateDefRequest.CreateForMasterRuleapp(defGuid, masterAppGuid), (channel, req) => channel.UpdateDef(req));
		}

		public void SetIsActiveFlagForRuleApp(Guid appGuid, bool isActive)
		{
			// Both rule-app flag setters share the UpdateRuleApp operation and differ only in the
			// factory method used.
			SendRequest(UpdateRuleAppRequest.CreateForIsActiveFlag(appGuid, isActive), (channel, req) => channel.UpdateRuleApp(req));
		}

		public void SetNewDefsShareableFlagForRuleApp(Guid appGuid, bool newDefsShareable)
		{
			SendRequest(UpdateRuleAppRequest.CreateForShareableFlag(appGuid, newDefsShareable), (channel, req) => channel.UpdateRuleApp(req));
		}

		public SearchResult Search(List<SearchParameters> criteria, SearchChaining chaining, bool caseSensitive, ManagedElementFilterType filter, int resultLimit)
		{
			return SendRequest(new SearchRequest(criteria, chaining, caseSensitive, filter, resultLimit), (channel, req) => channel.Search(req)).Result;
		}

		public ADSearchResults SearchActiveDirectory(ADSearchCriteria criteria)
		{
			return SendRequest(new ADSearchRequest(criteria), (channel, req) => channel.SearchActiveDirectory(req)).Result;
		}

		public UpgradeInfo UpgradeRuleAppSchemaVersion(RuleServiceUser requestingUser)
		{
			return SendRequest(new UpgradeCatalogRuleAppSchemaVersionRequest(), (channel, req) => channel.UpgradeCatalogRuleAppSchemaVersion(req)).Info;
		}

		public UpgradeStatus GetUpgradeStatus()
		{
			// Sent with a null user, so reading the upgrade status never triggers authentication
			// and sends no security header.
			return SendRequest(new GetUpgradeStatusRequest(), null, (channel, req) => channel.GetUpgradeStatus(req)).Status;
		}

		public DiagnosticInfo RunDiagnostics(RuleServiceUser requestingUser)
		{
			return SendRequest(new RunDiagnosticsRequest(), (channel, req) => channel.RunDiagnostics(req)).Info;
		}

		public DiagnosticInfo RepairCatalog(RuleServiceUser requestingUser)
		{
			return SendRequest(new RepairCatalogRequest(), (channel, req) => channel.RepairCatalog(req)).Info;
		}

		public RepositoryServiceServerAggExecStats GetLastServiceStats(RuleServiceUser requestingUser)
		{
			// Returns what the last successful typed request saved, without calling the server;
			// the argument is not used.
			return _lastServiceStats;
		}
	}
}
