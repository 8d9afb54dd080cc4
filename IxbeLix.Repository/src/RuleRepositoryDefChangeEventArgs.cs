namespace IxbeLix.Repository
{
	using System.ComponentModel;

	/// <summary>
	/// Event data for a change to a rule definition.
	/// </summary>
	public class RuleRepositoryDefChangeEventArgs : CancelEventArgs
	{
		private readonly RuleRepositoryDefBase _def;

		public RuleRepositoryDefChangeEventArgs(RuleRepositoryDefBase def)
		{
			_def = def;
		}

		/// <summary>
		/// Gets the definition that changed.
		/// </summary>
		public RuleRepositoryDefBase Def
		{
			get { return _def; }
		}
	}
}
