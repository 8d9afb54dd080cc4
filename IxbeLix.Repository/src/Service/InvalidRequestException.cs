/*
 * Reports a call that received the wrong request type, naming the method and the request it needs.
 * The two public fields are not kept in State; GetState and LoadState carry them through the
 * RuleException state dictionary under keys of the same names.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Common.DataStructures.Dictionary;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the request is invalid.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class InvalidRequestException : RepositoryServiceException
	{
		public string ExpectedRequest;
		public string MethodName;

		internal InvalidRequestException(string methodName, string expectedRequest)
			: base(CreateMessage(methodName, expectedRequest))
		{
		}

		#region - Constructors -
		protected InvalidRequestException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		private static string CreateMessage(string methodName, string expectedRequest)
		{
			return string.Format("The method '{0}' recieved an invalid request.  It requires the '{1}' request.", methodName, expectedRequest);
		}
		protected InvalidRequestException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			// Base state is loaded first, which rebuilds State; the fields are then read from the
			// same dictionary.
			state.TryGetValue("ExpectedRequest", out ExpectedRequest);
			state.TryGetValue("MethodName", out MethodName);
		}
		protected override SerializableDictionary<string, string> GetState()
		{
			var state = base.GetState();
			// Written after base.GetState, so these values replace any State entries with the same
			// keys.
			state["ExpectedRequest"] = ExpectedRequest;
			state["MethodName"] = MethodName;
			return state;
		}

	}
}
