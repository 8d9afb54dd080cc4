/*
 * A public rule exception that keeps the RuntimeErrorCode of the RuntimeErrorMessage it was built
 * from, with that message's text as its Message. The code is serialized as its string name and
 * parsed back on deserialization. ToString puts the message and code first, then environment
 * details and the base ToString on separate lines.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Runtime
{
	[Serializable]
	public class IntegrationException : RuleException
	{
		private readonly RuntimeErrorCode _runtimeErrorCode;

		internal IntegrationException(RuntimeErrorMessage error)
			: this(error, null)
		{
		}

		internal IntegrationException(RuntimeErrorMessage error, Exception inner)
			: base(error.ToString(), inner)
		{
			_runtimeErrorCode = error.ErrorCode;
		}
		
		protected IntegrationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			this._runtimeErrorCode = EngineExceptionFactory.ParseRuntimeErrorCodeString(info.GetString("_runtimeErrorCodeAsString"));
		}

		public RuntimeErrorCode RuntimeErrorCode { get { return _runtimeErrorCode; } }

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("_runtimeErrorCodeAsString", this._runtimeErrorCode.ToString());
		}

		public override string ToString()
		{
			// The layout is "Message:Code", a newline, the environment details, a newline, then
			// the base exception text.
			return string.Format("{0}:{1}{2}{3}{4}{5}", Message, RuntimeErrorCode, Environment.NewLine, EnvironmentDetails.ToString(), Environment.NewLine, base.ToString());
		}
	};
}
