/*
 * Describes one parameter of a rule function, with flags for named, optional and params-array
 * forms, and renders it as HTML for short and long signatures. Each renderer picks one form in
 * fixed priority: params array first, then named, then plain, so a parameter flagged both params
 * and named shows as params. An escapeTagger, when given, is applied to names and type text; in
 * the long form it also turns a RuleFunctionParameterSet into an expanded numbered listing.
 */
using System;
using System.Linq;
using System.Text;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public class RuleFunctionParameter : FunctionParameter<RuleFunctionDataType>, IRuleFunctionSignaturePart
	{
		private const string ListSeparator = ",";
		/// <summary>
		/// Number of numbered repetitions GetParameterSetDescription lists for a parameter set.
		/// </summary>
		private const int MaxOptionalParameterCount = 2;
		private readonly bool _isNamed;
		private readonly bool _isOptional;
		private readonly bool _isParamsArray;
		private readonly RuleDocumentation _documentation;

		/// <summary>
		/// The shorter overloads default every omitted flag to false.
		/// </summary>
		public RuleFunctionParameter(String name, RuleFunctionDataType parameterType, RuleDocumentation documentation) : this(name, parameterType, documentation, false, false, false) { }

		public RuleFunctionParameter(String name, RuleFunctionDataType parameterType, RuleDocumentation documentation, bool isParamsArray) : this(name, parameterType, documentation, isParamsArray, false, false) { }

		public RuleFunctionParameter(String name, RuleFunctionDataType parameterType, RuleDocumentation documentation, bool isParamsArray, bool isNamed) : this(name, parameterType, documentation, isParamsArray, isNamed, false) { }

		public RuleFunctionParameter(String name, RuleFunctionDataType parameterType, RuleDocumentation documentation, bool isParamsArray, bool isNamed, bool isOptional) : base(name, parameterType)
		{
			_documentation = documentation;
			_isNamed = isNamed;
			_isOptional = isOptional;
			_isParamsArray = isParamsArray;
		}

		public RuleDocumentation Documentation
		{
			get
			{
				return _documentation;
			}
		}

		public override bool IsOptional
		{
			get { return _isOptional; }
		}

		public override bool IsNamed
		{
			get { return _isNamed; }
		}

		public override bool IsParamsArray
		{
			get { return _isParamsArray; }
		}

		/// <summary>
		/// The short form drops the parameter name except for named parameters, so a plain
		/// parameter shows only its type in a blue span.
		/// </summary>
		string IRuleFunctionSignaturePart.ToShortSignatureHtml(ElementTransform<string> escapeTagger)
		{
			string signature;
			if (escapeTagger == null)
			{
				// A params array shows only its type followed by [].
				if (IsParamsArray)
					signature = string.Format("params <span style=\"color: blue;\">{0}</span>[]", _parameterType);
				else if (IsNamed)
					signature = string.Format("{0}:<span style=\"color: blue;\">{1}</span>", _name, _parameterType);
				else
					signature = string.Format("<span style=\"color: blue;\">{0}</span>", _parameterType);
			}
			else
			{
				if (IsParamsArray)
					signature = string.Format("params <span style=\"color: blue;\">{0}</span>[]", escapeTagger(_parameterType.ToString()));
				else if (IsNamed)
					signature = string.Format("{0}:<span style=\"color: blue;\">{1}</span>", escapeTagger(_name), escapeTagger(_parameterType.ToString()));
				else
					signature = string.Format("<span style=\"color: blue;\">{0}</span>", escapeTagger(_parameterType.ToString()));
			}
			return signature;
		}

		/// <summary>
		/// The long form adds the name after the type. Only the escaped branch expands a
		/// RuleFunctionParameterSet; without escapeTagger a set renders like any other params
		/// array.
		/// </summary>
		string IRuleFunctionSignaturePart.ToLongSignatureHtml(ElementTransform<string> escapeTagger)
		{
			string signature;
			if (escapeTagger == null)
			{
				if (IsParamsArray)
					signature = string.Format("<span style=\"color: blue;\">params {0}</span>[] {1}", _parameterType, _name);
				else if (IsNamed)
					signature = string.Format("{0}:<span style=\"color: blue;\">{1}</span>", _name, _parameterType);
				else
					signature = string.Format("<span style=\"color: blue;\">{0}</span> {1}", _parameterType, _name);
			}
			else
			{
                // The type test picks the expanded listing; the set constructor always flags sets
                // as params arrays, so they reach this branch.
                if (IsParamsArray)
                {
                    var parameterSet = this as RuleFunctionParameterSet;
                    if (parameterSet != null)
                        signature = GetParameterSetDescription(escapeTagger, parameterSet, true);
                    else
                        signature = string.Format("<span style=\"color: blue;\">params {0}</span>[] {1}", escapeTagger(_parameterType.ToString()), escapeTagger(_name));
                }
                else if (IsNamed)
                    signature = string.Format("{0}:<span style=\"color: blue;\">{1}</span>", escapeTagger(_name), escapeTagger(_parameterType.ToString()));
                else
                    signature = string.Format("<span style=\"color: blue;\">{0}</span> {1}", escapeTagger(_parameterType.ToString()), escapeTagger(_name));
			}
			return signature;
		}

        /// <summary>
        /// Lists every member of the set numbered 1 through MaxOptionalParameterCount, each
        /// followed by a comma and space, then ellipses. For members a and b with printType false
        /// the numbered part reads a1, b1, a2, b2, before the ellipses. printType puts each
        /// member's type in a blue span before its name.
        /// </summary>
        internal static string GetParameterSetDescription(ElementTransform<string> escapeTagger, RuleFunctionParameterSet paramSet, bool printType = true)
        {
            var builder = new StringBuilder();
            foreach (int i in Enumerable.Range(1, MaxOptionalParameterCount))
            {
                foreach (RuleFunctionParameter parameter in paramSet.Parameters)
                {
                    if (escapeTagger == null)
                    {
                        if (printType)
                            builder.AppendFormat("<span style=\"color: blue;\">{0}</span> {1}{2}", parameter.ParameterType.ToString(), parameter.Name, i);
                        else
                            builder.AppendFormat("{0}{1}", parameter.Name, i);
                    }
                    else
                    {
                        if (printType)
                            builder.AppendFormat("<span style=\"color: blue;\">{0}</span> {1}{2}", escapeTagger(parameter.ParameterType.ToString()), escapeTagger(parameter.Name), i);
                        else
                            builder.AppendFormat("{0}{1}", escapeTagger(parameter.Name), i);
                    }
                    builder.Append(ListSeparator);
                    builder.Append(" ");
                }
            }
            // One ellipsis per member; an empty set adds none, and its numbered part is empty as
            // well.
            for (int i = 0; i < paramSet.Parameters.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append(" ,");
                }
                builder.Append("...");
            }
            return builder.ToString();
        }
	}
}
