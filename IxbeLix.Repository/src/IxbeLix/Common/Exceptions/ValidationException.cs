using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using IxbeLix.Common.DataStructures.Dictionary;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Raised when something fails validation; carries the messages of every rule that failed.
	/// </summary>
	[Serializable]
	public class ValidationException : RuleException
	{
		private const string ValidationMessagesKey = "ValidationMessages";

		private string[] _validationMessages;

		public ValidationException(string message)
			: this(message, new string[0])
		{
		}

		/// <summary>
		/// A null list becomes null here, and the array overload turns it into an empty array.
		/// </summary>
		public ValidationException(string message, List<string> validationMessages)
			: this(message, validationMessages == null ? null : validationMessages.ToArray())
		{
		}

		public ValidationException(string message, string[] validationMessages)
			: base(message)
		{
			// Null becomes an empty array, so ValidationMessages never returns null from these
			// constructors.
			_validationMessages = validationMessages ?? new string[0];
		}

		protected ValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
			_validationMessages = new string[0];
		}

		protected ValidationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The message of each failed rule; never null.
		/// </summary>
		public string[] ValidationMessages
		{
			get { return _validationMessages; }
		}

		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			string messages;
			// A missing or empty entry yields an empty array. Messages are split on newline, so a
			// message that itself contains a newline comes back as several.
			_validationMessages = state.TryGetValue(ValidationMessagesKey, out messages) && !string.IsNullOrEmpty(messages)
				? messages.Split(new[] { '\n' })
				: new string[0];
		}

		protected override SerializableDictionary<string, string> GetState()
		{
			SerializableDictionary<string, string> state = base.GetState();
			// Joined with newlines to fit the string-valued state, so messages "a" and "b" are
			// stored as "a\nb". An empty array stores an empty string, which LoadState reads back
			// as an empty array.
			state[ValidationMessagesKey] = string.Join("\n", _validationMessages);
			return state;
		}
	}
}
