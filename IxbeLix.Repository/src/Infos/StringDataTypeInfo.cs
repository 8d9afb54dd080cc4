using IxbeLix.Repository.Utilities.ProtocolBuffers;
using IxbeLix.Common.Xml.Schema;
using IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// An IxbeLix data type indicating that the Rule Element's data type is a String.
	/// </summary>
	[Info(typeof(IStringDataTypeInfo))]
	internal class StringDataTypeInfo : PrimitiveDataTypeInfo, IStringDataTypeInfo
	{
		/// <summary>
		/// Initializes the specified <see cref="StringDataTypeInfo"/>.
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
		/// Gets a value indicating whether or not the referenced DataTypeInfo is a string data type.
		/// </summary>
		/// <value>A value indicating whether or not the referenced DataTypeInfo is a string data type.</value>
		public override bool IsString => true;

		/// <summary>
		/// String is the one primitive here whose XSD, scalar and engine types all map to a string
		/// kind.
		/// </summary>
		protected override bool TryGetXsdDataType(out XsdDataType xsdDataType)
		{
			xsdDataType = XsdDataType.String;
			return true;
		}

		/// <summary>
		/// The scalar type must match the XSD mapping above for session state to round-trip.
		/// </summary>
		protected override bool TryGetScalerValueType(out ScalarValueType scalarValueType)
		{
			scalarValueType = ScalarValueType.STRING;
			return true;
		}

		protected override bool TryGetIxbeLixDataType(out IxbeLixDataType ixbeLixDataType)
		{
			ixbeLixDataType = IxbeLixDataType.STRING;
			return true;
		}
	}
}
