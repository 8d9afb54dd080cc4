namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Null.
	/// </summary>
	/// <remarks>If the rule element was created and it has no value or expression defined, only then will it have the data type Null.</remarks>
	[Info(typeof(INullDataTypeInfo))]
	internal class NullDataTypeInfo : DataTypeInfo, INullDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="NullDataTypeInfo"/>.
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
			ValueClass = ValueClass.Null;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a null data type.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a null data type.</value>
		public override bool IsNull => true;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
			// Null accepts any source type, so an element with no value or expression yet never
			// blocks an assignment.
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
			// Equality with Null is allowed against every type, which lets other types accept Null
			// through their IsNullOrUnknown checks without a mismatch here.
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
			// Scalar comparison is also unrestricted, so a Null operand never yields a type error
			// on its own.
			return true;
		}
	}
}
