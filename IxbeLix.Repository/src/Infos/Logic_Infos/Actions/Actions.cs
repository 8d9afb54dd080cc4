using IxbeLix.Repository.Collections;

namespace IxbeLix.Repository.Infos.Logic_Infos.Actions
{
	#region Interfaces
	internal interface IExecuteDecisionActionFieldValueInfo : IInfo
	{
		string Name { get; }
	}

	/// <summary>
	/// Compiled information for running a decision: its container, start rule set and the key for
	/// its context value stack. Info class for <see cref="Repository.RuleElements.ExecuteDecisionActionDef"/>.
	/// </summary>
	internal interface IExecuteDecisionActionInfo : IActionInfo
	{
		/// <summary>
		/// Gets the Decision container rule set info.
		/// </summary>
		IContainerInfo DecisionContainerInfo { get; }
		/// <summary>
		/// Gets the Starting rule set info of the Decision.
		/// </summary>
		IRuleSetInfo DecisionStartRuleSetInfo { get; }
		string DecisionContextValueStackKey { get; }
		/// <summary>
		/// The HasMembers flags let callers skip input or output handling without enumerating the
		/// collections.
		/// </summary>
		bool Inputs_HasMembers { get; }
		bool Outputs_HasMembers { get; }
		/// <summary>
		/// Gets the recurring input actions of the Execute Decision Action.
		/// </summary>
		IExecuteDecisionActionInfoInputActionsCollection InputActions { get; }
		bool InputActions_HasMembers { get; }
		/// <summary>
		/// Gets the recurring output actions of the Execute Decision Action.
		/// </summary>
		IExecuteDecisionActionInfoOutputActionsCollection OutputActions { get; }
		bool OutputActions_HasMembers { get; }
	}
	#endregion
}
