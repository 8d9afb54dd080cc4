namespace IxbeLix.Repository
{
	/// <summary>
	/// A value together with another value it is associated with, such as a literal and the index
	/// of the change that applies to it.
	/// </summary>
	internal class Association<TValue, TAssociate>
	{
		public Association(TValue value, TAssociate associate)
		{
			Value = value;
			Associate = associate;
		}

		public TValue Value { get; }

		public TAssociate Associate { get; }
	}
}
