namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	/// <summary>
	/// Indicates the serialization mechanism used when the rule session state was serialized.
	/// </summary>
	internal enum EndPointSerializer : byte
	{
		/// <summary>
		/// Stored as a byte; the member order fixes the stored values, so new members should only
		/// be added at the end.
		/// </summary>
		StateContainerXmlSerializer,
		BinaryFormatter,
		XmlSerializer,
		DataContractSerializer
	}
}
