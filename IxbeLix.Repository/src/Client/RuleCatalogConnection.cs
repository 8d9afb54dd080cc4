using System;
using System.Management;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Xml;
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
	public partial class RuleCatalogConnection : IRuleCatalogConnection, IDisposable {
		
		/// <summary>
		/// ComputeSenderMethod provides a MethodInfo that can be used to compute the sender given
		/// a RuleCatalogConnection and Windows identity. This is an odd private member, because it
		/// is only non-null when connected using Windows authentication (via <see cref="RuleCatalogConnection.UseIntegratedSecurity"/>)
		/// and running in a context that has a mechanism for obtaining an IxbeLix user's "sender" via
		/// a Windows identity/connection pair.
		/// </summary>
		private static readonly MethodInfo ComputeSenderMethod;

		private bool _isDisposed;

		#region ResolveComputSender

		/// <summary>
		/// Takes the first non-public static method on WcfCatalogProxy with two parameters whose
		/// second is a WindowsIdentity; it stays null if none matches.
		/// </summary>
		private static void ResolveComputeSender(out MethodInfo method) {
			method = null;

			// Looks for the non-public static method on WcfCatalogProxy that takes two parameters,
			// the second of which is a WindowsIdentity.

			foreach(MethodInfo m in typeof(WcfCatalogProxy).GetMethods(BindingFlags.Static | BindingFlags.NonPublic)) {
				System.Reflection.ParameterInfo[] paramInfo;
				paramInfo = m.GetParameters();
				if(paramInfo.Length == 2 && paramInfo[1].ParameterType == typeof(WindowsIdentity)) {
					method = m;
					break;
				}
			}
		}

		//Resolution specific to method handling Windows integrated security. 
		private static MethodInfo ResolveComputeSender() {
			MethodInfo methodInfo;
			ResolveComputeSender(out methodInfo);
			return methodInfo;
		}

		#endregion

		#region Service XML Serializer Init

		// Some requests that come across the wire to a Service will actually return back the
		// entire RuleApplicationDef object graph. We don't want to force users of the RepositoryAPI
		// to high-maintenance handling of plain XmlElement, nor do we want the overhead of WCF XmlSerializer.
		// So, for the sake of convenience here, we preprocess an XML serializer for RuleApplicationDef
		// which WCF will reuse on every subsequent call.
		static RuleCatalogConnection() {
			// Must run before any constructor reads ComputeSenderMethod; a static constructor
			// guarantees that order.
			ComputeSenderMethod = ResolveComputeSender();
			// Built once so the serializer for RuleApplicationDef is ready before the first call;
			// the instance itself is thrown away.
			new XmlSerializer(typeof(RuleApplicationDef));
		}

		#endregion

		#region Client connection Setting
		
		/// <summary>
		/// Disposes any shared resources used when communicating with the Rule Catalog.
		/// </summary>
		public void Dispose() {
			if(_isDisposed) {
				return;
			}

			// Safe to call more than once; the flag is set only after the proxy is disposed, so if
			// Dispose throws, the next call tries again.
			_proxy.Dispose();
			_isDisposed = true;
		}

		#endregion
	}
}
