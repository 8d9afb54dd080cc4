namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Query.
	/// </summary>
	[Info(typeof(IQueryDataTypeInfo))]
	internal class QueryDataTypeInfo : DataTypeInfo, IQueryDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="QueryDataTypeInfo"/>.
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
			ValueClass = ValueClass.Query;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a query data type.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a query data type.</value>
		public override bool IsQuery => true;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
		    // Only another query, or Null or Unknown, can be assigned; primitives and other
		    // containers are refused.
		    return (info.IsQuery || info.IsNullOrUnknown);
		}
	}
}
