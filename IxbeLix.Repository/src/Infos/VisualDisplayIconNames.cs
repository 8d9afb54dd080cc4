/*
 * Holds string constants that name display icons: one for each kind of rule element, data element,
 * action, data source and schema. Every constant's value equals its own name, except Complex,
 * whose value is "Entity", the same as Entity. Code that matches on these values therefore gets
 * the same icon for both, and it cannot tell a complex element from an entity by this string
 * alone. These are const fields, so each use is compiled in as a literal, and changing a value
 * needs a rebuild of every caller.
 */
#region using
#endregion

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Internal static class mapping entity names to strings.
	/// </summary>
	internal static class VisualDisplayIconNames
	{
		public const string Function = "Function";
		/// <summary>
		/// Complex shares the value "Entity" with the Entity constant below, so both give the same
		/// icon name.
		/// </summary>
		public const string Complex = "Entity";
		public const string Entity = "Entity";
		public const string ReferencedEntity = "ReferencedEntity";
		public const string RuleApplication = "RuleApplication";
		public const string Calculation = "Calculation";
		/// <summary>
		/// Each Temp name is the plain name with "Temp" added at the end. Calculation,
		/// EntityCollection, Collection, EntityField and Field each have one.
		/// </summary>
		public const string CalculationTemp = "CalculationTemp";
		public const string EntityCollection = "EntityCollection";
		public const string EntityCollectionTemp = "EntityCollectionTemp";
		public const string Collection = "Collection";
		public const string CollectionTemp = "CollectionTemp";
		public const string EntityField = "EntityField";
		public const string EntityFieldTemp = "EntityFieldTemp";
		public const string Field = "Field";
		public const string FieldTemp = "FieldTemp";
		public const string RuleFlow = "RuleFlow";
		public const string RuleSet = "RuleSet";
		public const string SetValue = "SetValue";
		public const string Variable = "Variable";
		/// <summary>
		/// IfThen and IfThenElse (further down) are separate names, so each of those two rule forms
		/// has its own icon.
		/// </summary>
		public const string IfThen = "IfThen";
		public const string Classification = "Classification";
		public const string AddCollectionMember = "AddCollectionMember";
		public const string ExecuteRuleSet = "ExecuteRuleSet";
		public const string Constraints = "Constraints";
		public const string ClearCollection = "ClearCollection";
		public const string CopyCollection = "CopyCollection";
		public const string CopyEntity = "CopyEntity";
		public const string DecisionTable = "DecisionTable";
		public const string IfThenElse = "IfThenElse";
		/// <summary>
		/// Notifications get three icon names, one for each severity: Warning, Error and Info.
		/// </summary>
		public const string FireNotificationWarning = "FireNotificationWarning";
		public const string FireNotificationError = "FireNotificationError";
		public const string FireNotificationInfo = "FireNotificationInfo";
		public const string Refresh = "Refresh";
		public const string DecisionTableRow = "DecisionTableRow";
		public const string RemoveCollectionMember = "RemoveCollectionMember";
		/// <summary>
		/// DeactivateRuleSetByCategory, ActivateRuleSet, DeactivateRuleSet and
		/// ActivateRuleSetByCategory are four distinct names. Activating or deactivating by name or
		/// by category each needs its own constant.
		/// </summary>
		public const string DeactivateRuleSetByCategory = "DeactivateRuleSetByCategory";
		public const string SendMail = "SendMail";
		public const string SetFieldInvalid = "SetFieldInvalid";
		public const string ActivateRuleSet = "ActivateRuleSet";
		public const string DeactivateRuleSet = "DeactivateRuleSet";
		public const string SortCollection = "SortCollection";
		public const string Template = "Template";
		/// <summary>
		/// DatabaseSchema, AssemblySchema and Vocabulary name schema icons. DatabaseConnection,
		/// DatabaseTable and the query and document names name data source icons.
		/// </summary>
		public const string DatabaseSchema = "DatabaseSchema";
		public const string DatabaseConnection = "DatabaseConnection";
		public const string LanguageRule = "LanguageRule";
		/// <summary>
		/// ExecuteMethod, ExecuteJavaScriptFunction, ExecuteSqlQuery, ExecuteWebService,
		/// ExecuteWorkflow, ExecuteXPathQuery and ExecuteDecision each have their own icon name.
		/// </summary>
		public const string ExecuteMethod = "ExecuteMethod";
		public const string ExecuteJavaScriptFunction = "ExecuteJavaScriptFunction";
		public const string ExecuteSqlQuery = "ExecuteSqlQuery";
		public const string LinkedXmlDocument = "LinkedXmlDocument";
		public const string While = "While";
		public const string ActivateRuleSetByCategory = "ActivateRuleSetByCategory";
		public const string Workflow = "Workflow";
		public const string Halt = "Halt";
		public const string ExecuteWebService = "ExecuteWebService";
		public const string ExecuteWorkflow = "ExecuteWorkflow";
		public const string ExecuteXPathQuery = "ExecuteXPathQuery";
		/// <summary>
		/// InlineValueList and QueryValueList separate value lists written inline from lists filled
		/// by a query. InlineTable and DatabaseTable split tables the same way.
		/// </summary>
		public const string InlineValueList = "InlineValueList";
		public const string QueryValueList = "QueryValueList";
		public const string SqlQuery = "SqlQuery";
		public const string XPathQuery = "XPathQuery";
		public const string SendMailServer = "SendMailServer";
		public const string WebService = "WebService";
		public const string InlineXmlDocument = "InlineXmlDocument";
		public const string DatabaseTable = "DatabaseTable";
		public const string InlineTable = "InlineTable";
		/// <summary>
		/// UserDefinedFunction names a single function. UserDefinedFunctionLibrary and
		/// AssemblyFunctionLibrary name its containers.
		/// </summary>
		public const string UserDefinedFunction = "UserDefinedFunction";
		public const string UserDefinedFunctionLibrary = "UserDefinedFunctionLibrary";
		public const string Categorize = "Categorize";
		public const string Vocabulary = "Vocabulary";
		public const string AssemblySchema = "AssemblySchema";
		public const string AssemblyFunctionLibrary = "AssemblyFunctionLibrary";
		public const string ForEach = "ForEach";
		public const string ExecuteDecision = "ExecuteDecision";
	}
}
