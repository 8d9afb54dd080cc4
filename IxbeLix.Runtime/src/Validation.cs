using System.Collections.Generic;
using System.Linq;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents an Invalid state in the revision. Composed of one or more <see cref="ValidationReason"/>s.
	/// </summary>
	public class Validation
	{
		/// <summary>
		/// A validation is active while it has at least one active reason; its timestamp is the
		/// earliest reason timestamp.
		/// </summary>
		private readonly string _message;
		private readonly Collection<ValidationReason> _reasons;
		private readonly IStateElement _target;

		internal Validation(IStateElement target, string message, IEnumerable<ValidationReason> reasons)
		{
			_target = target;
			_message = message;
			_reasons = new Collection<ValidationReason>(reasons);
		}

		internal System.DateTimeOffset Timestamp
		{
			// Min throws on an empty sequence, so this is only valid while at least one reason
			// exists.
			get { return _reasons.Select(reason => reason.Timestamp).Min(); }
		}

		internal IStateElement TargetField
		{
			get { return _target; }
		}

		/// <summary>
		/// The active reasons that caused this validation to be hard thrown.
		/// </summary>
		public Collection<ValidationReason> ActiveReasons
		{
			get { return new Collection<ValidationReason>(_reasons.Where(reason => reason.IsActive)); }
		}

		/// <summary>
		/// The formatted message reported when this validation wins.
		/// </summary>
		public string Message
		{
			get { return _message; }
		}

		/// <summary>
		/// Indicates validity of the validation. If false, the iteration is no longer valid.
		/// </summary>
		public bool IsActive
		{
			get { return _reasons.Any(reason => reason.IsActive); }
		}

		/// <summary>
		/// Represents an xpath like expression that identifies the target of the validation
		/// </summary>
		public string Target
		{
			get { return _target.GetElementId(); }
		}
	}
}
