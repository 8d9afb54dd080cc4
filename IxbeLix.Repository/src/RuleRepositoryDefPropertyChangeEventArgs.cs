namespace IxbeLix.Repository
{
	using System;

	/// <summary>
	/// Event data for a change of a property value of a rule definition.
	/// </summary>
	public class RuleRepositoryDefPropertyChangeEventArgs<TDef, T> : EventArgs
		where TDef : RuleRepositoryDefBase
	{
		private readonly TDef _def;
		private readonly T _oldValue;
		private readonly T _newValue;

		public RuleRepositoryDefPropertyChangeEventArgs(TDef def, T oldValue, T newValue)
		{
			_def = def;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		public TDef Def
		{
			get { return _def; }
		}

		public T OldValue
		{
			get { return _oldValue; }
		}

		public T NewValue
		{
			get { return _newValue; }
		}
	}
}
