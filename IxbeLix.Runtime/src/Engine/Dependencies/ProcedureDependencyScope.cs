/*
 * Scope for procedures that records no dependencies. It shares the engine, ring, RuleSet stack,
 * scope id and new-container tracker of the scope it is built from, or starts fresh from an engine
 * and ring. On start and end it runs engine agenda items when the info has pre- or post-execute
 * behavior. For a RuleSet, the base pushes and pops the stack, and on end the transient child
 * containers not rooted to the SDK are uninitialized.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Dependencies
{
	internal class ProcedureDependencyScope : DependencyScope
	{
		private readonly Dictionary<Guid, StateContainer> _newContainerTracker;

		/// <summary>
		/// The RuleSet stack object is shared, so pushes and pops here are seen by the source
		/// scope, unless it was null and the base creates a new one.
		/// </summary>
		public ProcedureDependencyScope(DependencyScope currentScope) : base(null, currentScope.Engine, currentScope.Ring, currentScope.RuleSetStack, currentScope.ScopeId)
		{
			_newContainerTracker = currentScope.NewContainerTracker;
		}

		public ProcedureDependencyScope(RuleEngine engine, int ring) : base(null, engine, ring, null, Guid.NewGuid()) { }

		public override void StartExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack stack)
		{
			base.StartExecute(executableInfo, parentContainer, frameId, stack);

			if (executableInfo.PreExecuteAgendaBehavior == null)
			{
				return;
			}
			
			var clearMode = executableInfo.PreExecuteAgendaBehavior.ClearMode;
			// s/b equivalent at this point, but we're not going to rely on that here
			var thresholdRing = executableInfo.PreExecuteAgendaBehavior.BelowRingNumber - 1;

			Engine.ProcessAgendaItems(frameId, clearMode, thresholdRing);
		}

		public override void EndExecute(IExecutableInfo executableInfo, StateContainer parentContainer, long frameId, IValueStack valueStack)
		{
			// The base runs first, so transient containers are disconnected and the RuleSet popped
			// before post-execute agenda items run.
			base.EndExecute(executableInfo, parentContainer, frameId, valueStack);

			var postExecuteAgendaBehavior = executableInfo.PostExecuteAgendaBehavior;
			if (postExecuteAgendaBehavior == null)
			{
				return;
			}

			// s/b equivalent at this point, but we're not going to rely on that here
			var thresholdRing = postExecuteAgendaBehavior.BelowRingNumber - 1;

			Engine.ProcessAgendaItems(frameId, postExecuteAgendaBehavior.ClearMode, thresholdRing);
		}

		public override void DisconnectTransientStateFromRuleSet(StateContainer parentContainer, IRuleSetInfo ruleSetInfo, long frameId)
		{
			// this is a no-op for default values
			if (ruleSetInfo.IsForDefaultValues)
				return;

			foreach (var info in ruleSetInfo.TransientChildContainers)
			{
				var container = (ContainerElement)parentContainer.GetElementByOrdinal(info.ElementOrdinal);
				if (container.IsRootedToSdk == false)
				{
					container.Uninitialize(false, this, frameId);
				}
			}
		}

		public override void AddCreatedContainer(StateContainer container)
		{
			// Skipped when there is no tracker, for context containers, and for containers created
			// under another scope id.
			if (_newContainerTracker == null || container.ContainerInfo.IsContextContainer || container.CreateByScopeId != ScopeId)
			{
				return;
			}

			// Keyed by container id, so recording the same container again replaces its entry.
			_newContainerTracker[container.ContainerId] = container;
		}
	}
}
