using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IxbeLix.Common.DataStructures.Dictionary;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Base class of the exceptions raised by IxbeLix. Subclasses carry their own details as a
	/// string state (GetState / LoadState), which travels through ISerializable.
	/// </summary>
	[Serializable]
	public class RuleException : Exception
	{
		private const string StateKey = "RuleExceptionState";

		public RuleException()
		{
		}

		public RuleException(string message)
			: base(message)
		{
		}

		public RuleException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected RuleException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			var state = (SerializableDictionary<string, string>)info.GetValue(StateKey, typeof(SerializableDictionary<string, string>));
			LoadState(state ?? new SerializableDictionary<string, string>());
		}

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			base.GetObjectData(info, context);
			info.AddValue(StateKey, GetState(), typeof(SerializableDictionary<string, string>));
		}

		/// <summary>
		/// Restores the details of this exception from the state written by GetState.
		/// </summary>
		protected virtual void LoadState(SerializableDictionary<string, string> state)
		{
			if (state == null)
				throw new ArgumentNullException("state");
		}

		/// <summary>
		/// Returns the details of this exception as name-value pairs; subclasses add their own
		/// entries to the dictionary the base returns.
		/// </summary>
		protected virtual SerializableDictionary<string, string> GetState()
		{
			return new SerializableDictionary<string, string>();
		}
	}
}
