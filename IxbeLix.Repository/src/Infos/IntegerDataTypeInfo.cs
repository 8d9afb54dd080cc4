using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a Integer.
	/// </summary>
	[Info(typeof(IIntegerDataTypeInfo))]
	internal class IntegerDataTypeInfo : PrimitiveDataTypeInfo, IIntegerDataTypeInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="IntegerDataTypeInfo"/>.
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
			// Adds nothing beyond the base class; integer contributes no usages of its own to the
			// table.
			base.AppendInfoUsages(infoUsageTable);
		}

		/// <summary>
		/// Gets a value indicating whether or not the referenced DataTypeInfo is an integer data type.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is an integer data type.</value>
		public override bool IsInteger => true;

		/// <summary>
		/// Integer maps to the XSD long type, so values outside the 64-bit range cannot be
		/// described by the schema type.
		/// </summary>
		protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
		{
			xsdDataType = XsdDataType.Long;
			return true;
		}

		/// <summary>
		/// The scalar form is 64-bit, matching the XSD mapping above; changing one without the
		/// other makes schema and session state disagree.
		/// </summary>
		protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
		{
			scalarValueType = ScalarValueType.INT64;
			return true;
		}

		/// <summary>
		/// Returning true tells callers a mapping exists; the out value is only meaningful when
		/// this returns true.
		/// </summary>
		protected override bool TryGetIxbeLixDataType(out IxbeLixDataType ixbeLixDataType)
		{
			ixbeLixDataType = IxbeLixDataType.INTEGER;
			return true;
		}
	}
}
