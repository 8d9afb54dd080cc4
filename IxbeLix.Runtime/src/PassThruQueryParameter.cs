namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a name / value pair used for reserved pass-thru parameters on value lists, inline tables and native web services.
	/// </summary>
	public sealed class PassThruQueryParameter
	{
		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; private set; }

		/// <summary>
		/// Gets the value.
		/// </summary>
		public object Value { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="PassThruQueryParameter"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="value">The value.</param>
		public PassThruQueryParameter(string name, object value)
		{
			// Neither name nor value is checked here. A null value is stored as given and passed
			// on to the query.
			Name = name;
			Value = value;
		}
	}
}
