/*
 * Base for the repository service exceptions, holding a string-to-string State that subclasses
 * fill. State travels two ways: as "__state" through ISerializable, and merged into the
 * RuleException state dictionary through GetState and LoadState.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Common.DataStructures.Dictionary;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents an exception raised by the IxbeLix Repository Service
	/// in response to a method call.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class RepositoryServiceException : RuleException, ISerializable
	{
		#region State Information

		internal XmlSerializableStringDictionary State = new XmlSerializableStringDictionary();

		#endregion

		#region - Constructors -

		internal RepositoryServiceException()
		{
		}
		internal RepositoryServiceException(string message)
			: base(message)
		{
		}

		internal RepositoryServiceException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		#region Implementing ISerializable
		protected RepositoryServiceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Replaces the dictionary created by the field initializer with the one saved by
			// GetObjectData.
			State = (XmlSerializableStringDictionary)info.GetValue("__state", typeof(XmlSerializableStringDictionary));
		}
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("__state", State);
		}
		#endregion

		#endregion

		#region Overridability

		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			// Starts from an empty dictionary, so entries set by constructors are dropped and only
			// keys in the incoming state remain.
			State = new XmlSerializableStringDictionary();
			var keys = state.Keys;
			foreach (var key in keys)
			{
				State.Add(key, state[key]);
			}
		}

		protected override SerializableDictionary<string, string> GetState()
		{
			var state = base.GetState();
			foreach (XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem item in State)
			{
				// Written after the base entries, so a State key equal to a base key overwrites
				// the base value.
				state[item.Key] = item.Value;
			}
			return state;
		}
		#endregion
	}
}
