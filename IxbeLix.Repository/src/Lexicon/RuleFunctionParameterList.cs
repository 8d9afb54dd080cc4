/*
 * Holds the parameters of one function overload plus optional documentation, and renders them as
 * parenthesized, comma-separated HTML signatures or as a documentation block with one entry per
 * parameter. Each signature form hands every parameter to its own short or long HTML renderer and
 * joins the results, so escaping and params handling stay with the parameters.
 */
using System;
using System.Text;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public sealed class RuleFunctionParameterList : FunctionParameterList<RuleFunctionDataType, RuleFunctionParameter>, IRuleFunctionSignaturePart
	{
		private readonly RuleDocumentation _documentation;

		/// <summary>
		/// Without documentation, Documentation stays null.
		/// </summary>
		public RuleFunctionParameterList(params RuleFunctionParameter[] parameters)
			: this(null, parameters) { }

		public RuleFunctionParameterList(RuleDocumentation documentation, params RuleFunctionParameter[] parameters)
			: base(parameters)
		{
			_documentation = documentation;
		}

		public RuleDocumentation Documentation
		{
			get
			{
				return _documentation;
			}
		}

		protected override string StartDelimiter
		{
			get { return "("; }
		}

		protected override string ListSeparator
		{
			get { return ","; }
		}

		protected override string EndDelimiter
		{
			get { return ")"; }
		}

		[System.Reflection.Obfuscation]
		internal string GetDocumentationHtml(ElementTransform<string> escapeTagger = null)
		{
			StringBuilder documentation = new StringBuilder();
			for (int i = 0; i < _parameters.Length; ++i)
			{
				RuleFunctionParameter parameter = _parameters[i];
				if (escapeTagger == null)
				{
					if (parameter.IsParamsArray)
					{
						RuleFunctionParameterSet parameterSet = parameter as RuleFunctionParameterSet;
						if (parameterSet != null)
							documentation.Append("   <i>" + RuleFunctionParameter.GetParameterSetDescription(escapeTagger, parameterSet, false) + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
						else
							documentation.Append("   <i>" + parameter.Name + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
					}
					else
						documentation.Append("   <i>" + parameter.Name + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
				}
				else
				{
					if (parameter.IsParamsArray)
					{
						RuleFunctionParameterSet parameterSet = parameter as RuleFunctionParameterSet;
						if (parameterSet != null)
							documentation.Append("   <i>" + RuleFunctionParameter.GetParameterSetDescription(escapeTagger, parameterSet, false) + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
						else
							documentation.Append("   <i>" + parameter.Name + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
					}
					else
						documentation.Append("   <i>" + parameter.Name + "</i>: <span style=\"color: green;\">" + parameter.Documentation.Description + "</span>");
				}
				if ((i + 1) < _parameters.Length)
					documentation.AppendLine();
			}
			return documentation.ToString();
		}

		/// <summary>
		/// An empty list renders as (); otherwise each parameter's short HTML, joined by a comma
		/// and space, goes inside the delimiters, so two plain parameters give (type1, type2) with
		/// each type in a span.
		/// </summary>
		string IRuleFunctionSignaturePart.ToShortSignatureHtml(ElementTransform<string> escapeTagger)
		{
			string signature;
			if (_parameters.Length == 0)
				signature = StartDelimiter + EndDelimiter;
			else
			{
				StringBuilder parameters = new StringBuilder();
				// The first part is appended before the loop so that separators fall only between
				// parts.
				IRuleFunctionSignaturePart last = _parameters[0];
				parameters.Append(last.ToShortSignatureHtml(escapeTagger));

				for (int i = 1; i < _parameters.Length; ++i)
				{
					parameters.Append(ListSeparator);
					parameters.Append(" ");

					last = _parameters[i];
					parameters.Append(last.ToShortSignatureHtml(escapeTagger));
				}
				signature = string.Format("{0}{1}{2}", StartDelimiter, parameters, EndDelimiter);
			}
			return signature;
		}

		/// <summary>
		/// Same joining as the short form, but using each parameter's long HTML, which includes
		/// names.
		/// </summary>
		string IRuleFunctionSignaturePart.ToLongSignatureHtml(ElementTransform<string> escapeTagger)
		{
			string signature;
			if (_parameters.Length == 0)
				signature = StartDelimiter + EndDelimiter;
			else
			{
				StringBuilder parameters = new StringBuilder();
				IRuleFunctionSignaturePart last = _parameters[0];
				parameters.Append(last.ToLongSignatureHtml(escapeTagger));

				for (int i = 1; i < _parameters.Length; ++i)
				{
					parameters.Append(ListSeparator);
					parameters.Append(" ");

					last = _parameters[i];
					parameters.Append(last.ToLongSignatureHtml(escapeTagger));
				}
				signature = string.Format("{0}{1}{2}", StartDelimiter, parameters, EndDelimiter);
			}
			return signature;
		}
	}
}
