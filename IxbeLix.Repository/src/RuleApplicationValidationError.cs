using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// An error found while validating a rule application.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleApplicationValidationError : CompileError
	{
		public RuleApplicationValidationError()
		{
		}

		/// <summary>
		/// Takes over every detail of a compile error.
		/// </summary>
		public RuleApplicationValidationError(CompileError error)
		{
			SourceDefGuid = error.SourceDefGuid;
			AuthoringElementTypeName = error.AuthoringElementTypeName;
			SourceDefPath = error.SourceDefPath;
			SourceDefAspect = error.SourceDefAspect;
			SourceRow = error.SourceRow;
			SourceColumn = error.SourceColumn;
			AuthoringErrorCode = error.AuthoringErrorCode;
			Message = error.Message;
			SystemMessage = error.SystemMessage;
		}
	}

	/// <summary>
	/// The errors found while validating a rule application; empty when it is valid.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleApplicationValidationErrorCollection : List<RuleApplicationValidationError>
	{
		public RuleApplicationValidationErrorCollection()
		{
		}

		public RuleApplicationValidationErrorCollection(IEnumerable<CompileError> errors)
		{
			foreach (CompileError error in errors)
				Add(error as RuleApplicationValidationError ?? new RuleApplicationValidationError(error));
		}
	}
}
