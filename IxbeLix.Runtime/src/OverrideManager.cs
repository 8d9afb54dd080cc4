#region

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Data.Rest;

#endregion

namespace IxbeLix.Runtime {
	public sealed class OverrideManager {
		private const string AppConfigPrefix = "ixbelix:runtime:overrides:";

		private readonly RuleSession _ruleSession;
		private readonly List<RuleSessionOverride> _overrides;

		/// <summary>
		/// Builds the override list, then applies any matching app settings, so a session starts
		/// with configuration overrides already in place.
		/// </summary>
		internal OverrideManager(RuleSession ruleSession, RuleApplicationDef ruleAppDef) {
			_ruleSession = ruleSession;
			_overrides = new List<RuleSessionOverride>();

			ApplyConfigurationOverrides(ruleAppDef);
		}

		#region IOverrideInfo definition
		
		private interface IOverrideInfo {
			string DataElementName { get; }
		}

		#endregion

		#region RestAuthenticationTypeOverrideInfo definition

		private sealed class RestAuthenticationTypeOverrideInfo : IOverrideInfo {
			public RestAuthenticationTypeOverrideInfo(string endPointName) {
				DataElementName = endPointName;
			}

			#region IOverrideInfo Members

			public string DataElementName { get; }

			#endregion

			public string AuthenticationType { get; set; }
			public string RestServiceUserName { get; set; }
			public string RestServicePassword { get; set; }
			public string RestServiceDomain { get; set; }
		}

		#endregion

		#region RestServiceX509CertificateOverrideInfo definition

		private sealed class RestServiceX509CertificateOverrideInfo : IOverrideInfo {
			public RestServiceX509CertificateOverrideInfo(string endPointName) {
				DataElementName = endPointName;
			}

			#region IOverrideInfo Members

			public string DataElementName { get; }

			#endregion

			public string RestServiceX509CertificatePath { get; set; }

			public string RestServiceX509CertificatePassword { get; set; }
		}

		#endregion

		#region RestOperationHeaderOverrideInfo definition

		private sealed class RestOperationHeaderOverrideInfo : IOverrideInfo {
			public RestOperationHeaderOverrideInfo(string dataElementName) {
				DataElementName = dataElementName;
				Headers = new List<HttpHeader>();
			}

			#region IOverrideInfo Members

			public string DataElementName { get; }

			#endregion

			public List<HttpHeader> Headers { get; }
		}

		#endregion

		#region OverrideNames definition

		private static class OverrideNames {
			public static class DatabaseConnection {
				public const string ConnectionString = "connectionstring";
			}

			public static class RestOperation {
				public const string UriTemplate = "uritemplate";
				public const string Body = "body";
				public const string Headers = "headers";
			}

			public static class RestService {
				public const string RootUrl = "restservicerooturl";
				public const string AllowUntrustedCertificates = "restserviceallowuntrustedcertificates";
				public const string AuthenticationType = "authenticationtype";
				public const string Username = "restserviceusername";
				public const string Password = "restservicepassword";
				public const string Domain = "restservicedomain";
				public const string X509CertificatePath = "restservicex509certificatepath";
				public const string X509CertificatePassword = "restservicex509certificatepassword";
			}

			public static class SendMailServer {
				public const string ServerAddress = "serveraddress";
			}

			public static class SqlQuery {
				public const string Query = "query";
			}

			public static class Table {
				public const string TableSettings = "tablesettings";
			}

			public static class ValueList {
				public const string ValueListItems = "valuelistitems";

				public static class ValueListItemMembers {
					public const string ValueListItem = "ValueListItem";
					public const string DisplayText = "DisplayText";
					public const string Value = "Value";
				}
			}

			public static class WebService {
				public const string ServiceUriOverride = "serviceurioverride";
				public const string WsdlUri = "wsdluri";
				public const string MaxReceivedMessageSize = "webservicemaxreceivedmessagesize";
			}

			public static class XPathDocument {
				public const string InlineXml = "inlinexml";
			}

			public static class XmlDocument {
				public const string XmlPath = "xmlpath";
			}

			public static class XmlSchema {
				public const string XsdPath = "xsdpath";
				public const string EnableXsdValidation = "enablexsdvalidation";
			}
		}

		#endregion

		#region Properties

		public Collection<RuleSessionOverride> ConfiguredOverrides {
			get {
				// Returns a snapshot with the newest override first; changing it does not change
				// the tracked list.
				return new Collection<RuleSessionOverride>(_overrides.ToArray().Reverse());
			}
		}

		#endregion

		private T GetDataInfo<T>(string name, string exceptionMessage) where T : IDataInfo {
			// Names match case-sensitively. SingleOrDefault throws if two data infos of the same
			// type share a name.
			T info = _ruleSession.RuleApplicationInfo.DataInfos
				.OfType<T>().SingleOrDefault(i => i.Name.Equals(name));
			if (info == null) {
				throw new InvalidOperationException(exceptionMessage + ": " + name);
			}
			return info;
		}

		/// <summary>
		/// Reads overrides from the process's appSettings; keys must start with the prefix in its
		/// exact case.
		/// </summary>
		private void ApplyConfigurationOverrides(RuleApplicationDef ruleAppDef) {
			// Look for app settings overrides in the app configuration file.
			var overrideKeys = ConfigurationManager.AppSettings.AllKeys.Where(key => key.StartsWith(AppConfigPrefix, StringComparison.Ordinal)).ToList();
			if (overrideKeys.Count == 0)
				return;

			var overrideInfos = new Dictionary<string, IOverrideInfo>();
			foreach (var key in overrideKeys) {
				var value = ConfigurationManager.AppSettings[key];
				// Keys whose value is null are skipped, since every override method rejects a
				// missing value.
				if (value != null) {
					ApplyOverride(ruleAppDef, overrideInfos, key, value);
				}
			}

			// Gathered REST parts are applied only after every key, so a username read before its
			// authentication type still ends up in one call.
			ApplyOverrideInfo(overrideInfos);
		}

		/// <summary>
		/// Applies the combined REST authentication, certificate and header overrides gathered
		/// while reading keys.
		/// </summary>
		private void ApplyOverrideInfo(Dictionary<string, IOverrideInfo> overrideInfos) {
			foreach (var overrideInfo in overrideInfos.Values) {
				if (overrideInfo is RestAuthenticationTypeOverrideInfo) {
					var authInfo = (RestAuthenticationTypeOverrideInfo) overrideInfo;
					OverrideRestServiceAuthentication(authInfo.DataElementName, authInfo.AuthenticationType, authInfo.RestServiceUserName, authInfo.RestServicePassword, authInfo.RestServiceDomain);
				} else if (overrideInfo is RestServiceX509CertificateOverrideInfo) {
					var x509CertInfo = (RestServiceX509CertificateOverrideInfo) overrideInfo;
					OverrideRestServiceX509Certificate(x509CertInfo.DataElementName, x509CertInfo.RestServiceX509CertificatePath, x509CertInfo.RestServiceX509CertificatePassword);
				} else if (overrideInfo is RestOperationHeaderOverrideInfo) {
					var headerInfo = (RestOperationHeaderOverrideInfo) overrideInfo;
					foreach (var headerValue in headerInfo.Headers) {
						OverrideRestOperationHeader(headerInfo.DataElementName, headerValue.HeaderName, headerValue.HeaderValue);
					}
		        }
			}
		}

		private void ApplyOverride(RuleApplicationDef ruleAppDef, Dictionary<string, IOverrideInfo> overrideInfos, string overrideKey, string value) {
			// Break the app setting override key into components.
			var overrideComponents = overrideKey.Split(':');
			var entityName = GetDefNameFromOverrideKey(overrideComponents);
			// Key layout is prefix parts 0-2, then part 3 as the element name and part 5 as the
			// property; part 4 is not read. Example:
			// "ixbelix:runtime:overrides:Orders:x:connectionstring" gives name "Orders" and
			// property "connectionstring". The property is lower-cased, so its case in the key
			// does not matter, but the name keeps its case.
			var overrideProperty = overrideComponents[5].ToLower();

			// Early exit if the particular override element does not exist in the rule app.
			if (!AppSettingOverrideIsEndPoint(overrideProperty) || !ruleAppDef.EndPoints.Contains(entityName))
			{
				if (!AppSettingOverrideIsDataElement(overrideProperty) || !ruleAppDef.DataElements.Contains(entityName))
				{
					return;
				}
			}
	
			switch (overrideProperty) {
				case OverrideNames.DatabaseConnection.ConnectionString:
					OverrideDatabaseConnection(entityName, value);
					break;
				case OverrideNames.RestService.RootUrl:
					OverrideRestServiceRootUrl(entityName, value);
					break;
				case OverrideNames.RestService.AllowUntrustedCertificates:
					bool allowUntrustedCertificates;
					if (!bool.TryParse(value, out allowUntrustedCertificates))
						throw new ConfigurationErrorsException("Invalid boolean value for RestServiceAllowUntrustedCertificates app setting override: " + overrideKey);
					OverrideRestServiceAllowUntrustedCertificates(entityName, allowUntrustedCertificates);
					break;
				case OverrideNames.RestService.AuthenticationType:
					// Authentication parts can arrive as separate keys in any order, so they are
					// gathered per name and applied together after all keys are read.
					GetOrCreateOverrideInfo<RestAuthenticationTypeOverrideInfo>(overrideInfos, entityName).AuthenticationType = value;
					break;
				case OverrideNames.RestService.Username:
					GetOrCreateOverrideInfo<RestAuthenticationTypeOverrideInfo>(overrideInfos, entityName).RestServiceUserName = value;
					break;
				case OverrideNames.RestService.Password:
					GetOrCreateOverrideInfo<RestAuthenticationTypeOverrideInfo>(overrideInfos, entityName).RestServicePassword = value;
					break;
				case OverrideNames.RestService.Domain:
					GetOrCreateOverrideInfo<RestAuthenticationTypeOverrideInfo>(overrideInfos, entityName).RestServiceDomain = value;
					break;
				case OverrideNames.RestService.X509CertificatePath:
					GetOrCreateOverrideInfo<RestServiceX509CertificateOverrideInfo>(overrideInfos, entityName).RestServiceX509CertificatePath = value;
					break;
				case OverrideNames.RestService.X509CertificatePassword:
					GetOrCreateOverrideInfo<RestServiceX509CertificateOverrideInfo>(overrideInfos, entityName).RestServiceX509CertificatePassword = value;
					break;
				case OverrideNames.SendMailServer.ServerAddress:
					OverrideMailServerConnection(entityName, value);
					break;
				case OverrideNames.WebService.ServiceUriOverride:
					OverrideWebServiceAddress(entityName, value);
					break;
				case OverrideNames.WebService.WsdlUri:
					OverrideWebServiceWsdlAddress(entityName, value);
					break;
				case OverrideNames.WebService.MaxReceivedMessageSize:
					var maxSize = 0;
					if (!Int32.TryParse(value, out maxSize))
						throw new ConfigurationErrorsException("Invalid int32 value for WebServiceMaxReceivedMessageSize app setting override: " + overrideKey);
					OverrideWebServiceMaxReceivedMessageSize(entityName, maxSize);
					break;
				case OverrideNames.XmlDocument.XmlPath:
					OverrideXmlDocumentPath(entityName, value);
					break;
				case OverrideNames.XmlSchema.XsdPath:
					OverrideXmlSchema(entityName, value);
					break;
				case OverrideNames.XmlSchema.EnableXsdValidation:
					bool enableXsdValidation;
					if (!bool.TryParse(value, out enableXsdValidation))
						throw new ConfigurationErrorsException("Invalid boolean value for EnableXsdValidation app setting override: " + overrideKey);
					OverrideXmlSchemaValidation(entityName, enableXsdValidation);
					break;
				case OverrideNames.ValueList.ValueListItems:
					var valueList = DeserializeValueList(value);
					OverrideValueList(entityName, valueList);
					break;
				case OverrideNames.Table.TableSettings:
					// Only the inline data table of the deserialized settings is used; the rest of
					// the settings object is ignored.
					var tableSettings = (TableSettings) XmlSerializationUtility.GetObjectFromXmlString(value, typeof (TableSettings));

					OverrideTable(entityName, tableSettings.InlineDataTable);
					break;
				case OverrideNames.XPathDocument.InlineXml:
					XPathDocument inlineXml;
					// The reader is disposed here because XPathDocument has read the whole input
					// by the time its constructor returns.
					using(var reader = XmlReader.Create(new StringReader(value))) {
						inlineXml = new XPathDocument(reader);
					}
					OverrideXmlDocument(entityName, inlineXml);
					break;
				case OverrideNames.SqlQuery.Query:
					OverrideSqlQuery(entityName, value);
					break;
				case OverrideNames.RestOperation.UriTemplate:
					OverrideRestOperationUriTemplate(entityName, value);
					break;
				case OverrideNames.RestOperation.Body:
					OverrideRestOperationBody(entityName, value);
					break;
				case OverrideNames.RestOperation.Headers:
					// Header keys carry the header name as part 6, as in
					// "...:Orders:x:headers:Accept"; a headers key without it is dropped.
					if (overrideComponents.Length >= 7) {
						GetOrCreateOverrideInfo<RestOperationHeaderOverrideInfo>(overrideInfos, entityName).Headers.Add(new HttpHeader(overrideComponents[6], value));
					}
					break;
			}
		}

		/// <summary>
		/// At least six parts are needed because part 5 holds the property; a shorter key is a
		/// configuration error.
		/// </summary>
		private static string GetDefNameFromOverrideKey(string[] overrideComponents) {
			if (overrideComponents.Length > 5) {
				return overrideComponents[3];
			}
			throw new ConfigurationErrorsException("Invalid app setting override format: " + string.Join(":", overrideComponents));
		}

		private static bool AppSettingOverrideIsDataElement(string overrideProperty) {
			switch (overrideProperty) {
				case OverrideNames.ValueList.ValueListItems:
				case OverrideNames.Table.TableSettings:
				case OverrideNames.XPathDocument.InlineXml:
				case OverrideNames.SqlQuery.Query:
				case OverrideNames.RestOperation.UriTemplate:
				case OverrideNames.RestOperation.Body:
				case OverrideNames.RestOperation.Headers:
					return true;
				default:
					return false;
			}
		}

		private static bool AppSettingOverrideIsEndPoint(string overrideProperty) {
			switch (overrideProperty) {
				// Database
				case OverrideNames.DatabaseConnection.ConnectionString:

				// Web service
				case OverrideNames.RestService.RootUrl:
				case OverrideNames.RestService.AuthenticationType:
				case OverrideNames.WebService.ServiceUriOverride:
				case OverrideNames.RestService.AllowUntrustedCertificates:
				case OverrideNames.RestService.Username:
				case OverrideNames.RestService.Password:
				case OverrideNames.XmlSchema.EnableXsdValidation:
				case OverrideNames.RestService.Domain:
				case OverrideNames.RestService.X509CertificatePath:
				case OverrideNames.RestService.X509CertificatePassword:

				// Mail server
				case OverrideNames.SendMailServer.ServerAddress:

				// SOAP endpoint
				case OverrideNames.WebService.WsdlUri:

				// Xml document path
				case OverrideNames.XmlDocument.XmlPath:

				// Xml schema
				case OverrideNames.XmlSchema.XsdPath:
				case OverrideNames.WebService.MaxReceivedMessageSize:
					return true;
				default:
					return false;
			}
		}
		
        /// <summary>
        /// Reads ValueListItem elements holding DisplayText and Value children. Each closing
        /// ValueListItem adds one pair, so both lists stay the same length. A missing child adds
        /// null for that item, and a value is not carried into the next item because both are
        /// reset.
        /// </summary>
        private static ValueList DeserializeValueList(string valueListOverrideXml) {
            using (var sr = new StringReader(valueListOverrideXml))
            using (var reader = XmlReader.Create(sr)) {
				var values = new List<string>();
				var displayTexts = new List<string>();
				string displayText = null;
				string value = null;
				while (!reader.EOF)
				{
					// MoveToContent skips whitespace, comments and processing instructions, so the
					// switch only sees elements, text and end tags.
					reader.MoveToContent();
					switch (reader.Name)
					{
						case OverrideNames.ValueList.ValueListItemMembers.ValueListItem:
							if (reader.NodeType == XmlNodeType.EndElement)
							{
								values.Add(value);
								displayTexts.Add(displayText);

								displayText = null;
								value = null;
							}

							reader.Read();
							break;
						case OverrideNames.ValueList.ValueListItemMembers.DisplayText:
							// ReadElementContentAsString moves past the end tag, so no extra Read
							// is needed in this branch.
							displayText = reader.ReadElementContentAsString();
							break;
						case OverrideNames.ValueList.ValueListItemMembers.Value:
							value = reader.ReadElementContentAsString();
							break;
						default:
							reader.Read();
							break;
					}
				}
				return ValueList.New(values, displayTexts);
			}
		}

		/// <summary>
		/// Infos are keyed by element name only. If two kinds of gathered override use the same
		/// name, the cast fails with InvalidCastException.
		/// </summary>
		private static T GetOrCreateOverrideInfo<T>(Dictionary<string, IOverrideInfo> overrideInfos, string endPointName) where T : IOverrideInfo {
			IOverrideInfo info;
			if (overrideInfos.TryGetValue(endPointName, out info)) {
				return (T)info;
			}
			if (typeof(T) == typeof(RestAuthenticationTypeOverrideInfo)) {
				info = new RestAuthenticationTypeOverrideInfo(endPointName);
			} else if (typeof(T) == typeof(RestServiceX509CertificateOverrideInfo)) {
				info = new RestServiceX509CertificateOverrideInfo(endPointName);
			} else if (typeof(T) == typeof(RestOperationHeaderOverrideInfo)) {
				info = new RestOperationHeaderOverrideInfo(endPointName);
			} else {
				throw new NotSupportedException("Override type '" + typeof(T).Name + "' not supported.");
			}
			// The new info is stored before it is returned, so later keys for the same name update
			// the same object.
			overrideInfos[endPointName] = info;
			return (T)info;
		}

		#region Database Connection

		/// <summary>
		/// Overrides rule application setting for database connection by supplying a new connection string.
		/// </summary>
		/// <param name="name">Rule application's name for a database connection object</param>
		/// <param name="connectionString">Connection string to use for the database connection</param>
		public void OverrideDatabaseConnection(string name, string connectionString) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(connectionString)) {
				throw new ArgumentNullException("connectionString");
			}

			var connectionInfo = GetDataInfo<IDatabaseConnectionInfo>(name, "Database endpoint not found ixbelix application");
			
			// Each override follows the same order: apply it to the data provider, record a
			// RuleSessionOverride whose delegate undoes it, then reset working memory so later
			// runs do not reuse data loaded through the old setting.
			_ruleSession.DataProvider.OverrideDatabaseConnection(connectionInfo, connectionString);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.DatabaseConnection,
				name,
				"ConnectionString",
				connectionString,
				() => _ruleSession.DataProvider.ClearDatabaseConnectionOverride(connectionInfo)));
			_ruleSession.ResetWorkingMemory(); 
		}

		/// <summary>
		/// Overrides rule application setting for database connection by supplying a new <see cref="IDbConnection"/>.
		/// </summary>
		/// <param name="name">Rule application's name for a database connection object</param>
		/// <param name="connection"><see cref="IDbConnection"/> to use</param>
		public void OverrideDatabaseConnection(string name, IDbConnection connection) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (connection == null) {
				throw new ArgumentNullException("connection");
			}

			var connectionInfo = GetDataInfo<IDatabaseConnectionInfo>(name, "Database endpoint not found ixbelix application");

			_ruleSession.DataProvider.OverrideDatabaseConnection(connectionInfo, connection);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.DatabaseConnection,
				name,
				"ConnectionString",
				connection,
				() => _ruleSession.DataProvider.ClearDatabaseConnectionOverride(connectionInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for database connection by supplying a new <see cref="IDbTransaction"/>.
		/// </summary>
		/// <param name="name">Rule application's name for a database connection object</param>
		/// <param name="transaction"><see cref="IDbTransaction"/> to use</param>
		public void OverrideDatabaseConnection(string name, IDbTransaction transaction) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (transaction == null) {
				throw new ArgumentNullException("transaction");
			}

			var connectionInfo = GetDataInfo<IDatabaseConnectionInfo>(name, "Database endpoint not found ixbelix application");

			_ruleSession.DataProvider.OverrideDatabaseConnection(connectionInfo, transaction);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.DatabaseConnection,
				name,
				"ConnectionString",
				transaction,
				() => _ruleSession.DataProvider.ClearDatabaseConnectionOverride(connectionInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region Mail Server

		/// <summary>
		/// Overrides rule application setting for mail server connection by supplying a new server address.
		/// </summary>
		/// <param name="name">Rule application's name for a mail server connection object</param>
		/// <param name="address">New server address</param>
		public void OverrideMailServerConnection(string name, string address) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(address)) {
				throw new ArgumentNullException("address");
			}

			var endPointInfo = GetDataInfo<IMailServerInfo>(name, "Mail server endpoint not found ixbelix application");
			// The address is set on the connection object the provider returns, and the undo
			// delegate clears it on that same object.
			var clientElement = _ruleSession.DataProvider.GetMailServerConnection(endPointInfo);
			clientElement.Override(address);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.MailServerConnection,
				name,
				"ServerAddress",
				address,
				clientElement.ClearOverride));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region Web Service

		/// <summary>
		/// Overrides rule application setting for web service address by supplying a new address.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="address">New service address</param>
		public void OverrideWebServiceAddress(string name, string address) {
			// EndpointAddress throws on a null or non-absolute address before any checks are made.
			OverrideWebServiceAddress(name, new EndpointAddress(address));
		}

		/// <summary>
		/// Overrides rule application setting for web service address by supplying a new endpoint address.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="address">New service endpoint address</param>
		public void OverrideWebServiceAddress(string name, EndpointAddress address) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (address == null) {
				throw new ArgumentNullException("address");
			}
			// Only http and https addresses are accepted, since the SOAP proxy rejects any other
			// scheme.
			if (!address.Uri.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) &&
				!address.Uri.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)) {
				throw IntegrationExceptionFactory.StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices();
			}

			var endPointInfo = GetDataInfo<IWebServiceInfo>(name, "Web service endpoint not found ixbelix application");
			var clientElement = _ruleSession.DataProvider.GetSoapProxy(endPointInfo);
			clientElement.OverrideAddress(address);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.WebServiceAddress,
				name,
				"ServerAddress",
				address,
				clientElement.ClearOverrides));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for web service address by supplying a new binding.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="binding">New service binding</param>
		public void OverrideWebServiceBinding(string name, Binding binding) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (binding == null) {
				throw new ArgumentNullException("binding");
			}
			if (!binding.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) &&
				!binding.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)) {
				throw IntegrationExceptionFactory.StateSoapProxyOnlyHTTPBindingsAreSupportedForWebServices();
			}

			var endPointInfo = GetDataInfo<IWebServiceInfo>(name, "Web service endpoint not found ixbelix application");
			var clientElement = _ruleSession.DataProvider.GetSoapProxy(endPointInfo);
			clientElement.OverrideBinding(binding);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.WebServiceBinding,
				name,
				"WebServiceBinding",
				binding,
				clientElement.ClearOverrides));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for web service message total size
		/// (in bytes) by supplying a new value.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="size">Maximum message size in bytes</param>
		public void OverrideWebServiceMaxReceivedMessageSize(string name, int size) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			// Zero is accepted, and only negative sizes are rejected.
			if (size < 0) {
				throw new ArgumentOutOfRangeException("size");
			}

			var endPointInfo = GetDataInfo<IWebServiceInfo>(name, "Web service endpoint not found ixbelix application");
			var clientElement = _ruleSession.DataProvider.GetSoapProxy(endPointInfo);
			clientElement.OverrideMaxReceivedMessageSize(size);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.WebServiceMaxReceivedMessageSize,
				name,
				"WebServiceMaxReceivedMessageSize",
				size,
				clientElement.ClearOverrides));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for web service by supplying a certificate to use.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="certificateFilePath">Path to a file which contains the public or public/private key pair of the X509Certificate</param>
		public void OverrideWebServiceCertificate(string name, string certificateFilePath) {
			OverrideWebServiceCertificate(name, certificateFilePath, null);
		}

		/// <summary>
		/// Overrides rule application setting for web service by supplying a certificate to use.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="certificateFilePath">Path to a file which contains the public or public/private key pair of the X509Certificate</param>
		/// <param name="certificatePassword">The password required to access the X509 certificate data</param>
		public void OverrideWebServiceCertificate(string name, string certificateFilePath, string certificatePassword) {
			if (string.IsNullOrWhiteSpace(certificateFilePath)) {
				throw new ArgumentNullException("certificateFilePath");
			}

			// The certificate file is loaded right away, so a bad path or password throws here
			// before anything is recorded.
			var certificate = new X509Certificate2(certificateFilePath, certificatePassword);
			OverrideWebServiceCertificate(name, certificate);
		}

		/// <summary>
		/// Overrides rule application setting for web service by supplying a certificate to use.
		/// </summary>
		/// <param name="name">Rule application's name for a web service endpoint</param>
		/// <param name="certificate"><see cref="X509Certificate2"/> to use</param>
		public void OverrideWebServiceCertificate(string name, X509Certificate2 certificate) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (certificate == null) {
				throw new ArgumentNullException("certificate");
			}

			var endPointInfo = GetDataInfo<IWebServiceInfo>(name, "Web service endpoint not found ixbelix application");
			var clientElement = _ruleSession.DataProvider.GetSoapProxy(endPointInfo);
			clientElement.OverrideCertificate(certificate);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.WebServiceCertificate,
				name,
				"WebServiceCertificate",
				certificate,
				clientElement.ClearOverrides));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region SOAP endpoint

		/// <summary>
		/// Overrides rule application setting for SOAP endpoint WSDL address by supplying a new address.
		/// </summary>
		/// <param name="name">Rule application's name for a SOAP endpoint</param>
		/// <param name="wsdlUri">URI of the web service's WSDL definition</param>
		public void OverrideWebServiceWsdlAddress(string name, string wsdlUri) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(wsdlUri)) {
				throw new ArgumentNullException("wsdlUri");
			}

			var endPointInfo = GetDataInfo<IWebServiceInfo>(name, "Web service endpoint not found ixbelix application");
			var clientElement = _ruleSession.DataProvider.GetSoapProxy(endPointInfo);
			clientElement.OverrideWsdlUri(wsdlUri);
			_overrides.Add(new RuleSessionOverride(
				OverrideType.WebServiceWsdlUri,
				name,
				"WsdlUri",
				wsdlUri,
				clientElement.ClearOverrides));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region XML Document

		/// <summary>
		/// Overrides rule application setting for XML document path by supplying a new path.
		/// </summary>
		/// <param name="name">Rule application's name for an XML document path object</param>
		/// <param name="xmlDocumentPath">New path location</param>
		public void OverrideXmlDocumentPath(string name, string xmlDocumentPath) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(xmlDocumentPath)) {
				throw new ArgumentNullException("xmlDocumentPath");
			}

			var xmlDocPathInfo = GetDataInfo<IXmlDocumentPathInfo>(name, "XML document path end point not found ixbelix application");
			_ruleSession.DataProvider.OverrideXmlDocumentPath(xmlDocPathInfo, xmlDocumentPath);
			_overrides.Add(new RuleSessionOverride(OverrideType.XmlDocumentPath, name, "XmlPath", xmlDocumentPath,
				() => _ruleSession.DataProvider.ClearXmlDocumentPathOverride(xmlDocPathInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region XML Schema

		/// <summary>
		/// Overrides rule application setting for XML schema (.xsd file) validation
		/// </summary>
		/// <param name="name">Rule application's name for an XML document object</param>
		/// <param name="enableXsdValidation">A value indicating whether or not the document should undergo XSD validation when it is loaded and parsed</param>
		public void OverrideXmlSchemaValidation(string name, bool enableXsdValidation) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}

			// Schema overrides are looked up and cleared by element name rather than by a data
			// info object.
			var xmlDocInfo = _ruleSession.RuleApplicationInfo.GetSchemaEndPointXmlInfo(name);
			_ruleSession.DataProvider.GetXmlSchemaValidationSettings(xmlDocInfo).ValidateOnReadXml = enableXsdValidation;
			_overrides.Add(new RuleSessionOverride(OverrideType.XmlSchemaValidation, name, "EnableXsdValidation",
				String.Format("enableXsdValidation = {0}", enableXsdValidation),
				() => _ruleSession.DataProvider.ClearXmlSchemaOverride(name)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for XML schema (.xsd file) validation
		/// </summary>
		/// <param name="name">Rule application's name for an XML document object</param>
		/// <param name="xsdPath">Path to the XML schema file (.xsd) to use instead</param>
		public void OverrideXmlSchema(string name, string xsdPath) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(xsdPath)) {
				throw new ArgumentNullException("xsdPath");
			}

			// The schema file is loaded and compiled only when the lazy value is first used, so a
			// bad path or schema fails at that point and not here.
			_ruleSession.DataProvider.OverrideXmlSchemaValidationSettings(name, new Lazy<XmlSchemaSet>(() => {
				var schemaSet = XsdLoader.LoadXmlSchemaFromUri(xsdPath);
				schemaSet.Compile();
				return schemaSet;
			}));
			_overrides.Add(new RuleSessionOverride(OverrideType.XmlSchema, name, "XsdPath", xsdPath,
				() => _ruleSession.DataProvider.ClearXmlSchemaOverride(name)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for XML schema (.xsd file) validation
		/// </summary>
		/// <param name="name">Rule application's name for an XML document object</param>
		/// <param name="schemaSet">Compiled XML schema set to use instead</param>
		public void OverrideXmlSchema(string name, XmlSchemaSet schemaSet) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (schemaSet == null) {
				throw new ArgumentNullException("schemaSet");
			}
			// An empty set is rejected because validation would have no schema to check against.
			if (schemaSet.Count == 0) {
				throw new ArgumentException("No schema found in set.", "schemaSet");
			}

			_ruleSession.DataProvider.OverrideXmlSchemaValidationSettings(name, new Lazy<XmlSchemaSet>(() => schemaSet));
			_overrides.Add(new RuleSessionOverride(OverrideType.XmlSchema, name, "Schema", schemaSet,
				() => _ruleSession.DataProvider.ClearXmlSchemaOverride(name)));
			_ruleSession.ResetWorkingMemory();
		}
		#endregion

		#region REST Service

		/// <summary>
		/// Overrides rule application setting for REST service endpoint root URL.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="rootUrl">New service endpoint URL</param>
		public void OverrideRestServiceRootUrl(string name, string rootUrl) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(rootUrl)) {
				throw new ArgumentNullException("rootUrl");
			}

			var restServiceInfo = GetDataInfo<IRestServiceInfo>(name, "REST service not found ixbelix application");
			_ruleSession.DataProvider.GetRestServiceSettings(restServiceInfo).OverrideRootUrl(rootUrl);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceRootUrl, name, "RestServiceRootUrl", rootUrl,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for allowing untrusted REST endpoint SSL certificate.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="allowUntrustedCertificates">New setting to allow untrusted certificates</param>
		public void OverrideRestServiceAllowUntrustedCertificates(string name, bool allowUntrustedCertificates) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}

			var restServiceInfo = GetDataInfo<IRestServiceInfo>(name, "REST service not found ixbelix application");
			_ruleSession.DataProvider.GetRestServiceSettings(restServiceInfo).OverrideAllowUntrustedCertificates(allowUntrustedCertificates);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceAllowUntrustedCertificates, name, "RestServiceAllowUntrustedCertificates", allowUntrustedCertificates,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for REST service endpoint authentication.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="restServiceAuthenticationType">REST service endpoint authentication type</param>
		/// <param name="userName">REST service endpoint authentication user name</param>
		/// <param name="password">REST service endpoint authentication password</param>
		/// <param name="domain">REST service endpoint authentication domain</param>
		public void OverrideRestServiceAuthentication(string name, string restServiceAuthenticationType, string userName, string password, string domain) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(restServiceAuthenticationType)) {
				throw new ArgumentNullException("restServiceAuthenticationType");
			}

			var restServiceInfo = GetDataInfo<IRestServiceInfo>(name, "REST service not found ixbelix application");
			// One call sets all four parts, but each is recorded as its own entry. Each undo
			// clears the whole REST service override, including its root URL and certificate
			// settings.
			_ruleSession.DataProvider.GetRestServiceSettings(restServiceInfo).OverrideAuthentication(restServiceAuthenticationType, userName, password, domain);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceAuthenticationType, name, "AuthenticationType", restServiceAuthenticationType,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceAuthenticationType, name, "RestServiceUserName", userName,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceAuthenticationType, name, "RestServicePassword", password,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceAuthenticationType, name, "RestServiceDomain", domain,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for REST service endpoint client X.509 certificate.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="x509CertificatePath">The path name to a .PFX file on disk which represents x509 client credentials</param>
		/// <param name="x509CertificatePassword">The password to the X.509 client certificate on disk</param>
		public void OverrideRestServiceX509Certificate(string name, string x509CertificatePath, string x509CertificatePassword) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}

			var restServiceInfo = GetDataInfo<IRestServiceInfo>(name, "REST service not found ixbelix application");
			_ruleSession.DataProvider.GetRestServiceSettings(restServiceInfo).OverrideX509CertificatePath(x509CertificatePath, x509CertificatePassword);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceX509CertificatePath, name, "RestServiceX509CertificatePath", x509CertificatePath,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_overrides.Add(new RuleSessionOverride(OverrideType.RestServiceX509CertificatePath, name, "RestServiceX509CertificatePassword", x509CertificatePassword,
				() => _ruleSession.DataProvider.ClearRestServiceOverride(restServiceInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region REST Operation

		/// <summary>
		/// Overrides rule application setting for REST service operation URI template
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="uriTemplate">URI template for the REST service operation</param>
		public void OverrideRestOperationUriTemplate(string name, string uriTemplate) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(uriTemplate)) {
				throw new ArgumentNullException("uriTemplate");
			}

			var restOperationInfo = GetDataInfo<IRestOperationInfo>(name, "REST operation not found ixbelix application");
			var restOperationSettings = _ruleSession.DataProvider.GetRestOperationSettings(restOperationInfo);
			restOperationSettings.OverrideUriTemplate(uriTemplate);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestOperationUriTemplate, name, "RestOperationUriTemplate", uriTemplate,
				() => restOperationSettings.OverrideUriTemplate(restOperationInfo.UriPrototype)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for REST service operation request body.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="body">URL encoded request body</param>
		public void OverrideRestOperationBody(string name, string body) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(body)) {
				throw new ArgumentNullException("body");
			}

			var restOperationInfo = GetDataInfo<IRestOperationInfo>(name, "REST operation not found ixbelix application");
			var restOperationSettings = _ruleSession.DataProvider.GetRestOperationSettings(restOperationInfo);
			restOperationSettings.OverrideBody(body);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestOperationBody, name, "RestOperationBody", body,
				() => restOperationSettings.OverrideBody(restOperationInfo.BodyPrototype)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for REST service operation HTTP headers.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="headers">A set of HTTP headers</param>
		public void OverrideRestOperationHeaders(string name, IEnumerable<HttpHeader> headers) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (headers == null) {
				throw new ArgumentNullException("headers");
			}

			var restOperationInfo = GetDataInfo<IRestOperationInfo>(name, "REST operation not found ixbelix application");
			var restOperationSettings = _ruleSession.DataProvider.GetRestOperationSettings(restOperationInfo);
			restOperationSettings.OverrideHeaders(headers);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestOperationHeaders, name, "RestOperationHeaders", headers,
				() => restOperationSettings.OverrideHeaders(restOperationInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		/// <summary>
		/// Overrides rule application setting for REST service operation HTTP headers.
		/// </summary>
		/// <param name="name">Rule application's name for a REST service endpoint</param>
		/// <param name="headerName">HTTP header name</param>
		/// <param name="headerValue">HTTP header value</param>
		public void OverrideRestOperationHeader(string name, string headerName, string headerValue) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (headerName == null) {
				throw new ArgumentNullException("headerName");
			}

			var restOperationInfo = GetDataInfo<IRestOperationInfo>(name, "REST operation not found ixbelix application");
			var restOperationSettings = _ruleSession.DataProvider.GetRestOperationSettings(restOperationInfo);
			restOperationSettings.OverrideHeader(headerName, headerValue);
			_overrides.Add(new RuleSessionOverride(OverrideType.RestOperationHeaders, name, "RestOperationHeader", new HttpHeader(headerName, headerValue),
				() => {
						// Undo restores only this header from the operation's definition and
						// leaves other header overrides in place.
						restOperationSettings.RevertHeader(headerName, restOperationInfo);
				}));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region Inline Table

		/// <summary>
		/// Overrides rule application setting for a synthetic table-type element by supplying a new inline data table.
		/// </summary>
		/// <param name="name">Rule application's name for a table element</param>
		/// <param name="table">Inline data table for the table element</param>
		public void OverrideTable(string name, DataTable table) {
			OverrideTable(name, table, null);
		}

		/// <summary>
		/// Overrides rule application setting for a synthetic table-type element by supplying a new inline data table.
		/// </summary>
		/// <param name="name">Rule application's name for a table element</param>
		/// <param name="table">Inline data table for the table element</param>
		/// <param name="versionName">Specific version of the table to override. If not specified, will override the current table version.</param>
		public void OverrideTable(string name, DataTable table, string versionName) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (table == null) {
				throw new ArgumentNullException("table");
			}
			
			// A version name is allowed only when the rule application uses versions; an empty
			// string counts as no version.
			if (!string.IsNullOrEmpty(versionName) && !_ruleSession.GetRuleApplicationDef().UseRuleVersions) {
				throw new InvalidOperationException("Version name '" + versionName + "' not found ixbelix application because 'Use version' is not turned on.");
			}

			var messageOnFailure = "Inline table not found ixbelix application";
			var tableInfo = GetDataInfo<ITableInfo>(name, messageOnFailure);

			// Only tables whose matching version is an inline table can be overridden, and the
			// error for this case matches the one for a missing table.
			if(!(tableInfo.GetMatchingVersion(versionName) is InlineTableVersionInfo)) {
				throw new InvalidOperationException(messageOnFailure + ": " + name);
			}

			_ruleSession.DataProvider.OverrideInlineTable(tableInfo, versionName, table);

			// An empty versionName is not null, so it is recorded as a versioned override.
			if(versionName != null) {
				_overrides.Add(new RuleSessionOverride(OverrideType.InlineTable, name, "InlineTableVersionName", versionName, table,
				() => _ruleSession.DataProvider.ClearInlineTableOverride(tableInfo, versionName)));
			}
			else {
				_overrides.Add(new RuleSessionOverride(OverrideType.InlineTable, name, "InlineTable", table,
					() => _ruleSession.DataProvider.ClearInlineTableOverride(tableInfo, null)));
			}
			
			_ruleSession.ResetWorkingMemory();
		}
		#endregion

		#region Inline XML Document

		/// <summary>
		/// Overrides rule application setting for a synthetic XML document-type element by supplying a new inline XML document.
		/// </summary>
		/// <param name="name">Rule application's name for an XML document element</param>
		/// <param name="xml">Inline XML object for the XML document element</param>
		public void OverrideXmlDocument(string name, XPathDocument xml) {
			OverrideXmlDocument(name, xml, null);
		}

		/// <summary>
		/// Overrides rule application setting for a synthetic XML document-type element by supplying a new inline XML document.
		/// </summary>
		/// <param name="name">Rule application's name for an XML document element</param>
		/// <param name="xml">Inline XML object for the XML document element</param>
		/// <param name="versionName">Specific version of the XML document to override. If not specified, will override the current XML document version.</param>
		public void OverrideXmlDocument(string name, XPathDocument xml, string versionName) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (xml == null) {
				throw new ArgumentNullException("xml");
			}

			var messageOnFailure = "Inline XML document not found ixbelix application";
			var xmlInfo = GetDataInfo<IXmlDocumentInfo>(name, messageOnFailure);

			if(!(xmlInfo.GetMatchingVersion(versionName) is IInlineXmlDocumentVersionInfo)) {
				throw new InvalidOperationException("Inline XML document '" + name + "' not found ixbelix application.");
			}

			_ruleSession.DataProvider.OverrideInlineXmlDocument(xmlInfo, versionName, xml);

			if (versionName != null) {
				_overrides.Add(new RuleSessionOverride(OverrideType.InlineXmlDocument, name, "InlineXmlDocumentVersionName", versionName,
					xml, () => _ruleSession.DataProvider.ClearInlineXmlDocumentOverride(xmlInfo, versionName)));
			}
			else {
				_overrides.Add(new RuleSessionOverride(OverrideType.InlineXmlDocument, name, "InlineXmlDocument", xml,
					() => _ruleSession.DataProvider.ClearInlineXmlDocumentOverride(xmlInfo, null)));
			}

			_ruleSession.ResetWorkingMemory();
		}
		#endregion

		#region Inline Value List

		/// <summary>
		/// Overrides rule application setting for a value list-type element by supplying a new list of values and optionally display texts.
		/// </summary>
		/// <param name="name">Rule application's name for a value list element</param>
		/// <param name="list">A <see cref="ValueList"/> containing the values and optionally display texts to be used instead</param>
		public void OverrideValueList(string name, ValueList list) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (list == null) {
				throw new ArgumentNullException("list");
			}

			var inlineValueListInfo = GetDataInfo<IInlineValueListInfo>(name, "Inline value list not found ixbelix application");

			// Value-only lists are passed without display texts so the provider keeps them as
			// plain values.
			if (list.IsValueOnly) {
				_ruleSession.DataProvider.OverrideInlineValueList(inlineValueListInfo, list.Select(item => item.Value));
			} else {
				_ruleSession.DataProvider.OverrideInlineValueList(inlineValueListInfo, list.Select(item => Tuple.Create(item.Value, item.DisplayText)));
			}

			_overrides.Add(new RuleSessionOverride(OverrideType.InlineValueList, name, "InlineValueList", list,
				() => _ruleSession.DataProvider.ClearInlineValueListOverride(inlineValueListInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region SQL Query Override

		/// <summary>
		/// Overrides rule application setting for a SQL query element by supplying a new query.
		/// </summary>
		/// <param name="name">Rule application's name for a SQL query element</param>
		/// <param name="query">SQL query string for the SQL query element</param>
		public void OverrideSqlQuery(string name, string query) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(query)) {
				throw new ArgumentNullException("query");
			}

			var queryInfo = GetDataInfo<ISqlQueryInfo>(name, "SqlQueryDef not found ixbelix application");
			_ruleSession.DataProvider.OverrideSqlQuery(queryInfo, query);
			_overrides.Add(new RuleSessionOverride(OverrideType.SqlQuery, name, "SqlQuery", query,
				() => _ruleSession.DataProvider.ClearSqlQueryOverride(queryInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion

		#region XPath Query Override

		/// <summary>
		/// Overrides rule application setting for an XPath query element by supplying a new query.
		/// </summary>
		/// <param name="name">Rule application's name for an XPath query element</param>
		/// <param name="query">XPath query string for the XPath query element</param>
		public void OverrideXPathQuery(string name, string query) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}
			if (string.IsNullOrWhiteSpace(query)) {
				throw new ArgumentNullException("query");
			}

			var queryInfo = GetDataInfo<IXPathQueryInfo>(name, "XPathQueryDef not found ixbelix application");
			_ruleSession.DataProvider.OverideXPathQuery(queryInfo, query);
			_overrides.Add(new RuleSessionOverride(OverrideType.XPathQuery, name, "XPathQuery", query,
				() => _ruleSession.DataProvider.ClearXPathQueryOverride(queryInfo)));
			_ruleSession.ResetWorkingMemory();
		}

		#endregion
		
		/// <summary>
		/// Clears all the overrides applied to the rule application.
		/// </summary>
		public void Clear() {
			// Undoes overrides oldest first. Several entries can clear the same target, and each
			// clear runs again for it.
			foreach (var @override in _overrides) {
				@override.Clear();
			}
			_overrides.Clear();
		}

		/// <summary>
		/// Applies a collection of override directives on the rule session rule application.
		/// </summary>
		/// <param name="overrides">Collection whose key is the override entity/entry and value is the override value.</param>
		public void ApplyConfigurationOverrides(IEnumerable<KeyValuePair<string, string>> overrides) {
			// Keys must use the same colon layout as the app settings keys, but they need not
			// start with the prefix.
			var overrideInfos = new Dictionary<string, IOverrideInfo>();
			var ruleAppDef = _ruleSession.GetRuleApplicationDef();
			foreach (var @override in overrides) {
				ApplyOverride(ruleAppDef, overrideInfos, @override.Key, @override.Value);
			}

			ApplyOverrideInfo(overrideInfos);
		}
	}
}
