namespace IxbeLix.Runtime
{
	/// <summary>
	/// Instructs the engine as to which format to use when serializing working entity state.
	/// </summary>
	public enum EntityStateType
	{
		/// <summary>
		/// Indicates that entity state will be serialized as XML.
		/// </summary>
		Xml = 1,

		/// <summary>
		/// Indicates that entity state will be serialized as JSON.  State may additionally include
		/// entity update history and update validation state data, depending on repository version.
		/// </summary>
		Json = 2,
	}
}
