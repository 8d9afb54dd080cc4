using System;
using System.Runtime.Serialization;
using IxbeLix.Common.DataStructures.Dictionary;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Raised when XML does not validate against its schema. It carries every validation message
	/// and, where known, the XML that failed.
	/// </summary>
	[Serializable]
	public class XmlValidationException : RuleException
	{
		private string[] _xsdValidationErrors;
		private string _xml;

		public XmlValidationException(string message, string[] xsdValidationErrors)
			: this(message, xsdValidationErrors, null)
		{
		}

		public XmlValidationException(string message, string[] xsdValidationErrors, string xml)
			: base(message)
		{
			_xsdValidationErrors = xsdValidationErrors ?? new string[0];
			_xml = xml;
		}

		protected XmlValidationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The validation messages, in the order they were raised; never null.
		/// </summary>
		public string[] XsdValidationErrors
		{
			get { return _xsdValidationErrors; }
		}

		/// <summary>
		/// The XML that failed validation, or null or empty when it was not kept.
		/// </summary>
		public string Xml
		{
			get { return _xml; }
		}

		protected override void LoadState(SerializableDictionary<string, string> state)
		{
			base.LoadState(state);
			string errors;
			_xsdValidationErrors = state.TryGetValue("XsdValidationErrors", out errors) && !string.IsNullOrEmpty(errors)
				? errors.Split(new[] { '\n' })
				: new string[0];
			state.TryGetValue("Xml", out _xml);
		}

		protected override SerializableDictionary<string, string> GetState()
		{
			SerializableDictionary<string, string> state = base.GetState();
			state["XsdValidationErrors"] = string.Join("\n", _xsdValidationErrors);
			state["Xml"] = _xml;
			return state;
		}
	}
}
