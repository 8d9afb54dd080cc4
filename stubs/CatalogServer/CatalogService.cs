// Stand-in for the rule catalog server (see README): the catalog service, connection and log-in.
// The other operations are in the CatalogService.*.cs files, one file an area.
using System;
using System.ServiceModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Headers;
using IxbeLix.Repository.Service.Requests;
using IxbeLix.Repository.Service.Responses;
using IxbeLix.Security;

namespace IxbeLix.CatalogServer
{
	/// <summary>
	/// One instance serves every call; each call runs under the store's lock. A failure goes back
	/// as a ServiceFault carrying the exception, which the client raises again.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
	internal sealed partial class CatalogService : ICatalogServiceContract
	{
		private readonly CatalogStore _store;

		internal CatalogService(CatalogStore store)
		{
			_store = store;
		}

		/// <summary>
		/// Runs an operation that needs no log-in.
		/// </summary>
		private T Serve<T>(Func<T> operation)
		{
			try
			{
				lock(_store.Sync)
				{
					return operation();
				}
			}
			catch(FaultException)
			{
				throw;
			}
			catch(Exception ex)
			{
				throw new FaultException<ServiceFault>(new ServiceFault(ex), ex.Message);
			}
		}

		/// <summary>
		/// Runs an operation for the user the request's security header logs in.
		/// </summary>
		private T Serve<T>(RepositoryWebRequest request, Func<StoredUser, T> operation)
		{
			return Serve(() => operation(Authenticate(request)));
		}

		private StoredUser Authenticate(RepositoryWebRequest request)
		{
			RepositorySecurityHeader header = request == null ? null : request.SecurityHeader;
			if(header == null || header.Impersonate)
				throw new AuthenticationException("Authentication Failed: the request carries no built-in user.");

			return Authenticate(header.Identity, CryptoUtil.Decrypt(header.Password));
		}

		private StoredUser Authenticate(string name, string password)
		{
			StoredUser user = _store.FindUser(name);
			if(user == null || !user.IsActive || user.Password != password)
				throw new AuthenticationException("Authentication Failed: Bad username '" + name + "' or password.");
			return user;
		}

		public StringResponse GetMaxItemsInObjectGraph()
		{
			return new StringResponse(CatalogHost.MaxItemsInObjectGraph.ToString());
		}

		public CatalogInfoResponse GetCatalogInformation(GetCatalogInformationRequest request)
		{
			return Serve(() => new CatalogInfoResponse(new CatalogInfo
			{
				Name = _store.ConfigParams[CatalogStore.CatalogNameParam],
				AuthenticationProvider = "BuiltIn",
				SupportsIntegratedSecurity = false,
				DbSchemaVersion = (int)RuleCatalogConnection.DbSchemaVersion,
				RuleAppSchemaVersion = RuleApplicationDef.CurrentFeatureVersion,
				ServiceRuleAppSchemaVersion = RuleApplicationDef.CurrentFeatureVersion,
				RepositoryAssemblyVersion = typeof(RuleApplicationDef).Assembly.GetName().Version.ToString()
			}));
		}

		public void Ping()
		{
		}

		/// <summary>
		/// The client encrypts the password before the request encrypts it again for the wire, so
		/// the request's Password still needs one decryption.
		/// </summary>
		public RuleServiceUserResponse GetServiceUser(GetServiceUserRequest request)
		{
			return Serve(() =>
			{
				if(request.UseIntegratedSecurity)
					throw new AuthenticationException("Authentication Failed: the stand-in catalog has built-in users only.");

				string password = CryptoUtil.Decrypt(request.Password);
				StoredUser user = Authenticate(request.Username, password);
				return new RuleServiceUserResponse(new RuleServiceUser(user.Name, password, user.Id) { IsActive = user.IsActive });
			});
		}

		public RuleUserResponse GetUserByName(GetUserByNameRequest request)
		{
			return Serve(request, _ => new RuleUserResponse(ToRuleUser(_store.FindUser(request.Username))));
		}
	}
}
