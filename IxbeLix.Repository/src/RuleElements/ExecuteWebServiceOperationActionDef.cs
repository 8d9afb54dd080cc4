using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that calls an operation of a web service end point, mapping fields to
	/// its inputs and its outputs to fields.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteWebServiceOperationActionDef : RuleActionDef, IExecuteWebServiceOperationActionDef
	{
		/// <summary>
		/// The kinds of type mappings of an operation call.
		/// </summary>
		public enum TypeMappingType
		{
			Input,
			Output,
			RequestHeader,
			ResponseHeader
		}

		/// <summary>
		/// Both default to 0. No range is enforced here, so zero or negative values are stored as
		/// given.
		/// </summary>
		private int _timeoutMs;
		private int _retry;
		private string _webServiceEndPointName;
		private string _operationName;
		private TypeMappingCollection _inputs;
		private TypeMappingCollection _outputs;
		private TypeMappingCollection _responseHeaders;
		private TypeMappingCollection _requestHeaders;

		public ExecuteWebServiceOperationActionDef()
		{
		}

		public ExecuteWebServiceOperationActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteWebServiceOperation; }
		}

		/// <summary>
		/// Timeout of a call in milliseconds.
		/// </summary>
		[ModelProperty]
		public int TimeoutMs
		{
			get { return _timeoutMs; }
			set
			{
				if (_timeoutMs == value)
					return;
				_timeoutMs = value;
				OnPropertyChanged("TimeoutMs");
			}
		}		/// <summary>
		/// Number of times a failed call is retried.
		/// </summary>
		[ModelProperty]
		public int Retry
		{
			get { return _retry; }
			set
			{
				if (_retry == value)
					return;
				_retry = value;
				OnPropertyChanged("Retry");
			}
		}		[ModelProperty]
		public string WebServiceEndPointName
		{
			get { return _webServiceEndPointName; }
			set
			{
				if (_webServiceEndPointName == value)
					return;
				_webServiceEndPointName = value;
				OnPropertyChanged("WebServiceEndPointName");
			}
		}		[ModelProperty]
		public string OperationName
		{
			get { return _operationName; }
			set
			{
				if (_operationName == value)
					return;
				_operationName = value;
				OnPropertyChanged("OperationName");
			}
		}		public TypeMappingCollection Inputs
		{
			get { return _inputs ?? (_inputs = new TypeMappingCollection(this)); }
			set
			{
				// Unlike the scalar properties, these collection setters neither compare values
				// nor raise change notifications. Items of the assigned collection are parented to
				// this action. Null is allowed, and the next read creates an empty collection.
				_inputs = value;
				if (_inputs != null)
					_inputs._itemParent = this;
			}
		}		public TypeMappingCollection Outputs
		{
			get { return _outputs ?? (_outputs = new TypeMappingCollection(this)); }
			set
			{
				_outputs = value;
				if (_outputs != null)
					_outputs._itemParent = this;
			}
		}		public TypeMappingCollection ResponseHeaders
		{
			get { return _responseHeaders ?? (_responseHeaders = new TypeMappingCollection(this)); }
			set
			{
				_responseHeaders = value;
				if (_responseHeaders != null)
					_responseHeaders._itemParent = this;
			}
		}		public TypeMappingCollection RequestHeaders
		{
			get { return _requestHeaders ?? (_requestHeaders = new TypeMappingCollection(this)); }
			set
			{
				_requestHeaders = value;
				if (_requestHeaders != null)
					_requestHeaders._itemParent = this;
			}
		}		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// The getters create any missing collection, so the array never holds null. Calling
			// this also allocates the empty ones.
			return new RuleRepositoryDefCollection[] { Inputs, Outputs, ResponseHeaders, RequestHeaders };
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			// Base checks run first. All findings are appended to the same list rather than
			// stopping at the first.
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}
	}
}
