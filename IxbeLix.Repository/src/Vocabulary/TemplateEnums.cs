/*
 * Serializable enums for vocabulary templates: placeholder value kinds, scope, availability,
 * selection mode, impersonation kind and template type. All but TemplateScope number their members
 * by position, so inserting a member shifts the values of those after it. Each enum defaults to
 * its first member, value 0.
 */
using System;
using System.ComponentModel;

namespace IxbeLix.Repository.Vocabulary
{
	[Serializable]
	public enum PlaceholderValueDefType
	{
		Category,
		DataType,
		Entity,
		Literal,
		List,
		Expression
	}

	/// <summary>
	/// These are flags: Local together with Referenced is 3. Because Disabled is 0,
	/// HasFlag(Disabled) is true for any value.
	/// </summary>
	[Serializable, Flags]
	public enum TemplateScope
	{
		Disabled = 0,
		Local = 1,
		Referenced = 2
	}

	[Serializable]
	public enum TemplateAvailability
	{
		Exclude,
		Include
	}

    [Serializable]
    public enum TemplateSelectionMode
    {
        Template,
        Token
    }

    [Serializable]
	public enum ImpersonationDefType
	{
		DataType,
		Entity,
		/// <summary>
		/// Category still holds value 2 and parses normally; EditorBrowsable only hides it from
		/// IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		Category
	}

    /// <summary>
    /// Each member carries two types in TemplateTypeClassMapping, a RuleElements action def first
    /// and a template def second. Values run from 0 for Expression to 17 for ExecuteDecision.
    /// </summary>
    [Serializable]
    public enum TemplateType
    {
        /// <summary>
        /// Expression alone passes null in place of an action type.
        /// </summary>
        [TemplateTypeClassMapping(null, typeof(ExpressionTemplateDef))]
        Expression,

        [TemplateTypeClassMapping(typeof(RuleElements.FireNotificationActionDef), typeof(NotificationTemplateDef))]
        Notification,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteActionDef), typeof(ExecuteRulesetTemplateDef))]
        ExecuteRuleset,

        [TemplateTypeClassMapping(typeof(RuleElements.SetValueActionDef), typeof(AssignmentTemplateDef))]
        Assignment,

        [TemplateTypeClassMapping(typeof(RuleElements.AddCollectionMemberActionDef), typeof(AddCollectionMemberTemplateDef))]
        AddCollectionMember,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteMemberRuleSetActionDef), typeof(ExecuteMemberRulesetTemplateDef))]
        ExecuteMemberRuleset,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteRestServiceActionDef), typeof(ExecuteRestServiceTemplateDef))]
        ExecuteRestService,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteMethodActionDef), typeof(DefTemplates.ExecuteMethodTemplateDef))]
        ExecuteMethod,

        [TemplateTypeClassMapping(typeof(RuleElements.ClearCollectionActionDef), typeof(ClearCollectionTemplateDef))]
        ClearCollection,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteSqlQueryActionDef), typeof(DefTemplates.ExecuteSqlQueryTemplateDef))]
        ExecuteSqlQuery,

        [TemplateTypeClassMapping(typeof(RuleElements.SortCollectionActionDef), typeof(SortCollectionTemplateDef))]
        SortCollection,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteWebServiceOperationActionDef), typeof(DefTemplates.ExecuteWebServiceTemplateDef))]
        ExecuteWebService,

        [TemplateTypeClassMapping(typeof(RuleElements.ActivateRuleSetActionDef), typeof(DefTemplates.ActivateRuleSetTemplateDef))]
        ActivateRuleset,
        
        [TemplateTypeClassMapping(typeof(RuleElements.DeactivateRuleSetActionDef), typeof(DefTemplates.DeactivateRuleSetTemplateDef))]
        DeactivateRuleset,

        /// <summary>
        /// The two by-category members map to ActivateCategoryActionDef and
        /// DeactivateCategoryActionDef, whose names do not contain Ruleset.
        /// </summary>
        [TemplateTypeClassMapping(typeof(RuleElements.ActivateCategoryActionDef), typeof(DefTemplates.ActivateCategoryTemplateDef))]
        ActivateRulesetByCategory,

        [TemplateTypeClassMapping(typeof(RuleElements.DeactivateCategoryActionDef), typeof(DefTemplates.DeactivateCategoryTemplateDef))]
        DeactivateRulesetByCategory,

        [TemplateTypeClassMapping(typeof(RuleElements.RemoveCollectionMemberActionDef), typeof(DefTemplates.RemoveCollectionMemberTemplateDef))]
        RemoveCollectionMember,

        [TemplateTypeClassMapping(typeof(RuleElements.ExecuteDecisionActionDef), typeof(ExecuteDecisionTemplateDef))]
        ExecuteDecision
    }
}
