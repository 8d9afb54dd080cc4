using System;
using System.Security.Permissions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.DataStructures.Dictionary;

namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents a RuleException that is thrown when an Identifier is
	/// created with an invalid value.
	/// </summary>
	public class InvalidIdentifierValueException : RuleException
	{
		/// <summary>
		/// This is the value that would be used to create an Identifier.
		/// </summary>
		private string _value;

		/// <summary>
		/// This constructor initializes this class with the value that attempted to be used
		/// to create an Identifier.
		/// </summary>
		/// <param name="value">Value that attempted to be used to create an Identifier.</param>
		public InvalidIdentifierValueException(string value) : base(CreateMessage(value))
		{
			_value = value;
		}

		/// <summary>
		/// This is the value that would be used to create an Identifier.
		/// </summary>
		public string Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Creates an exception message based on the value that attempted to be used to create
		/// an Identifier.
		/// </summary>
		/// <param name="value">Value that attempted to be used to create an Identifier.</param>
		/// <returns>Exception message.</returns>
		private static string CreateMessage(string value)
		{
			// A null or empty value is replaced with a readable marker so the message never shows
			// a blank where the rejected value belongs.
			if (value == null)
			{
				value = "<null>";
			}
			else if (value == string.Empty)
			{
				value = "<empty string>";
			}

			return string.Format("The Identifier structure may only represent strings that can be cast to " +
				"Int32 or GUID.  The value {0} is not valid.", value);
		}

		/// <summary>
		/// This constructor initializes this class with the given message and inner exception.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">The inner Exception.</param>
		protected InvalidIdentifierValueException(string message, Exception innerException) 
            : base(message, innerException)
		{
		}

		#region RuleException members

		/// <summary>
		/// This method initializes this class with state from the given SerializableDictionary.
		/// </summary>
		/// <param name="state">State used to initialize this class.</param>
		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			// The base state is loaded first so the inherited fields are restored before this
			// class reads its own key.
			base.LoadState(state);   
			// If the key is absent, TryGetValue sets the field to null rather than leaving the old
			// value.
			state.TryGetValue("Value", out _value);
		}

		/// <summary>
		/// This method returns a collection of name-value pairs that represent the state
		/// of this class in the form of a SerializableDictionary.
		/// </summary>
		/// <returns>State of this object as a SerializableDictionary.</returns>
		protected override SerializableDictionary<string, string> GetState()
		{
			SerializableDictionary<string, string> result = base.GetState();
			// The "Value" key must match the key read in LoadState, or the value is lost on a
			// round trip.
			result["Value"] = Value;
			return result;
		}

		#endregion
	}
}
