namespace IxbeLix.Repository
{
	/// <summary>
	/// Event data for the renaming of a rule definition.
	/// </summary>
	public class RuleRepositoryDefRenameEventArgs : RuleRepositoryDefChangeEventArgs
	{
		private readonly string _oldName;
		private readonly string _newName;

		public RuleRepositoryDefRenameEventArgs(RuleRepositoryDefBase def, string oldName, string newName)
			: base(def)
		{
			_oldName = oldName;
			_newName = newName;
		}

		/// <summary>
		/// Gets the name of the definition before the rename.
		/// </summary>
		public string OldName
		{
			get { return _oldName; }
		}

		/// <summary>
		/// Gets the name of the definition after the rename.
		/// </summary>
		public string NewName
		{
			get { return _newName; }
		}
	}
}
