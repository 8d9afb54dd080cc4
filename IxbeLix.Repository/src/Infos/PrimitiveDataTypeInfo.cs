namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// This is a partial implementation for IxbeLix primitive data types.  Primitive data types are defined as Boolean, Strings, Decimal, Integer, and ValueList.
	/// </summary>
	[Info(typeof(IPrimitiveDataTypeInfo))]
	internal abstract class PrimitiveDataTypeInfo : DataTypeInfo, IPrimitiveDataTypeInfo, IInitializeNewInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="PrimitiveDataTypeInfo"/>.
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
		/// Explicit interface implementation shared by all primitive subclasses, so Integer, String
		/// and ValueList all get the Primitive value class on creation.
		/// </summary>
		void IInitializeNewInfo.InitializeNewInfo(IRuleAppInfoProvider ruleAppInfoProvider)
		{
			ValueClass = ValueClass.Primitive;
		}
		
		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a primitive data type.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a primitive data type.</value>
		public override bool IsPrimitive => true;

		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a container.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a container.</value>
		public override bool IsContainer => false;

		/// <summary>
		/// Gets a value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.
		/// </summary>
		/// <param name="info">The <see cref="DataTypeInfo" /> that is being assigned from.</param>
		/// <value>A value indicating whether or not the specified <see cref="DataTypeInfo" /> can be
		/// assigned to this <see cref="DataTypeInfo"/>.</value>
		public override bool SupportsAssignmentFrom(DataTypeInfo info)
		{
			// Any primitive accepts any other primitive, e.g. a String target accepts an Integer
			// source; finer conversion rules are not checked here.
			if (info.IsPrimitive) return true;
			// Null and Unknown are accepted so elements whose type is not yet known or failed to
			// resolve do not add a second error.
			if (info.IsNullOrUnknown) return true;
			return false;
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
			// Same rule as assignment: primitives and Null or Unknown only; containers are refused
			// for ordering comparisons.
			if (info.IsPrimitive) return true;
			if (info.IsNullOrUnknown) return true;
			return false;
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
			if (info.IsPrimitive) return true;
			if (info.IsNullOrUnknown) return true;
			// For a container the decision is delegated back to the container's own rule with this
			// primitive as argument, so the container side owns the rule; if it ever delegated
			// back here for primitives, the two calls would recurse without end.
			return (info.IsContainer) && info.ToContainerInfo().SupportsEqualityComparisonWith(this);
		}
	}
}
