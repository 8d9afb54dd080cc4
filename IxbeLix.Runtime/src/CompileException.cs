using System;
using System.Linq;
using System.Runtime.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Public error for a rule application that cannot be compiled because it has build errors.
	/// The message names the rule application and lists each error.
	/// </summary>
	[Serializable]
	public class CompileException : RuleException
	{
		/// <summary>
		/// Not serialized; a deserialized exception still carries the errors in its message.
		/// </summary>
		[NonSerialized]
		private readonly CompileError[] _errors;

		internal CompileException(IRuleApplicationInfo ruleAppInfo)
			: this(ruleAppInfo.Name, ruleAppInfo.Errors.Cast<IBuildErrorInfo>().Select(error => error.ToCompileError()).ToArray())
		{
		}

		private CompileException(string ruleAppName, CompileError[] errors)
			: base(FormatMessage(ruleAppName, errors))
		{
			_errors = errors;
		}

		protected CompileException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			_errors = new CompileError[0];
		}

		/// <summary>
		/// The build errors of the rule application.
		/// </summary>
		public CompileError[] Errors
		{
			get { return _errors; }
		}

		private static string FormatMessage(string ruleAppName, CompileError[] errors)
		{
			// Example: Rule application "Orders" has 2 compile errors: first; second
			return String.Format("Rule application \"{0}\" has {1} compile error{2}: {3}", ruleAppName, errors.Length, errors.Length == 1 ? String.Empty : "s",
				String.Join("; ", errors.Select(error => error.ToString())));
		}
	}
}
