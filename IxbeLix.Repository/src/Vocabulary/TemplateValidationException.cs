/*
 * Exception that carries a list of validation messages for a template property;
 * ExpressionTemplateDef's FunctionName setter throws it when a new name fails validation.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Thrown when a template property fails validation.
	/// </summary>
	[Serializable]
	public class TemplateValidationException : ValidationException
	{
		public TemplateValidationException(string message, List<string> validationMessages)
			: base(message, validationMessages)
		{
		}

		public TemplateValidationException(string message, string[] validationMessages)
			: base(message, validationMessages)
		{
		}

		/// <summary>
		/// This protected constructor wraps an inner exception instead of a message list.
		/// </summary>
		protected TemplateValidationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
