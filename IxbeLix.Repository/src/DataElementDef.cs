using System;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Base class for the data elements of a rule application: tables, value lists, queries, XML
	/// documents and data folders.
	/// </summary>
	[XmlInclude(typeof(TableDef)), XmlInclude(typeof(ValueLists.InlineValueListDef)), XmlInclude(typeof(ValueLists.SqlValueListDef)), XmlInclude(typeof(SqlQueryDef)), XmlInclude(typeof(XmlDocumentDef)), XmlInclude(typeof(XPathQueryDef)), XmlInclude(typeof(RestOperationDef)), XmlInclude(typeof(DataFolderDef)), XmlInclude(typeof(ListDef))]
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public abstract class DataElementDef : RuleRepositoryDefBase, IPlatformSupport
	{
		[NonSerialized]
		private bool _isCatalogSchema;

		protected DataElementDef()
		{
		}

		protected DataElementDef(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Gets the kind of the data element.
		/// </summary>
		[XmlAttribute]
		public abstract DataElementType DataElementType { get; }

		/// <summary>
		/// Indicates whether this data element's source requires version dates to resolve properly
		/// under the event model.
		/// </summary>
		[XmlIgnore]
		public virtual bool NeedsVersionDatesToResolve
		{
			get { return false; }
		}

		/// <summary>
		/// Gets or sets whether the data element belongs to the catalog schema. Not serialized.
		/// </summary>
		[XmlIgnore]
		public bool IsCatalogSchema
		{
			get { return _isCatalogSchema; }
			set { _isCatalogSchema = value; }
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
					throw new RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof(DataElementDef));
			}
		}

		bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) => SupportsPlatform(platform, out error);

		/// <summary>
		/// By default every platform is supported; subclasses override this to refuse some.
		/// </summary>
		internal virtual bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) { error = null; return true; }
	}
}
