namespace IxbeLix.Repository
{
	/// <summary>
	/// Event data for a change of the data type of a rule definition.
	/// </summary>
	public class RuleRepositoryDataTypeChangedEventArgs : RuleRepositoryDefChangeEventArgs
	{
		private readonly DataType _oldDataType;
		private readonly string _oldDataTypeEntityName;

		public RuleRepositoryDataTypeChangedEventArgs(RuleRepositoryDefBase def, DataType oldDataType, string oldDataTypeEntityName)
			: base(def)
		{
			_oldDataType = oldDataType;
			_oldDataTypeEntityName = oldDataTypeEntityName;
		}

		/// <summary>
		/// Gets the data type before the change.
		/// </summary>
		public DataType OldDataType
		{
			get { return _oldDataType; }
		}

		/// <summary>
		/// Gets the entity name of the data type before the change.
		/// </summary>
		public string OldDataTypeEntityName
		{
			get { return _oldDataTypeEntityName; }
		}
	}
}
