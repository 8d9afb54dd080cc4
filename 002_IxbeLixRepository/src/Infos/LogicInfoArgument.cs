using System.Reflection;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  /// <summary>
  /// Member names are kept as written, so they stay usable when an argument is looked up by name.
  /// </summary>
  [Obfuscation(Exclude=true)]
  internal enum LogicInfoArgument
  {
    /// <summary>
    /// Names of the arguments of logic infos.
    /// </summary>
    Target,
    Value,
    TargetRuleSet,
    IsIndependentRuleSet,
    ParameterName,
    ParameterValue,
    DefaultValue,
    Element,
    Message,             // from MessageEval
    NotificationType,
    NotificationMode,
    SqlQuery,
    HaltAll,
    IsActive,
    TargetCategory,
    TargetCollection,
    MemberIndex,
    SortOrder,
    Field,
    Action,
    Condition,
    Expression,
    CopyAction,
    SortAction,
    DataElement,
    UseFirstMatchingRow,
    ResultAction,
    OutputAction,
    FromAddress,
    ToAddress,
    Subject,
    FromName,
    Attachment,
    MailServer,
    UpdateAction,
    SourceCollection,
    Filter,
    MemberAction,
    Source,
    DefaultAction,
    ContextOf,
    ContextElement,
    ColumnMappings,
    XPathQuery,
    QueryReturnAssignTo,
    ReturnFirstRow,
    AppendToTargetCollection,
    State,
    AppendedCollectionMember,
    TargetTable,
    TableRowAction,
    FunctionLibrary,
    LibraryType,
    IsStatic,
    MethodName,
    MethodAlias,
    WebService,
    Timeout,
    VersionIndex,
    Version,
    AllowCondition,
    DenyCondition,
    EffectiveDate,
    CreatedDate,
    Uri,
    Verb,
    StatusCode,
    AuthenticationType,
    ContentType,
    HeaderName,
    HeaderValue,
    RequestBody,
    ResponseBody,
    RequestHeaders,
    ResponseHeaders,
    ReasonPhrase,
    Retries,
    FunctionName,
    DecisionTableRow,
	/// <summary>
	/// New members belong at the end so existing members keep their numeric values.
	/// </summary>
	IteratorVariable,
    TargetDecision,
  }
}
#pragma warning restore 1591
