using System;
using System.Globalization;
using System.Runtime.Serialization;
using IxbeLix.Common.DataStructures.Dictionary;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Raised when the licence check fails. The error id tells which kind of failure it is; the
	/// code, when given, is the licence state the check ended in.
	/// </summary>
	[Serializable]
	public class IxbeLixLicenseException : RuleException
	{
		private Guid _errorId;
		private int _code;

		public IxbeLixLicenseException(string message, Guid errorId)
			: this(message, errorId, 0)
		{
		}

		public IxbeLixLicenseException(string message, Guid errorId, int code)
			: base(message)
		{
			_errorId = errorId;
			_code = code;
		}

		protected IxbeLixLicenseException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Identifies the kind of licence failure.
		/// </summary>
		public Guid ErrorId
		{
			get { return _errorId; }
		}

		/// <summary>
		/// The licence state code, or 0 when none was given.
		/// </summary>
		public int Code
		{
			get { return _code; }
		}

		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			string value;
			if (state.TryGetValue("ErrorId", out value))
				_errorId = new Guid(value);
			if (state.TryGetValue("Code", out value))
				_code = int.Parse(value, CultureInfo.InvariantCulture);
		}

		protected override SerializableDictionary<string, string> GetState()
		{
			SerializableDictionary<string, string> state = base.GetState();
			state["ErrorId"] = _errorId.ToString();
			state["Code"] = _code.ToString(CultureInfo.InvariantCulture);
			return state;
		}
	}
}
