namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is Unknown.
	/// </summary>
	/// <remarks>If a problem is encountered attempting to determine the data type of a rule element, it will be given the data type Unknown.</remarks>
	[Info(typeof(IUnknownDataTypeInfo))]
	internal class UnknownDataTypeInfo : DataTypeInfo, IUnknownDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="UnknownDataTypeInfo"/>.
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
			ValueClass = ValueClass.Unknown;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is unknown.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is unknown.</value>
		public override bool IsUnknownDataType => true;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
			// Unknown accepts any source so a failed type resolution does not cascade into further
			// assignment errors.
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// compared with this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being compared to.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// compared with this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsEqualityComparisonWith(DataTypeInfo info)
		{
			// Equality with Unknown is allowed against every type, mirroring Null, so one failed
			// resolution yields one error rather than many.
			return true;
		}

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// compared with this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being compared to.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// compared with this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsScalarComparisonWith(DataTypeInfo info)
		{
			// Scalar comparison is also unrestricted for the same reason.
			return true;
		}
	}
}
