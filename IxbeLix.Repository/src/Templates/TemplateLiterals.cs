/*
 * Gathers the shared literals for the template code into nested static classes: template GUIDs,
 * error-message formats, type names, menu-group and category names, delimiters and numeric ranks.
 * No nested class declares a method; each one is a flat bag of fields. Members marked const are
 * compiled into every caller at build time. The static readonly members, which include every Guid
 * and each value drawn from Strings, are set by the time a field of their nested class is first
 * read. Several member names repeat across nested classes with different types or values, such as
 * IncludeChildren and LanguageParameterListBegin, so a reference must name the nested class to get
 * the intended one.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

#pragma warning disable 1591

namespace IxbeLix.Repository.Templates
{
	#region Constant Literals

	/// <summary>
	/// Provides a list of constant fields for referencing common literals throughout IxbeLix.Authoring.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Its a placeholder type just for literals.")]
	public static class TemplateLiterals
	{
		#region SpecialPlaceholders

		/// <summary>
		/// Guid cannot be a C# const, so these are static readonly. The braced string form used
		/// here is accepted by the Guid(string) constructor just as the plain hyphenated form in
		/// TemplateGuids is. A malformed string would throw FormatException while the class
		/// initializes, which surfaces as TypeInitializationException on first access.
		/// </summary>
		public static class SpecialPlaceholders
		{
			/// <summary>
			/// Constants.LanguageParameterListBegin and Constants.LanguageParameterListEnd are
			/// strings with the same member names as these Guids, so an unqualified name can pick
			/// up the wrong type.
			/// </summary>
			public static readonly Guid LanguageParameterListBegin = new Guid("{A25989D7-58B9-4653-BF2E-F5065E3DFE9B}");
			public static readonly Guid LanguageParameterListEnd = new Guid("{9C92C76B-BBD2-4075-9DC6-CD647857557F}");
			/// <summary>
			/// Unlike Begin and End, this member has no string counterpart in Constants.
			/// </summary>
			public static readonly Guid LangaugeParameterListSuffix = new Guid("{04C22C75-656B-41C6-A7B9-28989C40B6C4}");
		}

		#endregion

		#region Error Messages

		/// <summary>
		/// Composite format strings for string.Format. Each one needs at least as many arguments as
		/// its highest placeholder index plus one, otherwise string.Format throws FormatException.
		/// For example, string.Format(TemplateDuplicateGuid, "A", "B") gives "The template 'A' must
		/// have a unique GUID (duplicate template = 'B')".
		/// </summary>
		public static class ErrorMessages
		{
			/// <summary>
			/// Takes one argument, the detail text, placed after the colon; the next message has
			/// the same shape for expression prototypes.
			/// </summary>
			public const string ErrorInLanguagePrototype = "Error in language prototype: {0}";
			public const string ErrorInExpressionPrototype = "Error in expression prototype: {0}";
			/// <summary>
			/// Takes two arguments: {0} is the argument-set name, shown in quotes, and {1} is the
			/// detail text.
			/// </summary>
			public const string ErrorInNamedArgSet = "Error in '{0}' argument set: {1}";
			/// <summary>
			/// {0} is the missing attribute. The named form on the next line takes the argument
			/// name as {0} and moves the attribute to {1}.
			/// </summary>
			public const string ArgAttributeNotSpecified = "An argument does not have its {0} specified.";
			public const string NamedArgAttributeNotSpecified = "The '{0}' argument doesn't have its {1} specified.";
			/// <summary>
			/// Both this message and the next take one argument, the argument name, which is shown
			/// in single quotes.
			/// </summary>
			public const string NamedArgHasExpressionButNotLanguage = "An argument with name '{0}' is defined in the expression, but not in the language prototype.";
			public const string NamedArgInArgSetButNotLanguage = "An argument named '{0}' is used in the argument set, but is not defined in the language prototype.";
			public const string ArgSetAttributeNotSpecified = "An argument set does not have its {0} specified.";
			/// <summary>
			/// Has no placeholders, so it can be used as-is without string.Format.
			/// </summary>
			public const string TemplateCatalogNull = "Specified template catalog must not be null";
			/// <summary>
			/// Together with the next message, this states the rule that the TemplateGuids values
			/// below follow: each template has its own permanent GUID, and no two templates share
			/// one.
			/// </summary>
			public const string TemplateMissingGuid = "The template '{0}' must be assigned a permanent GUID.";
			/// <summary>
			/// {0} is the template being reported and {1} is the template that already holds the
			/// same GUID.
			/// </summary>
			public const string TemplateDuplicateGuid = "The template '{0}' must have a unique GUID (duplicate template = '{1}')";
			/// <summary>
			/// {0} names the kind and {1} the name, giving for example "Template loader does not
			/// support type 'Foo'" from the arguments "type" and "Foo".
			/// </summary>
			public const string LoaderUnsupportedNamedType = "Template loader does not support {0} '{1}'";
			/// <summary>
			/// Takes three arguments. {0} and {1} are joined by a dot, so passing "Order" and
			/// "Total" with detail "bad" gives "Invalid method language expression for:
			/// Order.Total: bad".
			/// </summary>
			public const string LoaderInvalidMethodExpression = "Invalid method language expression for: {0}.{1}: {2}";
			/// <summary>
			/// One argument, the type name, which is shown in single quotes.
			/// </summary>
			public const string LoaderTypeMissingOrNonPublic = "The type '{0}' is missing or non-public";
			/// <summary>
			/// Built by interpolation with nameof, so the text always carries the current name of
			/// RuleApplicationDef and follows a rename of that type. It contains no format
			/// placeholders.
			/// </summary>
			public static string TemplateEngineAttemptReloadRuleApp = $"LoadDef and ReloadDef do not support {nameof(RuleApplicationDef)}; " +
				$" please dispose and re-create a TemplateEngine instance to load a new {nameof(RuleApplicationDef)}";
		}

		#endregion

		#region TypeNames

		/// <summary>
		/// Each value is Type.FullName of a built-in type and is computed at run time, which is why
		/// these fields are static readonly. Reading FullName from the same Type object reproduces
		/// the string exactly.
		/// </summary>
		public static class TypeNames
		{
			/// <summary>
			/// bool is an alias of System.Boolean, so the value is "System.Boolean"; likewise
			/// string gives "System.String".
			/// </summary>
			public static readonly string BOOLEAN_TYPE_NAME = typeof(bool).FullName;
			public static readonly string STRING_TYPE_NAME = typeof(string).FullName;
			/// <summary>
			/// char gives "System.Char". The next three give "System.Int16", "System.Int32" and
			/// "System.Int64".
			/// </summary>
			public static readonly string CHAR_TYPE_NAME = typeof(char).FullName;
			public static readonly string INT16_TYPE_NAME = typeof(Int16).FullName;
			public static readonly string INT32_TYPE_NAME = typeof(Int32).FullName;
			public static readonly string INT64_TYPE_NAME = typeof(Int64).FullName;
			/// <summary>
			/// Unsigned counterparts, giving "System.UInt16", "System.UInt32" and "System.UInt64".
			/// </summary>
			public static readonly string UINT16_TYPE_NAME = typeof(UInt16).FullName;
			public static readonly string UINT32_TYPE_NAME = typeof(UInt32).FullName;
			public static readonly string UINT64_TYPE_NAME = typeof(UInt64).FullName;
			/// <summary>
			/// byte gives "System.Byte" and sbyte gives "System.SByte", with a capital S and B.
			/// </summary>
			public static readonly string BYTE_TYPE_NAME = typeof(byte).FullName;
			public static readonly string SBYTE_TYPE_NAME = typeof(sbyte).FullName;
			/// <summary>
			/// DateTime and decimal give "System.DateTime" and "System.Decimal".
			/// </summary>
			public static readonly string DATETIME_TYPE_NAME = typeof(DateTime).FullName;
			public static readonly string DECIMAL_TYPE_NAME = typeof(decimal).FullName;
			/// <summary>
			/// double gives "System.Double".
			/// </summary>
			public static readonly string DOUBLE_TYPE_NAME = typeof(double).FullName;
			/// <summary>
			/// float is System.Single, so this value is "System.Single" and contains no "Float".
			/// </summary>
			public static readonly string FLOAT_TYPE_NAME = typeof(float).FullName;
		}

		#endregion

		#region Menu Group Names

		/// <summary>
		/// Defines strings for standard template menu grouping definitions.
		/// </summary>
		public static class MenuGroupNames
		{
			/// <summary>
			/// Format string with one slot. string.Format(DecisionInputGroupTemplate, "Pricing")
			/// gives "Pricing Inputs"; the next two give "Pricing Outputs" and "Pricing
			/// Inputs/Outputs".
			/// </summary>
			public const string DecisionInputGroupTemplate = "{0} Inputs";
			public const string DecisionOutputGroupTemplate = "{0} Outputs";
			public const string DecisionInputOutputGroupTemplate = "{0} Inputs/Outputs";
			/// <summary>
			/// Const, unlike the static readonly members that follow. A const can appear in
			/// attribute arguments and switch case labels; the readonly ones cannot.
			/// </summary>
			public const string Expressions = "Expressions";
			/// <summary>
			/// Values taken from Strings members are read when MenuGroupNames initializes, so their
			/// text lives in that class rather than here.
			/// </summary>
			public static readonly string Actions = Strings.Actions;
			/// <summary>
			/// Literal values kept static readonly are read at run time by code in other
			/// assemblies. Changing one therefore needs no rebuild of those assemblies, while a
			/// changed const does.
			/// </summary>
			public static readonly string AppendCondition = "Append Condition";
			public static readonly string Assertions = "Assertions";
			/// <summary>
			/// Inside MenuGroupNames, the field names Boolean, Convert, Math and String hide the
			/// System types of the same name. Code added in this class that needs those types must
			/// qualify them, for example System.Math.
			/// </summary>
			public static readonly string Boolean = Strings.Boolean;
			public static readonly string CaseSensitivity = "Case Sensitivity";
			public static readonly string Categories = "Categories";
			public static readonly string Classifications = "Classifications";
			public static readonly string Collection = Strings.Collection_Functions;
			/// <summary>
			/// Starts with ".", the same text as Constants.CONTEXT_DELIM.
			/// </summary>
			public static readonly string CollectionMemberContext = ".CollectionMember";
			public static readonly string Comparison = Strings.Compare;
			public static readonly string Conditional = Strings.Conditional;
			public static readonly string Convert = Strings.Convert;
			public static readonly string Context = "Context Functions";
			public static readonly string ContextSwitch = "Context Switch";
			public static readonly string Data = Strings.Data;
			public static readonly string Date = Strings.Date_Functions;
			/// <summary>
			/// The parentheses are part of the label text.
			/// </summary>
			public static readonly string Default = "(Default)";
			public static readonly string Documents = "Documents";
			/// <summary>
			/// Unlike the three const formats above, this group template is read from Strings.
			/// </summary>
			public static readonly string EntityGroupTemplate = Strings._0__Fields;
			public static readonly string CollectionEntities = "Collection Entities";
			public static readonly string TopMatches = "Top Matches";
			public static readonly string ValueListValues = "Value List Values";
			public static readonly string EngineValues = Strings.Engine_Values;
			public static readonly string ExpressionDesigners = Strings.Expression_Designers;
			/// <summary>
			/// Holds "Include Children". CategoryNames.IncludeChildren holds "IncludeChildren" with
			/// no space, and TemplateGuids.IncludeChildren is a Guid.
			/// </summary>
			public static readonly string IncludeChildren = "Include Children";
			public static readonly string Logical = Strings.Logical;
			public static readonly string Math = Strings.Math_Functions;
			public static readonly string LibraryMethods = "Library Methods";
			public static readonly string UdfLibraryMethods = "Udf Library Methods";
			public static readonly string Months = "Months";
			public static readonly string Parents = "Parents";
			public static readonly string Rules = Strings.Rules;
			public static readonly string RuleSets = "Rule Sets";
			public static readonly string Schema = Strings.Schema;
			public static readonly string SchemaItems = "Schema Items";
			/// <summary>
			/// The member is named StartupPosition but its label reads "Popup Location".
			/// CategoryNames uses StartupLocation for its related value.
			/// </summary>
			public static readonly string StartupPosition = "Popup Location";
			public static readonly string String = Strings.Text_Functions;
			public static readonly string TimeValue = Strings.Time_Value_Functions;
			public static readonly string Validity = Strings.Validity;
			public static readonly string ValueList = Strings.Value_List;
			public static readonly string Variables = "Variables";
			public static readonly string WindowType = "Window Type";
			public static readonly string Workflows = "Workflows";
			/// <summary>
			/// All capitals, "XML".
			/// </summary>
			public static readonly string Xml = "XML";
			public static readonly string NotificationSettings = "Notification Settings";
			public static readonly string NotificationTypes = "Notification Types";
			/// <summary>
			/// Holds the label "Map Data Types"; the related CategoryNames.MapDataCategory value is
			/// "MapDataTypes" with no spaces.
			/// </summary>
			public static readonly string MapDataTypes = "Map Data Types";
			public static readonly string Decisions = "Decisions";
		}

		#endregion

		#region Template Guids

		/// <summary>
		/// Defines guids for specific standard templates.
		/// </summary>
		public static class TemplateGuids
		{
			#region Lookup Templates

			/// <summary>
			/// Eight lookup identities covering inline or database source, table-table or
			/// single-table form, each with and without a default value. Each variant has its own
			/// GUID.
			/// </summary>
			public static readonly Guid InlineTableTableLookup = new Guid("891E57A6-5260-442B-8AAC-DE9CC66A15B4");
			public static readonly Guid InlineTableTableLookupWithDefaultValue = new Guid("CC1C2763-1C59-4989-90CA-371E66323034");
			public static readonly Guid InlineTableLookup = new Guid("703E3132-4DAB-440B-B9B0-4CC4D991C77E");
			public static readonly Guid InlineTableLookupWithDefaultValue = new Guid("815E130E-404F-44F1-985C-0C87568F6173");
			public static readonly Guid DatabaseTableTableLookup = new Guid("884012A2-3FFD-4682-95CC-D60301A76B60");
			public static readonly Guid DatabaseTableTableLookupWithDefaultValue = new Guid("E1FA0E78-61EF-45AA-A0C8-4EC33968834F");
			public static readonly Guid DatabaseTableLookup = new Guid("6C0FCF6D-3FF0-4CEA-9CB0-ED5CBBB622DD");
			public static readonly Guid DatabaseTableLookupWithDefaultValue = new Guid("FE2F23ED-9544-4C22-BDCD-7A508D8DC159");

			#endregion

			#region Appender Templates

			/// <summary>
			/// The And and Or appender identities.
			/// </summary>
			public static readonly Guid AndAppend = new Guid("C4CAA0DB-7570-4D74-A3A4-1ECED04C75D5");
			public static readonly Guid OrAppend = new Guid("7176582C-F91F-4197-A55B-A94100923375");

			#endregion

			#region Action Templates

			// Execution
			public static readonly Guid ExecuteRuleSet = new Guid("F121EECE-1948-4A50-A712-DA62FEFFD934");
			/// <summary>
			/// Execution variants. Member rule-set execution is split into a with-where and a
			/// no-where form, and workflow execution into a timeout and a no-timeout form, with a
			/// separate GUID for each.
			/// </summary>
			public static readonly Guid ExecuteDecision = new Guid("2FE4D163-D998-4B78-971E-73BC48C7D89F");
			public static readonly Guid ExecuteIndependentRuleSet = new Guid("27CB6AC8-1C82-49BD-A7AB-FD3F798FC8E4");
			public static readonly Guid ExecuteMemberRuleSetNoWhere = new Guid("733AC64F-08C5-47FA-95A4-0764D24E19DD");
			public static readonly Guid ExecuteMemberRuleSetWhere = new Guid("F2EC7705-0C3B-494A-90C3-81BD048E3717");
			public static readonly Guid ExecuteWorkflowTimeout = new Guid("2BA9C4E7-CD03-4090-882E-01922F74D148");
			public static readonly Guid ExecuteWorkflowNoTimeout = new Guid("D5207CC9-51A7-4B9B-BD87-B0ACBD66F4F2");

			// Rule Activation
			public static readonly Guid DeactivateCategory = new Guid("AA40B4A2-A7DD-46A6-A252-0F6A1B6AD529");
			/// <summary>
			/// Activation and deactivation come in pairs, one pair for categories and one for rule
			/// sets.
			/// </summary>
			public static readonly Guid ActivateCategory = new Guid("8D7585F3-C400-4529-BF68-1F27B1F4B8B2");
			public static readonly Guid DeactivateRuleSet = new Guid("F771FE0F-2049-45EB-ACE4-19BCB4A06744");
			public static readonly Guid ActivateRuleSet = new Guid("94392C63-EA49-495D-812A-6A4F521DA0E2");

			// Execution Halt
			public static readonly Guid HaltRuleSetWithMessage = new Guid("5551B673-8206-4266-B949-D365C9FA4EEF");
			/// <summary>
			/// A separate identity from the message-carrying halt above.
			/// </summary>
			public static readonly Guid HaltAllRuleExecution = new Guid("2BD2FD6C-7814-48B7-B8E8-DD439AD9DD7F");

			// Copy
			public static readonly Guid CopyEntity = new Guid("80899484-99DD-4E00-B317-260CCCFF1A0D");

			// Map Data
			public static readonly Guid MapData = new Guid("9E12CF98-C4F4-42C8-812D-6E6D402D646F");

			// For Each
			public static readonly Guid ForEach = new Guid("C90CFEF4-162F-479F-AF37-6267BA82CFEC");
			/// <summary>
			/// The filtered and unfiltered loops are separate templates.
			/// </summary>
			public static readonly Guid ForEachFilter = new Guid("25C32C8C-96C7-4552-9B8B-9534528AD4EE");

			// Default 'Set Value' Action
			public static readonly Guid SetValue = new Guid("0769B520-BC5A-455F-B957-05D31B20FF9F");

			// Primitive Value Setting
			public static readonly Guid SetValueBoolean = new Guid("CC795064-EFD7-43C5-9D07-A7592DBA1B9A");
			/// <summary>
			/// Typed counterparts of the generic SetValue above, one each for integer, number,
			/// date, date-time and string, alongside the boolean one just before.
			/// </summary>
			public static readonly Guid SetValueInteger = new Guid("81985316-1534-41D1-A5F8-163791A2E72F");
			public static readonly Guid SetValueNumber = new Guid("B5223F82-E271-4879-B651-2C4A7631E3CE");
			public static readonly Guid SetValueDate = new Guid("B80675C0-C60E-4A34-83CB-5CCE5A1D4004");
			public static readonly Guid SetValueDateTime = new Guid("B2651D79-BE62-4A6E-9501-525D9BCED7E5");
			public static readonly Guid SetValueString = new Guid("68126F1D-660E-42C8-AA73-FE3AFD8AA8AB");

			// Mark Invalid
			public static readonly Guid MarkInvalid = new Guid("169E62FE-2B98-495D-9FAB-FDA07DC38B30");

			// Collection Actions
			public static readonly Guid RemoveCollectionMember = new Guid("C8DA3588-6696-49AD-A548-72732EA03B19");
			/// <summary>
			/// Clear has its own identity, separate from removing a single member.
			/// </summary>
			public static readonly Guid ClearCollection = new Guid("77D53AF2-B52C-4050-8094-889603DE8EDF");
			/// <summary>
			/// Sits under the collection heading here, but its name does not mention collections.
			/// </summary>
			public static readonly Guid ExecuteAction = new Guid("192790C3-2D50-4379-AD28-02CC801C47D4");

			// UI Refresh
			public static readonly Guid RefreshFields = new Guid("46F64922-AA19-4A56-8D3E-39563525FA1F");
			/// <summary>
			/// The recursive refresh has its own GUID. IncludeChildren and ExcludeChildren below
			/// form a pair; this IncludeChildren is a Guid, not the MenuGroupNames or CategoryNames
			/// string of the same name.
			/// </summary>
			public static readonly Guid RefreshFieldsRecursive = new Guid("27C160E0-0531-4BF0-9D0C-0D7AC3362D44");
			public static readonly Guid IncludeChildren = new Guid("793E763D-EEBB-41A7-9E2B-052EF6F4B457");
			public static readonly Guid ExcludeChildren = new Guid("9DEE1A51-5331-4750-8AF2-F9A10DC98706");
			#endregion

			#region Math Templates

			// Basic Arithmetical Templates
			public static readonly Guid Plus = new Guid("946EBF80-D759-47F0-896C-6A83B2384C66");
			/// <summary>
			/// The basic operators, one identity each; Power is the last of the group.
			/// </summary>
			public static readonly Guid Minus = new Guid("F4AF8893-9DB0-4297-A43A-05F02DD5BAA6");
			public static readonly Guid Multiply = new Guid("2BA9DB43-DDCD-4D9E-96F1-94337EA7F2D9");
			public static readonly Guid Divide = new Guid("A8CD19FE-6269-4288-9664-1171C097F2A9");
			public static readonly Guid Power = new Guid("9672B958-CB97-4D5A-8EDC-B19A255883A1");

			// Math Library Templates
			public static readonly Guid Abs = new Guid("B90E0FFC-187B-49AA-B78C-43137A1D15DD");
			/// <summary>
			/// Unary library functions; SmallestOf and LargestOf close the group.
			/// </summary>
			public static readonly Guid Sqrt = new Guid("58EA0EFE-4A90-4C98-9A92-93797D3C419A");
			public static readonly Guid Square = new Guid("03FE945F-2A5C-4BC0-9C8E-074F950D63FB");
			public static readonly Guid NumberOfDigits = new Guid("E8FD01F8-5A46-4C62-806C-B978F31CA7E3");
			public static readonly Guid UnaryMinus = new Guid("21EA1B1D-8721-44F9-B974-045DBCE4757D");
			public static readonly Guid NumberOfFractionalDigits = new Guid("31BBDC83-AEB2-46B3-80C6-1FADA80ED94F");
			public static readonly Guid SmallestOf = new Guid("68ADC5BD-F384-44CE-A039-16145515FB17");
			public static readonly Guid LargestOf = new Guid("785FD14E-E638-4AB9-A6F1-F686D49F4021");

			// Rounding Templates
			public static readonly Guid Round = new Guid("51C2C426-5630-4146-BF69-F60DA7105C37");
			/// <summary>
			/// Three directed rounding modes plus banker's rounding, each a distinct template.
			/// </summary>
			public static readonly Guid RoundDown = new Guid("C01F8973-022C-4E05-99EF-01BEBBD42147");
			public static readonly Guid RoundUp = new Guid("92888710-D90C-495C-9DFB-5FB9486821F3");
			public static readonly Guid BankRound = new Guid("3A205A2B-DA8F-447D-AE20-92941F067E3D");

			// Random Templates
			public static readonly Guid Random = new Guid("36205098-695D-4392-9BEC-2F332BD85F25");

			// Financial Templates
			public static readonly Guid Payment = new Guid("A4EE4EEF-83D0-45B8-9D3A-2017A2E580FC");
			/// <summary>
			/// Financial function identities, one GUID per function.
			/// </summary>
			public static readonly Guid InterestPayment = new Guid("FD29218D-6243-439F-A6BF-5D46C7A71D1C");
			public static readonly Guid PrincipalPayment = new Guid("073539E0-2F52-4DE1-99A2-43667AC0B8DE");
			public static readonly Guid PresentValue = new Guid("7FE49E7C-DBB0-4067-BE74-1DE853C03485");
			public static readonly Guid FutureValue = new Guid("E6B6364E-A47E-46B9-A16A-BEA932FEF5D3");
			public static readonly Guid InterestRate = new Guid("AFDEE238-4E3F-44C8-ABA4-CC25A2933F48");

			// Log Templates
			public static readonly Guid NaturalLogBase = new Guid("F91EAC69-214E-4F1E-99A4-9E45554502D3");
			/// <summary>
			/// Two log templates with separate identities.
			/// </summary>
			public static readonly Guid NaturalLog = new Guid("FAA394E8-3D6C-4F90-A12B-F7C77F92505A");

			// Other
			public static readonly Guid Modulus = new Guid("DED764C4-5BC8-4BBB-8FB3-0D040054BCE2");
			/// <summary>
			/// Separate from Modulus above.
			/// </summary>
			public static readonly Guid Percent = new Guid("F592769B-82E9-40AE-B591-CB4D8B9E06A8");

			// Decimal Places
			public static readonly Guid DecimalPlaces_0 = new Guid("4247C5F2-275D-4B1A-A4CF-B6A2E6871E18");
			/// <summary>
			/// Five identities cover decimal-place counts 0 through 4, one per count. A count of 5
			/// or more has no entry here and would need a new field with its own GUID.
			/// </summary>
			public static readonly Guid DecimalPlaces_1 = new Guid("769253D7-7791-4A0D-8508-D2CD4E32CDB6");
			public static readonly Guid DecimalPlaces_2 = new Guid("14978A6F-1480-4855-82F1-CEBCEABC35DD");
			public static readonly Guid DecimalPlaces_3 = new Guid("E9FE2AFA-5BD0-42C2-9FF5-9D3C5A975C3E");
			public static readonly Guid DecimalPlaces_4 = new Guid("4B4019B9-6AD8-484B-B2CC-CA5F03C9A7EA");

			#endregion

			#region Logical Templates

			#region Count of For Someless

			/// <summary>
			/// AssertionRoot sits in this block between the All templates and the counting ones.
			/// </summary>
			public static readonly Guid AllAreTrue = new Guid("67AF01B0-54A7-43BD-B8F1-8A382995EEB5");
			public static readonly Guid AllAreFalse = new Guid("FF58D4CE-8D47-4C8E-87D2-506FAA351FB6");
			public static readonly Guid AssertionRoot = new Guid("27375EEA-4999-404B-B3DA-D8B6C523AC70");
			/// <summary>
			/// Counting quantifiers over true results. Each has a twin over false results further
			/// down.
			/// </summary>
			public static readonly Guid NoneAreTrue =
				 new Guid("EDC66125-BE52-4C75-8D7C-18E90216C8C0");
			public static readonly Guid AnyAreTrue =
				 new Guid("3646322B-85CD-420E-AA33-6C8EDBEB41DF");
			public static readonly Guid AtLeastNAreTrue =
				 new Guid("37805D92-BE6A-48AA-BEBE-9E385CBBF1C2");
			public static readonly Guid AtMostNAreTrue =
				 new Guid("B32915B1-AE0A-4E0D-BF02-FCB5757D523A");
			public static readonly Guid MoreThanNAreTrue =
				 new Guid("B211B434-AC92-4DFE-A03C-5DC3E6656234");
			public static readonly Guid LessThanNAreTrue =
				 new Guid("008FAB8D-C447-462B-BC7A-E6BB8A3DD560");
			public static readonly Guid ExactlyNAreTrue =
				 new Guid("37F33FC2-D268-4D81-B85A-7281E0B2F36A");
			public static readonly Guid OtherThanNAreTrue =
				 new Guid("22F1208B-AC04-4A04-98E0-CFAB6A6212EE");

			/// <summary>
			/// Mirror of the true-side block. Together they make nine pairs: All, None, Any,
			/// AtLeastN, AtMostN, MoreThanN, LessThanN, ExactlyN and OtherThanN, each with its own
			/// GUID.
			/// </summary>
			public static readonly Guid NoneAreFalse =
				 new Guid("44D3B825-BB66-4794-82ED-201716AFD027");
			public static readonly Guid AnyAreFalse =
				 new Guid("66872848-713F-49FD-AF63-279B1C8F2C7A");
			public static readonly Guid AtLeastNAreFalse =
				 new Guid("28747E1E-1551-43E1-9224-EACBD5CBDE23");
			public static readonly Guid AtMostNAreFalse =
				 new Guid("B25FAF89-8CAE-46B1-A96B-72A18564AC7A");
			public static readonly Guid MoreThanNAreFalse =
				 new Guid("1D79DE32-BDC2-4362-A986-2809B37A4064");
			public static readonly Guid LessThanNAreFalse =
				 new Guid("C6AFB662-25D4-4BD1-906A-E5C1EF01E064");
			public static readonly Guid ExactlyNAreFalse =
				 new Guid("4945EAC5-8FC8-4CB4-9E28-F1814EFE0CAA");
			public static readonly Guid OtherThanNAreFalse =
				 new Guid("5BA8DEEC-B03D-4796-8E93-8AD630A133C0");
			#endregion

			// 'Convert to Boolean' Templates from Boolean, Boolean Value Lists and Boolean Complex Values
			public static readonly Guid True = new Guid("A3CE9634-0027-46CE-87F4-4A353E0CE72F");
			/// <summary>
			/// Counterpart of True, so the two boolean literals have separate identities.
			/// </summary>
			public static readonly Guid False = new Guid("E214280E-54CA-4194-AD6C-14053ECDA31C");

			/// <summary>
			/// The general condition identity. The pairs below split equality and scalar comparison
			/// into true and false forms.
			/// </summary>
			public static readonly Guid Condition = new Guid("20D366C2-7608-44E4-847E-0DFB825340BD");

			/// <summary>
			/// Equality condition, in a true form and a false form.
			/// </summary>
			public static readonly Guid ConditionEqualityTrue = new Guid("3B3ADFBD-B94B-4A94-A644-2F0371F4DA85");
			public static readonly Guid ConditionEqualityFalse = new Guid("44748CFC-CE57-421F-A8EE-6C90909255C3");

			/// <summary>
			/// Scalar comparison condition, in a true form and a false form.
			/// </summary>
			public static readonly Guid ConditionScalarCompareTrue = new Guid("07C455A6-EFB6-4C4E-BFA2-9B0013DE6E9D");
			public static readonly Guid ConditionScalarCompareFalse = new Guid("F0579140-8DBA-40AB-8AE1-F0C4BFF65739");

			/// <summary>
			/// LogicalCondition comes with Or and And variants.
			/// </summary>
			public static readonly Guid LogicalCondition = new Guid("6A890755-AFDD-4283-B3D0-4B4959706643");
			public static readonly Guid OrLogical = new Guid("D2F13BAF-DFEC-4D73-BE40-E88344CB7FB9");
			public static readonly Guid AndLogical = new Guid("6CAC4D80-791B-4AAD-94B5-6778EDC0C17F");

            //Designed expressions
            public static readonly Guid DateDesigner = new Guid("E80BE02E-5DCB-4B1F-B840-B0A45B8C3E7F");
            /// <summary>
            /// Six designer GUIDs. CategoryNames has string constants with the same six member
            /// names, so these names need their class to tell a Guid from a string.
            /// </summary>
            public static readonly Guid DateTimeDesigner = new Guid("E18BD1F3-C347-4B9C-9457-C235E63FAEE7");
            public static readonly Guid IntegerDesigner = new Guid("A79838EA-CD41-4225-8DF1-26A7FBF3AB83");
            public static readonly Guid DecimalDesigner = new Guid("91059021-E3D5-4E0A-A6E8-727A35990F8D");
            public static readonly Guid StringDesigner = new Guid("4E32A5C1-316C-46F2-86E3-D53A2150311D");
            public static readonly Guid BooleanDesigner = new Guid("436DDC1F-641B-4E94-8FF9-4A8B03B39BC1");

            #endregion

            #region Notification Templates

            #region Notification

            /// <summary>
            /// Simple and complicated forms of firing a notification.
            /// </summary>
            public static readonly Guid FireNotificationTemplate = new Guid("B46C87BE-1906-486C-A3F9-B8F01D8FE8D1");
			public static readonly Guid FireNotificationComplicatedTemplate = new Guid("6E0CF8D4-9D9B-4659-82A9-5658BACCD22C");

			#endregion

			#region Notification Settings

			/// <summary>
			/// Setting templates for notification type, associated field and whether multiple
			/// notifications are allowed.
			/// </summary>
			public static readonly Guid NotificationTypeTemplate = new Guid("FCADB26E-F890-4C86-B244-B2D445D12A6E");
			public static readonly Guid AssociatedFieldTemplate = new Guid("F54DD87E-0DEE-4512-9DF6-E0A1FD231551");
			public static readonly Guid AllowMultipleNotificationsTemplate = new Guid("6F54361D-A201-4B22-8391-530E2051C603");

			/// <summary>
			/// One identity per notification type: error, warning and informational.
			/// </summary>
			public static readonly Guid ErrorNotificationTypeTemplate = new Guid("8F31C9D3-A9A3-4BCB-9D64-0CD8C37080CB");
			public static readonly Guid WarningNotificationTypeTemplate = new Guid("DD727015-7ECE-4633-8B0F-A5D9B3AB5163");
			public static readonly Guid InformationalNotificationTypeTemplate = new Guid("117E40E7-7694-4241-982E-89D192EA485E");
			#endregion

			#endregion

			#region Conversion

			/// <summary>
			/// Conversion to a value list, built fresh or from an existing list.
			/// </summary>
			public static readonly Guid ToValueList = new Guid("BE7190B0-D5B1-4854-BC85-F827FD9FE697");
			public static readonly Guid ToValueListFromExisting = new Guid("786A1A58-7CEA-4508-A32B-2BB413F799C9");

			#endregion

			#region Map Data

			/// <summary>
			/// One multi-select identity per primitive kind. CategoryNames has strings with the
			/// same member names.
			/// </summary>
			public static readonly Guid MultiSelectBoolean = new Guid("1E05F409-960C-46DD-B9E7-45B0DEF48D2C");

			public static readonly Guid MultiSelectDate = new Guid("38318778-12B7-4404-AF40-FF326ADFB947");
			public static readonly Guid MultiSelectDateTime = new Guid("DA20DD33-4C24-4543-81E3-5C0595D0712C");

			public static readonly Guid MultiSelectDecimal = new Guid("29C15C5E-BDCE-452A-8E2C-1E160231113F");

			public static readonly Guid MultiSelectInteger = new Guid("D928F47A-BD79-4DAC-BBFE-CF7D151F55B1");

			public static readonly Guid MultiSelectString = new Guid("2F5D0845-81BD-4797-BCE3-DCB43158BD3D");

            #endregion
        }

		#endregion

		#region Category Names

		/// <summary>
		/// Defines common category names.
		/// </summary>
		public static class CategoryNames
		{
			#region Primitive Value Category Names

			/// <summary>
			/// Const strings compared by value. Some values differ from their member names; here
			/// InLineIf holds "InLineIfCategory". Match on the value.
			/// </summary>
			public const string InLineIf = "InLineIfCategory";
			public const string NumericFormatString = "NumericFormatString";
			public const string DateFormatString = "DateFormatString";
			/// <summary>
			/// Holds "CaseSensitivityCategory", which differs from MenuGroupNames.CaseSensitivity,
			/// "Case Sensitivity".
			/// </summary>
			public const string CaseSensitivty = "CaseSensitivityCategory";
			public const string NumberOfDecimalPlaces = "NumberOfDecimalPlaces";
			public const string MonthName = "MonthName";
			/// <summary>
			/// Time-span count categories from years down to milliseconds, plus weekdays; each
			/// value equals its member name.
			/// </summary>
			public const string NumberOfYears = "NumberOfYears";
			public const string NumberOfMonths = "NumberOfMonths";
			public const string NumberOfDays = "NumberOfDays";
			public const string NumberOfHours = "NumberOfHours";
			public const string NumberOfMinutes = "NumberOfMinutes";
			public const string NumberOfSeconds = "NumberOfSeconds";
			public const string NumberOfMilliseconds = "NumberOfMilliseconds";
			public const string NumberOfWeekdays = "NumberOfWeekdays";

			#endregion

			#region Function Category Names

			// Methodological function category names
			public const string ArrayEqualityComparisonOperator = "ArrayEqualityComparisonOperatorCategory";
			/// <summary>
			/// The three array operator values end in "Category", while the scalar, equality and
			/// date operators below do not.
			/// </summary>
			public const string ArrayScalarComparisonOperator = "ArrayScalarComparisonOperatorCategory";
			public const string ArrayComparisonOperator = "ArrayComparisonOperatorCategory";
			public const string ScalarComparisonOperator = "ScalarComparisonOperator";
			public const string EqualityComparisonOperator = "EqualityComparisonOperator";
			public const string DateComparisonOperator = "DateComparisonOperator";
			public const string CollectionMethod = "CollectionMethod";

			#endregion

			#region Value Category Names

			/// <summary>
			/// Array value categories: general primitive, numeric, string and date-time.
			/// </summary>
			public const string PrimitiveArray = "PrimitiveArray";
			public const string NumericArray = "NumericArray";
			public const string StringArray = "StringArray";
			public const string DateTimeArray = "DateTimeArray";
			public const string Primitive = "Primitive";
			public const string Comparison = "Comparison";
			/// <summary>
			/// Pairs such as BooleanValue and Boolean, or DecimalValue and Decimal, are separate
			/// strings, so a check for one does not match the other.
			/// </summary>
			public const string BooleanValue = "BooleanValue";
			public const string Boolean = "Boolean";
			public const string DecimalValue = "DecimalValue";
			public const string IntegerValue = "IntegerValue";
			public const string Integer = "Integer";
			public const string Decimal = "Decimal";
			public const string NumberValue = "NumberValue";
			public const string Number = "Number";
            /// <summary>
            /// Designer category strings that share their member names with the Guid fields in
            /// TemplateGuids.
            /// </summary>
            public const string DateDesigner = "DateDesigner";
            public const string DateTimeDesigner = "DateTimeDesigner";
            public const string IntegerDesigner = "IntegerDesigner";
            public const string DecimalDesigner = "DecimalDesigner";
            public const string StringDesigner = "StringDesigner";
            public const string BooleanDesigner = "BooleanDesigner";
            public const string DateValue = "DateValue";
			public const string DateTimeValue = "DateTimeValue";
			public const string Date = "Date";
			/// <summary>
			/// Inside CategoryNames, the constants DateTime, Decimal, Boolean and String hide the
			/// System types of those names, so System types used here must be qualified.
			/// </summary>
			public const string DateTime = "DateTime";
			public const string StringValue = "StringValue";
			public const string TokenizedString = "TokenizedString";
			public const string String = "String";
            #endregion

            #region Function Category Names

            /// <summary>
            /// A second block of function categories. Its values differ from the operator
            /// categories above.
            /// </summary>
            public const string MathFunction = "MathFunction";
			public const string ContextFunction = "ContextFunction";
			public const string ConditionalFunction = "ConditionalFunction";
			public const string LogicalFunction = "LogicalFunction";
			public const string CollectionFunction = "CollectionFunction";
			public const string DateFunction = "DateFunction";
			public const string Interpreted = "Interpreted";
			public const string DataFunction = "DataFunction";
			public const string StringFunction = "StringFunction";
			public const string ConversionFunction = "ConversionFunction";
            public const string DesignedExpression = "DesignedExpression";

            #endregion

            #region Rule Category Names

            /// <summary>
            /// Rule-structure categories, with root and non-root variants kept as distinct values.
            /// </summary>
            public const string Expression = "Expression";
			public const string ConditionGroup = "ConditionGroup";
			public const string RootConditionGroup = "RootConditionGroup";
			public const string ConditionItem = "ConditionItem";
			public const string AppendConditionItem = "AppendConditionItem";
			public const string Condition = "Condition";
			public const string CollectionAction = "CollectionAction";
			public const string MethodWithReturnValue = "MethodWithReturnValue";
			public const string RootAction = "RootAction";
			public const string NonRootAction = "NonRootAction";
			public const string RootRule = "RootRule";
			public const string NonRootRule = "NonRootRule";
			public const string NonRootRuleElement = "NonRootRuleElement";
			public const string RootRuleElement = "RootRuleElement";
			public const string RuleElement = "RuleElement";
			public const string SchemaElement = "SchemaElement";
			/// <summary>
			/// The typed assignable-field values start with "Assignable" and end with "Field". Only
			/// AssignableField itself equals Constants.AssignableFieldSuffix.
			/// </summary>
			public const string AssignableField = "AssignableField";
			public const string AssignableBooleanField = "AssignableBooleanField";
			public const string AssignableIntegerField = "AssignableIntegerField";
			public const string AssignableDecimalField = "AssignableDecimalField";
			public const string AssignableDateField = "AssignableDateField";
			public const string AssignableDateTimeField = "AssignableDateTimeField";
			public const string AssignableStringField = "AssignableStringField";
			public const string CalculatedField = "CalculatedField";
			public const string PrimitiveField = "PrimitiveField";
			public const string EmbeddedEntityField = "EmbeddedEntityField";
			public const string ComplexField = "ComplexField";
			public const string LinkedEntityField = "LinkedEntityField";
			public const string Field = "Field";
			/// <summary>
			/// Collection kinds (embedded, linked, complex and generic) with matching
			/// collection-member values below.
			/// </summary>
			public const string EmbeddedEntityCollection = "EmbeddedEntityCollection";
			public const string LinkedEntityCollection = "LinkedEntityCollection";
			public const string ComplexCollection = "ComplexCollection";
			public const string Collection = "Collection";
			public const string IndependentEntity = "IndependentEntity";
			public const string DependentEntity = "DependentEntity";
			public const string Entity = "Entity";
			public const string EmbeddedCollectionMember = "EmbeddedCollectionMember";
			public const string ComplexCollectionMember = "ComplexCollectionMember";
			public const string LinkedCollectionMember = "LinkedCollectionMember";
			public const string CollectionMember = "CollectionMember";
			/// <summary>
			/// Table, query and document source categories, each a distinct string.
			/// </summary>
			public const string InLineTable = "InLineTable";
			public const string DatabaseTable = "DatabaseTable";
			public const string ValueListQuery = "ValueListQuery";
			public const string ValueListOwner = "ValueListOwner";
			public const string DataElement = "DataElement";
			public const string XPathQuery = "XPathQuery";
			public const string SqlQuery = "SqlQuery";
			public const string Query = "Query";
			public const string Document = "Document";
			public const string LinkedXmlDocument = "LinkedXmlDocument";
			public const string InlineXmlDocument = "InlineXmlDocument";
			public const string XmlDocument = "XmlDocument";
			/// <summary>
			/// Auto and Explicit sit beside RuleSet and RuleSetExplicit as separate values.
			/// </summary>
			public const string Auto = "Auto";
			public const string Explicit = "Explicit";
			public const string RuleSet = "RuleSet";
			public const string RuleSetExplicit = "RuleSetExplicit";
			public const string Decision = "Decision";
			public const string InLineValueList = "InLineValueList";
			public const string SqlValueList = "SqlValueList";
			public const string ValueList = "ValueList";
			/// <summary>
			/// UI container and element categories.
			/// </summary>
			public const string UIContainer = "UIContainer";
			public const string WindowType = "WindowType";
			public const string StartupLocation = "StartupLocation";
			public const string UIElement = "UIElement";
			public const string Classification = "Classification";
			public const string PreDefinedAction = "PreDefinedAction";
			public const string ValueListValue = "ValueListValue";
			public const string SelectCaseSimpleRule = "SelectCaseSimpleRule";

			#endregion

			#region Rule Application Category names

			/// <summary>
			/// Categories tied to rule-application items such as paths, names and notification
			/// settings.
			/// </summary>
			public const string RuleApplicationCategory = "RuleApplicationCategory";

			public const string RulePath = "RulePath";
			public const string SupportsRootContext = "SupportsRootContext";
			public const string IncludeChildren = "IncludeChildren";
			/// <summary>
			/// The value "DefName" drops the Category suffix that appears in the member name.
			/// </summary>
			public const string DefNameCategory = "DefName";
			public const string RuleName = "RuleName";
			public const string RuleSetName = "RuleSetName";
			public const string NotificationName = "NotificationName";
			/// <summary>
			/// NotificationTypes and NotificationTypesCategory hold different strings, so they are
			/// not interchangeable.
			/// </summary>
			public const string NotificationTypes = "NotificationTypes";
			public const string FireNotificationSettings = "FireNotificationSettings";
			public const string NotificationTypesCategory = "NotificationTypesCategory";
			public const string EndPointName = "EndPointName";
			public const string WorkflowName = "WorkflowName";
			/// <summary>
			/// Holds "MapDataTypes", not "MapDataCategory".
			/// </summary>
			public const string MapDataCategory = "MapDataTypes";

            #region MapData
            /// <summary>
            /// Multi-select categories whose member names match the Guid fields in TemplateGuids.
            /// </summary>
            public const string MultiSelectBoolean = "MultiSelectBoolean";
            public const string MultiSelectDate = "MultiSelectDate";
            public const string MultiSelectDateTime = "MultiSelectDateTime";
            public const string MultiSelectDecimal = "MultiSelectDecimal";
            public const string MultiSelectInteger = "MultiSelectInteger";
            public const string MultiSelectString = "MultiSelectString";
            #endregion

            #endregion

        }

		#endregion

		#region Constants

		/// <summary>
		/// Defines common standard template constants.
		/// </summary>
		public static class Constants
		{
			/// <summary>
			/// Single-character context separator, kept as a string.
			/// </summary>
			public const string CONTEXT_DELIM = ".";
			/// <summary>
			/// PlaceholderDelimiterString below holds the same symbol as a string. If one changes,
			/// the other must change with it.
			/// </summary>
			public const char PlaceholderDelimiter = '$';
			/// <summary>
			/// Separates a placeholder from its argument.
			/// </summary>
			public const char PlaceholderArgumentDelimiter = ':';
			/// <summary>
			/// This value is the comma character itself, while the Trigger constants further down
			/// hold names rather than characters.
			/// </summary>
			public const string ParamDelimTrigger = ",";
			public const string PlaceholderDelimiterString = "$";
			/// <summary>
			/// The leading space is part of the value. Concatenating "Sum" + this + "a, b" +
			/// LanguageParameterListEnd yields "Sum using (a, b)".
			/// </summary>
			public const string LanguageParameterListBegin = " using (";
			public const string LanguageParameterListEnd = ")";
			/// <summary>
			/// The decision variants have the same leading space and trailing "(" shape as
			/// LanguageParameterListBegin.
			/// </summary>
			public const string DecisionInputsListBegin = " using inputs (";
			public const string DecisionOutputsListBegin = " assigning outputs (";
			/// <summary>
			/// Name used for a user function that has no name of its own.
			/// </summary>
			public const string AnonymousUserFunction = "UserFunction";
			/// <summary>
			/// Same text as CategoryNames.AssignableField.
			/// </summary>
			public const string AssignableFieldSuffix = "AssignableField";

			/// <summary>
			/// These trigger values are names, "PlaceholderStartDelimiter" and
			/// "PlaceholderEndDelimiter", not the "$" delimiter itself.
			/// </summary>
			public const string OpenPlaceholderTrigger = "PlaceholderStartDelimiter";
			public const string ClosePlaceholderTrigger = "PlaceholderEndDelimiter";

			/// <summary>
			/// Const int, so its value is compiled into every caller.
			/// </summary>
			public const int MaxPlaceholderLength = 256;
			/// <summary>
			/// Paren and member-list triggers are also names, not the characters they refer to.
			/// </summary>
			public const string OpenParenTrigger = "OpenParenTrigger";
			public const string CloseParenTrigger = "CloseParenTrigger";
			public const string MemberListTrigger = "MemberListTrigger";
			/// <summary>
			/// Lower-case placeholder names for condition and context.
			/// </summary>
			public const string ConditionPlaceholderName = "condition";
			public const string ContextPlaceholderName = "context";
			/// <summary>
			/// Both assertion names begin with an underscore.
			/// </summary>
			public const string AssertionSyntaxName = "_assert";
			public const string AssertionContextName = "_regressionAssertion";
		}

		#endregion

		#region ConstraintCategories

		/// <summary>
		/// EditorBrowsable(Never) hides the class from IntelliSense completion in other projects.
		/// It does not change accessibility; the class is still public.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static class ConstraintCategories
		{
			/// <summary>
			/// AllowOrDeny and ValuesOrNot also appear in ConstraintMenuGroupNames, where they hold
			/// the display labels "Allow/Deny" and "Are/Are Not".
			/// </summary>
			public const string AllowOrDeny = "AllowOrDeny";
			public const string Deny = "Deny";
			public const string ValuesOrNot = "ValuesOrNot";
			/// <summary>
			/// One constraint-expression category per value kind. Match on the value, since some
			/// values are not the member name written out.
			/// </summary>
			public const string FieldConstraintExpression = "FieldConstraintExpression";
			public const string StringConstraintExpression = "StringContraintExpression";
			public const string NumberConstraintExpression = "NumberConstraintExpression";
			public const string DateConstraintExpression = "DateConstraintExpression";
			public const string DecimalConstraintExpression = "DecimalConstraintExpression";
			public const string ScalarConstraintExpression = "ScalarConstraintExpression";
			public const string IntegerConstraintExpression = "IntegerConstraintExpression";
			public const string BooleanConstraintExpression = "BooleanConstrainExpression";
		}
		#endregion

		#region ConstraintMenuGroupNames

		public static class ConstraintMenuGroupNames
		{
			/// <summary>
			/// Display labels containing "/" as a separator.
			/// </summary>
			public const string AllowOrDeny = "Allow/Deny";
			public const string ValuesOrNot = "Are/Are Not";
			public const string Constraints = "Constraints";
		}
		#endregion

		#region Precedence

		/// <summary>
		/// Defines common standard template precedence constants.
		/// </summary>
		public static class Precedence
		{
			/// <summary>
			/// Both defaults are set here: standard templates at 0 and custom templates at 100.
			/// </summary>
			public const int StandardTemplateDefault = 0;
			public const int NonExplicitCollectionMemberContext = 10;
			public const int CustomTemplateDefault = 100;
			/// <summary>
			/// ExecuteMethodParamValueListItem and LogicalAndOr are both 5, so a numeric comparison
			/// cannot tell them apart. AppenderAndOr at 4 sits just below them.
			/// </summary>
			public const int ExecuteMethodParamValueListItem = 5;
			public const int AppenderAndOr = 4;
			public const int LogicalAndOr = 5;
		}

		#endregion

		#region Order of Operations Valence Weights

		/// <summary>
		/// Defines common inter-parent precedence constants.
		/// </summary>
		public static class ValenceWeight
		{
			/// <summary>
			/// Ten apart from Disjunction at 10 up to Exponentiation at 70, leaving room for new
			/// weights between neighbours.
			/// </summary>
			public const int Exponentiation = 70;
			public const int MultiplicationDivision = 60;
			public const int AdditionSubtraction = 50;
			public const int Comparison = 40;
			public const int Negation = 30;
			public const int Conjunction = 20;
			public const int Disjunction = 10;
			/// <summary>
			/// 1000 is far above every other weight here.
			/// </summary>
			public const int InLineIf = 1000;
			/// <summary>
			/// Holds 0, like Precedence.StandardTemplateDefault, but the two are separate constants
			/// and one can change without the other.
			/// </summary>
			public const int StandardTemplateDefault = 0;
		}

		#endregion

		#region TokenActionGroups

		/// <summary>
		/// Group labels for token actions; each is a display string.
		/// </summary>
		public static class TokenActionGroups
		{
			public const string MoveUpOrDown = "Up/Down";
			public const string Navigation = "Navigation";
			public const string Reorder = "Reorder";
			public const string UndoRedo = "Undo/Redo";
			public const string ExpandContract = "Expand/Contract";
			public const string Clipboard = "Clipboard";
			public const string Delete = "Delete";
			/// <summary>
			/// The leading space makes this a suffix: "Month" + _Values gives "Month Values".
			/// </summary>
			public const string _Values = " Values";
			public const string Insert = "Insert";

			/// <summary>
			/// Menu text for the four move directions.
			/// </summary>
			public const string MOVE_UP_MENUTEXT = "Move Up";
			public const string MOVE_DOWN_MENUTEXT = "Move Down";
			public const string MOVE_LEFT_MENUTEXT = "Move Left";
			public const string MOVE_RIGHT_MENUTEXT = "Move Right";
		}

		#endregion
	}

	#endregion
}
