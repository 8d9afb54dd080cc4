namespace IxbeLix.Repository
{
	/// <summary>
	/// The lookup is keyed by mapped name, not by the field's own name.
	/// </summary>
	public interface IContainsFieldDefInfos
	{
		/// <summary>
		/// Returns the FieldDefInfo matching the specified name.
		/// </summary>
		/// <param name="mappedFieldName"></param>
		FieldDefInfo GetFieldDefInfoByMappedname(string mappedFieldName);
	}
}
