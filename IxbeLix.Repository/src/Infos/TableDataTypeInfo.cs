namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Table.
	/// </summary>
	[Info(typeof(ITableDataTypeInfo))]
	internal class TableDataTypeInfo : DataTypeInfo, ITableDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="TableDataTypeInfo"/>.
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
			ValueClass = ValueClass.Table;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a table.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a table.</value>
		public override bool IsTable => true;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
		    // Only another table, or Null or Unknown, can be assigned; primitives, queries and XML
		    // documents are refused.
		    return (info.IsTable || info.IsNullOrUnknown);
		}
	}
}
