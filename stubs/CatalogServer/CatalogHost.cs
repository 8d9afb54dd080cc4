// Stand-in for the rule catalog server (see README): opens the catalog service on a WCF ServiceHost.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service;

namespace IxbeLix.CatalogServer
{
	/// <summary>
	/// Hosts ICatalogServiceContract at an http address with the binding the client itself uses
	/// for it, over an empty catalog with one administrator.
	/// </summary>
	public static class CatalogHost
	{
		/// <summary>
		/// The object graph limit the host sets on its serializers and tells clients through
		/// GetMaxItemsInObjectGraph.
		/// </summary>
		public const int MaxItemsInObjectGraph = int.MaxValue;

		/// <summary>
		/// Disposing the returned host closes it.
		/// </summary>
		public static IDisposable Open(Uri address, string adminName, string adminPassword)
		{
			var service = new CatalogService(new CatalogStore(adminName, adminPassword));
			var host = new ServiceHost(service, address);
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(ICatalogServiceContract), CatalogProxyFactory.GetWcfEndpointBinding(address), "");
			LargeRuleappWcfConfigurator.Configure(endpoint, MaxItemsInObjectGraph);
			// No help page: Mono serves it on a binding whose transaction flow element leaves a completed
			// TransactionScope on the thread that opens the host.
			host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
			host.Open();
			return host;
		}
	}
}
