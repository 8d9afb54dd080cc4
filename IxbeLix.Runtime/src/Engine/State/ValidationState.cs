/*
 * Tracks validation failures, keeping at most one reason for each element that fires it, indexed
 * both by that element and by the target field it marks invalid. Reasons are deactivated instead
 * of deleted, so Count and GetAllReasons include inactive ones. A run first calls
 * PrepareForNextExecute to mark reasons that are not auto-retractable. AddInvalidReason clears the
 * mark on any reason that fires again, and RemoveMarkedValidationReasons then deactivates the
 * rest. A target's invalid flag is cleared once it has no active reasons left.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
	internal class ValidationState
	{
		static readonly List<ValidationReason> EmptyValidationReasonsList = new List<ValidationReason>();

		private readonly Dictionary<IStateElement, ValidationReason> _reasons;
		private readonly Dictionary<IStateElement, List<ValidationReason>> _targetReasons;

		public ValidationState()
		{
			_reasons = new Dictionary<IStateElement, ValidationReason>();
			_targetReasons = new Dictionary<IStateElement, List<ValidationReason>>();
		}

		/// <summary>
		/// Returns the stored list itself, so later changes show through, or a shared empty list
		/// when the target has none.
		/// </summary>
		public IEnumerable<ValidationReason> GetValidationReasons(IStateElement target)
		{
			if (!_targetReasons.TryGetValue(target, out var targetReasons))
				return EmptyValidationReasonsList;

			return targetReasons;
		}

	    public string GetInvalidMessage(IStateElement targetField)
	    {
		    // The dictionary indexer throws KeyNotFoundException for a field that never had a
		    // reason.
		    return GetInvalidMessage(_targetReasons[targetField]);
	    }

		public static string GetInvalidMessage(List<ValidationReason> validationReasons)
		{
			// Only active messages, sorted with the default string comparer, so active "b" and "a"
			// give "a, b".
			var messages = (from reason in validationReasons where reason.IsActive select reason.Message).OrderBy(msg => msg);
			return string.Join(", ", messages);
	    }

        /// <returns>true if this was the first validation to be registered against the target field; otherwise false</returns>
		public bool AddInvalidReason(IStateElement firedBy, IStateElement targetField, string message, bool isAutoRetractable, RuleEngine engine, long frameId)
		{
			List<ValidationReason> targetReasons;
			// A second call from the same firing element reuses its reason, so a target never
			// receives two entries from one source.
			if (!_reasons.TryGetValue(firedBy, out var validationReason))
			{
				validationReason = new ValidationReason(firedBy, targetField, engine.Timer.UtcNow)
				{
					IsActive = true,
					IsAutoRetractable = isAutoRetractable,
					IsMarkedForRemoval = false,
					Message = message
				};
				_reasons[firedBy] = validationReason;

				if (!_targetReasons.TryGetValue(targetField, out targetReasons))
				{
					// first reason to be stored against this target field
					_targetReasons[targetField] = targetReasons = new List<ValidationReason>();
				}
				targetReasons.Add(validationReason);
				engine.Instrument_ValidationChanged(targetField, targetReasons, frameId);
			}
			else
			{
				// Looks up the list for the targetField argument, not for the target stored on the
				// reason.
				targetReasons = _targetReasons[targetField];
				validationReason.IsMarkedForRemoval = false;
				validationReason.IsAutoRetractable = isAutoRetractable;
				// Instrumentation fires only on a real change, either reactivation or a new
				// message.
				if (!validationReason.IsActive || validationReason.Message != message)
				{
					validationReason.IsActive = true;
					validationReason.Message = message;
					engine.Instrument_ValidationChanged(targetField, targetReasons, frameId);
				}
			}

			var activeCount = 0;
			for (var i = 0; i < targetReasons.Count; i++)
			{
				if (!targetReasons[i].IsActive)
					continue;
				activeCount++;
			}

			// True when exactly one reason is active. For example, with A inactive and the newly
			// added B active, the count is 1.
			return activeCount == 1;
		}

		public void PrepareForNextExecute()
		{
			foreach (var reason in _reasons.Values)
			{
				// Auto-retractable reasons are skipped here and are expected to be withdrawn
				// through RetractInvalidReason.
				if (reason.IsAutoRetractable)
					continue;

				reason.IsMarkedForRemoval = true;
			}
		}

		public void RemoveMarkedValidationReasons(DependencyScope scope, long frameId, IValueStack stack)
		{
			foreach (var reason in _reasons.Values)
			{
				if (!reason.IsMarkedForRemoval || !reason.IsActive)
					continue;

				reason.IsActive = false;
				scope.Engine.Instrument_ValidationChanged(reason.TargetField, frameId);

				var targetReasons = _targetReasons[reason.TargetField];
				// The flag is cleared only after the last active reason on that target is gone.
				if (targetReasons.Any(r => r.IsActive))
					continue;

				reason.TargetField.SetIsInvalidFlag(false, scope, frameId, stack);
			}
		}

		public void MarkReasonForRemoval(IStateElement firedBy)
		{
			if (_reasons.TryGetValue(firedBy, out var validationReason))
				validationReason.IsMarkedForRemoval = true;
		}

		/// <returns>true if there are no other active reasons field target; otherwise false</returns>
		public bool RetractInvalidReason(IStateElement firedBy, IStateElement targetField, RuleEngine engine, long frameId)
		{
			if (_reasons.TryGetValue(firedBy, out var validationReason))
			{
				if (validationReason.IsActive)
				{
					validationReason.IsActive = false;
					engine.Instrument_ValidationChanged(validationReason.TargetField, frameId);
				}

				var targetReasons = _targetReasons[validationReason.TargetField];

				return !targetReasons.Any(r => r.IsActive);
			}

			// An unknown firing element reports false, so the caller leaves the field invalid.
			return false;
		}

		public int Count => _reasons.Count;

		public IEnumerable<ValidationReason> GetAllReasons()
		{
			// Copies the values so callers can iterate while reasons are added.
			return _reasons.Values.ToArray();
		}
    }
}
