namespace IxbeLix.Repository
{
	using IxbeLix.Repository.Classifications;

	/// <summary>
	/// FindFields returns an array because more than one field can match, more so when case is
	/// ignored. Use the overload of GetAllFields that takes the flag when inactive fields are
	/// wanted too.
	/// </summary>
	public interface IContainsFields : IRuleRepositoryDefBase, IContainsFieldsCore
	{

		/// <summary>
		/// Finds and returns a list of FieldDefs that matches the specified name.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		FieldDef[] FindFields(string name, bool ignoreCase);

		ClassificationDefCollection Classifications { get; set; }

		FieldDefCollection GetAddressableFields();
		/// <summary>
		/// useNameCache chooses whether a cached name lookup may be used.
		/// </summary>
		FieldDef GetAddressableField(string fieldName, bool useNameCache);

		string DataTypeEntityName { get; }
		FieldDef[] GetAllFields();
		FieldDef[] GetAllFields(bool includeInActive);
	}
}
