/*
 * Fixed names for system members. Two are suffixes for a field name, several are built by
 * prefixing Constants.SystemMemberPrefix, and two are plain rule set names.
 */
#pragma warning disable 1591  // Generated code
namespace IxbeLix.Repository.Infos
{
  static class SystemFieldNames
  {
    /// <summary>
    /// For a field named Age, appending these suffixes gives Age_Constraints and
    /// Age_ValidateConstraints.
    /// </summary>
    public const string FieldConstraintsRuleSetSuffix = "_Constraints";
    public const string FieldCheckConstraintsActionSuffix = "_ValidateConstraints";
    /// <summary>
    /// These concatenations compile as constants only because Constants.SystemMemberPrefix is
    /// itself a const.
    /// </summary>
    public const string IsInvalid = Constants.SystemMemberPrefix + "isInvalid";
    public const string ParentContainer = Constants.SystemMemberPrefix + "parentContainer";
    public const string ApplyDefaultsRuleset = Constants.SystemMemberPrefix + "defaultsRuleset";
    public const string IndependentRuleSetName = "Rules";
    public const string ValueList = Constants.SystemMemberPrefix + "valueList";
    public const string ParentContext = Constants.SystemMemberPrefix + "parentContext";
    public const string ChildContext = Constants.SystemMemberPrefix + "childContext";
    public const string DecisionStartRuleSetName = "DecisionStart";
  }
}
#pragma warning restore 1591
