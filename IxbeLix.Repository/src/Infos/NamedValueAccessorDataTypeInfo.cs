namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Named Value Accessor.
	/// </summary>
	[Info(typeof(INamedValueAccessorDataTypeInfo))]
	internal class NamedValueAccessorDataTypeInfo : DataTypeInfo, INamedValueAccessorDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="NamedValueAccessorDataTypeInfo"/>.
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
		/// Runs only for newly created infos, so loaded infos keep whatever value class was stored
		/// with them.
		/// </summary>
		void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
		{
			ValueClass = ValueClass.NamedValueAccessor;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
			// Reference equality: only this same info instance is assignable, so even Null or
			// Unknown sources are refused, unlike every other data type here.
			return info == this;
		}
	}
}
