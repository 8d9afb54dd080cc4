namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is an XmlDocument.
	/// </summary>
	[Info(typeof(IXmlDocumentDataTypeInfo))]
	internal class XmlDocumentDataTypeInfo : DataTypeInfo, IXmlDocumentDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="XmlDocumentDataTypeInfo"/>.
		/// </summary>
		protected override void Initialize()
		{
			// Always call this so that any info 
			// implementing InitializeNewInfo get's
			// their initialization method called.
			base.Initialize();
			
		}

		/// <summary>
		/// Appends the info usages to the specified info usage table.
		/// </summary>
		/// <param name="infoUsageTable">The info usage table.</param>
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// No usages of its own; only the base class entries are recorded.
			base.AppendInfoUsages(infoUsageTable);
		}

		void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
		{
			// Set only when the info is first created; loaded infos keep their stored value class.
			ValueClass = ValueClass.XmlDocument;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is an xmlDocument.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is an xmlDocument.</value>
		public override bool IsXmlDocument => true;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
		    // Only another XML document, or Null or Unknown, can be assigned.
		    return (info.IsXmlDocument || info.IsNullOrUnknown);
		}
	}
}
