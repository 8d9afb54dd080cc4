using System;
using System.Xml.Schema;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// How the containers bound to one schema endpoint read and write their XML. The info without
	/// an endpoint name stands for the rule application's own (unbound) schema.
	/// </summary>
	internal class SchemaEndPointXmlInfo : IRequiresInfoProvider, IInfo, IDefInfo, ISchemaEndPointXmlInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) { }

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		ISourceDefInfo ISchemaEndPointXmlInfo.SourceDefInfo
		{
			get { return SourceDefInfo; }
		}

		public SourceDefInfo SourceDefInfo { get; set; }

		void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
		{
			SourceDefInfo = sourceDefInfo;
		}

		public Guid SourceDefGuid
		{
			get { return SourceDefInfo != null ? SourceDefInfo.SourceDefGuid : Guid.Empty; }
		}

		public ContainerSerializer Serializer { get; set; }

		/// <summary>
		/// Null for the rule application's own schema.
		/// </summary>
		public string EndPointName { get; set; }

		/// <summary>
		/// Whether the endpoint asks for XML to be validated against its schema when it is read.
		/// </summary>
		public bool EndPointValidateOnReadXml { get; set; }

		public bool ValidateOnReadXml
		{
			get { return EndPointValidateOnReadXml; }
		}

		public bool AllowDuplicateEntityRenderingOnWriteXml { get; set; }

		public bool CreateEntitiesForAnonymousComplexTypes { get; set; }

		public bool BindFieldsToValueLists { get; set; }

		public bool CreateConstraints { get; set; }

		public bool IsDatabaseSchema { get; set; }

		public bool IsUnboundSchema
		{
			get { return EndPointName == null; }
		}

		/// <summary>
		/// True for XML schema and database endpoints, whose XML follows a schema set of their own.
		/// </summary>
		public bool IsXsdBoundSchema
		{
			get
			{
				if (IsUnboundSchema)
					return false;
				var endPoint = _provider.GetRuleApplicationDef().EndPoints[EndPointName];
				return endPoint is XmlSchemaDef || endPoint is DatabaseConnection;
			}
		}

		/// <summary>
		/// The endpoint's schema set, or the rule application's own for the unbound schema.
		/// </summary>
		public XmlSchemaSet ValidatingXmlSchemaSet
		{
			get { return _provider.GetXmlSchemaDefSchemaSet(EndPointName); }
		}
	}
}
