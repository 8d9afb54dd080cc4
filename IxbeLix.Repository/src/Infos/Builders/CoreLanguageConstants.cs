namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Names of the core language functions, as registered with FunctionBuilderFactory and written in
	/// rule expressions.
	/// </summary>
	internal static class CoreLanguageConstants
	{
		internal static class GeneralFunctions
		{
			public const string GetValueList = "GetValueList";
			public const string IsInValueList = "IsInValueList";
			public const string Safe = "Safe";
		}

		internal static class TableLookupFunctions
		{
			public const string GetFieldValueList = "GetFieldValueList";
			public const string Lookup = "Lookup";
			public const string QueryToList = "QueryToList";
			public const string TableLookup = "TableLookup";
			public const string ValueListLookup = "ValueListLookup";
		}

		internal static class ValidationFunctions
		{
			public const string IsInvalid = "IsInvalid";
			public const string IsValid = "IsValid";
		}
	}
}
