/*
 * Lists the kinds of rule action.
 */
namespace IxbeLix.Repository.RuleElements
{
	public enum RuleActionType
	{
		/// <summary>
		/// The values are implicit, running from None = 0 to ExecuteDecision = 37. Inserting or
		/// reordering a member renumbers every member after it.
		/// </summary>
		None,
		ActionSet,
		AddCollectionMember,
		ApplyRuleSet,
		ClosePopup,
		CopyEntity,
		DeclareVariable,
		ExecuteAction,
		ExecuteMethod,
		ExecuteSqlQuery,
		FireEvent,
		FireNotification,
		RemoveCollectionMember,
		SetFieldInvalidInternal,
		SetValue,
		SendMail,
		ShowPopup,
		ClearCollection,
		CreateEntity,
		SortCollection,
		CopyCollection,
		SetFieldInvalid,
		ExecuteWebServiceOperation,
		ExecuteXPathQuery,
		HaltRuleSet,
		ActivateRuleSet,
		DeactivateRuleSet,
		ActivateCategory,
		DeactivateCategory,
		ExecuteMemberRuleSet,
		RefreshFields,
		ExecuteWorkflow,
		RuleSetParameter,
		ExecuteRestService,
		MapData,
		ExecuteJavaScriptFunction,
		ForEach,
		ExecuteDecision
	}
}
