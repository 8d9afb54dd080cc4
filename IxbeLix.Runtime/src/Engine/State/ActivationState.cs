/*
 * Keeps runtime activation for rule sets that are neither explicit nor AlwaysActive, layered over
 * each rule set's default. An entry keyed by rule set InfoId is created only when a global change
 * departs from the default or when an instance exception is set; without an entry, IsRuleSetActive
 * returns the default. Any global or per-instance change that alters the effective state adds the
 * rule set element to the session agenda or removes it, and reports the change to instrumentation
 * when that is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
	internal sealed class ActivationState
	{
		private readonly SessionState _state;
		/// <summary>
		/// A rule set with no entry here is at its default activation.
		/// </summary>
		private readonly IDictionary<int, RuleSetActivationState> _activations = new Dictionary<int, RuleSetActivationState>();

		private static void ValidateRuleSetFireMode(IRuleSetInfo ruleSet)
		{
			// The public setters throw for explicit rule sets, while the category path filters
			// them out instead.
			if (ruleSet.IsExplicit)
				throw new InvalidOperationException("Cannot set activation state on explicit RuleSet '" + ruleSet.Name + "'.");
		}

		public ActivationState(SessionState session)
		{
			_state = session;
		}

		public void Clear()
		{
			_activations.Clear();
		}

		public void SetRuleSetActivation(IRuleSetInfo ruleSetInfo, bool active, RuleEngine engine, long frameId)
		{
			ValidateRuleSetFireMode(ruleSetInfo);
			SetRuleSetActivation(ruleSetInfo, active, null, engine, frameId);
		}

		public void SetCategoryActivation(ICategoryInfo categoryInfo, bool active, RuleEngine engine, long frameId)
		{
			// Explicit members are skipped silently, and the category name is passed on for
			// instrumentation.
			foreach (var ruleSetInfo in categoryInfo.Members.OfType<IRuleSetInfo>().Where(rs => rs.IsExplicit == false))
				SetRuleSetActivation(ruleSetInfo, active, categoryInfo.CategoryName, engine, frameId);
		}

		private void SetRuleSetActivation(IRuleSetInfo ruleSetInfo, bool active, string category, RuleEngine engine, long frameId)
		{
			if (ruleSetInfo.ActivationSetting == ActivationSetting.AlwaysActive)
				return;

			bool changed = false;
			RuleSetActivationState activationState;
			if (_activations.TryGetValue(ruleSetInfo.InfoId, out activationState))
			{
				changed = activationState.SetActivation(active);
			}
			else
			{
				var defaultActivationState = GetRuleSetDefaultActivation(ruleSetInfo);
				// A request equal to the default creates no entry and leaves changed false, so the
				// method returns before activationState, still null, is used.
				if (active != defaultActivationState)
				{
					activationState = new RuleSetActivationState(defaultActivationState);
					_activations.Add(ruleSetInfo.InfoId, activationState);
					changed = activationState.SetActivation(active);
				}
			}
			if (changed == false)
				return;

			// Every container of the rule set's parent type is updated, except those with a
			// per-instance exception, whose effective state does not follow the global flag.
			var exceptionInstances = activationState.Instances;
			foreach (var ruleSetElement in _state.GetContainers().Where(container => container.ContainerInfo.InfoId == ruleSetInfo.ParentContainer.InfoId && exceptionInstances.Contains(container.ContainerId) == false).Select(container => container.GetElement(ruleSetInfo)))
			{
				OnActivationChanged(ruleSetElement, active);
				if (engine.ShouldInstrument_StateChanges)
					engine.Instrument_ActivationChanged(ruleSetElement, active, category, frameId);
			}
		}

		public void SetRuleSetInstanceActivation(IRuleSetInfo ruleSetInfo, StateContainer container, bool active, RuleEngine engine, long frameId)
		{
			ValidateRuleSetFireMode(ruleSetInfo);
			if (ruleSetInfo.ActivationSetting == ActivationSetting.AlwaysActive)
				return;

			RuleSetActivationState activationState;
			// Unlike the global path, an entry is always created here, because the per-container
			// exception has to be stored in it.
			if (_activations.TryGetValue(ruleSetInfo.InfoId, out activationState) == false)
			{
				var defaultActivationState = GetRuleSetDefaultActivation(ruleSetInfo);
				activationState = new RuleSetActivationState(defaultActivationState);
				_activations.Add(ruleSetInfo.InfoId, activationState);
			}
			// Only a change in this container's effective state touches the agenda.
			if (activationState.SetInstanceActivation(container.ContainerId, active) == false)
				return;
			var element = container.GetElement(ruleSetInfo);
			OnActivationChanged(element, active);
			if (engine.ShouldInstrument_StateChanges)
				engine.Instrument_ActivationChanged(element, active, null, frameId);
		}

		/// <summary>
		/// Checks the container's exception first, then the global flag, and falls back to the
		/// default when the rule set has no entry.
		/// </summary>
		public bool IsRuleSetActive(StateContainer container, IRuleSetInfo ruleSetInfo)
		{
			if (ruleSetInfo.ActivationSetting == ActivationSetting.AlwaysActive || ruleSetInfo.IsExplicit)
				return true;
			RuleSetActivationState activationState;
			if (_activations.TryGetValue(ruleSetInfo.InfoId, out activationState) == false)
				return GetRuleSetDefaultActivation(ruleSetInfo);
			return activationState.IsRuleSetActive(container.ContainerId);
		}

		private void OnActivationChanged(IStateElement element, bool active)
		{
			// Activating queues the element and calls OnActivated; deactivating only removes it
			// from the agenda.
			var executable = (IExecutableElement)element;
			if (active)
			{
				_state.AddToAgenda(executable);
				executable.OnActivated();
			}
			else
			{
				_state.RemoveFromAgenda(executable);
			}
		}

		private static bool GetRuleSetDefaultActivation(IRuleSetInfo ruleSetInfo)
		{
			// Explicit rule sets count as active; otherwise only ActiveByDefault starts active.
			if (ruleSetInfo.IsExplicit == true)
				return true;

			return ruleSetInfo.ActivationSetting == ActivationSetting.ActiveByDefault ? true : false;
		}

		public IDictionary<int, RuleSetActivationState> Activations
		{
			get
			{
				return _activations;
			}
		}

		public sealed class RuleSetActivationState
		{
			private bool _isActive;
			/// <summary>
			/// Per-container overrides keyed by ContainerId, created on the first instance change.
			/// </summary>
			private Dictionary<Guid, bool> _exceptions;

			public RuleSetActivationState(bool defaultActivationState)
			{
				_isActive = defaultActivationState;
			}

			public bool SetActivation(bool active)
			{
				if (_isActive != active)
				{
					_isActive = active;
					return true;
				}
				return false;
			}

			/// <summary>
			/// Returns whether the container's effective state changed. An exception is stored even
			/// when it matches the global flag: with the flag true and no exception, setting true
			/// returns false but pins the container, so a later global change skips it.
			/// </summary>
			public bool SetInstanceActivation(Guid containerId, bool active)
			{
				if (_exceptions == null)
					_exceptions = new Dictionary<Guid, bool>();
				var current = _isActive;
				bool exceptionActivationState;
				if (_exceptions.TryGetValue(containerId, out exceptionActivationState))
				{
					current = exceptionActivationState;
					if (exceptionActivationState != active)
						_exceptions[containerId] = active;
				}
				else
				{
					_exceptions.Add(containerId, active);
				}
				return current != active;
			}

			public bool IsRuleSetActive(Guid containerId)
			{
				if (_exceptions == null)
					return _isActive;
				bool exceptionActivationState;
				return _exceptions.TryGetValue(containerId, out exceptionActivationState) ? exceptionActivationState : _isActive;
			}

			/// <summary>
			/// Reports the global flag only, ignoring per-container exceptions.
			/// </summary>
			public bool IsPatternActive
			{
				get
				{
					return _isActive;
				}
			}

			public IEnumerable<Guid> Instances
			{
				get
				{
					// A snapshot array of containers with exceptions, empty when none was ever
					// set.
					return _exceptions?.Keys.ToArray() ?? Enumerable.Empty<Guid>();
				}
			}
		}
	}
}
