/*
 * Contract for the session context that elements run in. It exposes session state, rule
 * application info, context properties, the dependency scope, frame id, value stack and timer. It
 * also creates entities, decisions and independent rule sets, runs rule sets and looks up elements
 * by identifier.
 */
#region Using Directives

using System;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Provides the session context in which elements are read, created and executed.
	/// </summary>
	internal interface IElementContext
	{
		bool FromSDK { get; }

		SessionState SessionState { get; }

		IRuleApplicationInfo RuleAppInfo { get; }

		ContextPropertyManager ContextProps { get; }

		DependencyScope Scope { get; }

		long FrameId { get; }

		IValueStack ValueStack { get; }

		RuleExecutionLog ExecuteRuleSet(RuleSet ruleset, object[] arguments);

		Element GetElement(string elementIdentifier);

		Entity CreateEntity(string entityName, object boundValue, EntityOrigin origin);

		/// <summary>
		/// Same as the overload above, but with an explicit EntityStateType that chooses XML or
		/// JSON state serialization.
		/// </summary>
		Entity CreateEntity(string entityName, object boundValue, EntityOrigin origin, EntityStateType stateType);

		Decision CreateDecision(string decisionName);

		RuleSet CreateIndependentRuleSet(string ruleSetName);

		void StartBulkLoadState();

		void StopBulkLoadState(IStateElement root);

		void UpdateScope(Lazy<DependencyScope> scope);

		bool CanReadRuleValues { get; }

		IHighResolutionTimer Timer { get; }
	}
}
