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
	/// its context value stack.
	/// </summary>
	internal interface IExecuteDecisionActionInfo : IActionInfo
	{
		IContainerInfo DecisionContainerInfo { get; }
		IRuleSetInfo DecisionStartRuleSetInfo { get; }
		string DecisionContextValueStackKey { get; }
		/// <summary>
		/// The HasMembers flags let callers skip input or output handling without enumerating the
		/// collections.
		/// </summary>
		bool Inputs_HasMembers { get; }
		bool Outputs_HasMembers { get; }
		IExecuteDecisionActionInfoInputActionsCollection InputActions { get; }
		bool InputActions_HasMembers { get; }
		IExecuteDecisionActionInfoOutputActionsCollection OutputActions { get; }
		bool OutputActions_HasMembers { get; }
	}
	#endregion
}
