namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Value List.
	/// </summary>
	[Info(typeof(IValueListDataTypeInfo))]
	internal class ValueListDataTypeInfo : PrimitiveDataTypeInfo, IValueListDataTypeInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="ValueListDataTypeInfo"/>.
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

		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a value list.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a value list.</value>
		public override bool IsValueList => true;
	}
}
