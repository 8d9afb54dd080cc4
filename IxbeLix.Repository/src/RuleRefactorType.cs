/*
 * Internal list of refactoring operations over rule definitions: renames, removals, placeholder,
 * syntax and argument changes, invalid-name collection, pruning, upgrading and rule set parameter
 * changes.
 */
namespace IxbeLix.Repository
{
	enum RuleRefactorType
	{
		DefRenaming,
		FunctionRemoved,
		FunctionRenamed,
		DefTemplateRemoved,
		PruneSyntax,
		DefTemplatePlaceholdersChanged,
		FunctionPlaceholdersChanged,
		FunctionSyntaxChanged,
		PlaceholderNameChanged,
		FunctionPlaceholderNameChanged,
		CollectInvalidFunctionNames,
		CollectInvalidTemplateNames,
		Upgrader,
		ListValuesChanged,
		UdfArgumentsChanged,
		RuleSetParametersChanged,
		RuleSetParameterNameChanged
	}
}
