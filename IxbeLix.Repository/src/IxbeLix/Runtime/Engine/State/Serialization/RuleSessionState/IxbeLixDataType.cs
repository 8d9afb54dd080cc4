namespace IxbeLix.Runtime.Engine.State.Serialization.RuleSessionState
{
	/// <summary>
	/// A byte tag for each value stored in serialised session state; the order is the stored value.
	/// </summary>
	internal enum IxbeLixDataType : byte
	{
		STRING,
		INTEGER,
		NUMBER,
		BOOLEAN,
		DATE,
		DATETIME,
		CONTAINER,
		/// <summary>
		/// A value whose data type has no tag of its own.
		/// </summary>
		Any
	}
}
