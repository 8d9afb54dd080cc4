/*
 * Describes a built-in rule function: identifier, keyword name, return type, one parameter list
 * per overload, documentation, examples, target platforms and categories. Signatures are rendered
 * by joining the keyword's signature part, the chosen overload's parameter part and the return
 * type, either as plain text or as HTML with optional escaping. The keyword category decides
 * whether an operator prefix is added.
 */
using System;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public sealed class RuleFunction : Function<RuleFunctionDataType, RuleFunctionParameterList, RuleFunctionParameter>
	{
		private readonly Guid _guid;
		private readonly RuleFunctionCategory[] _categories;
		private readonly RuleDocumentation _documentation;
		private readonly RuleFunctionExample[] _examples;
		private readonly TargetPlatform _platforms;

		public RuleFunction(Guid guid, Keyword name, RuleFunctionDataType returnType, RuleFunctionParameterList[] overloads, RuleDocumentation documentation, RuleFunctionExample[] examples, TargetPlatform platforms, params RuleFunctionCategory[] ruleFunctionCategories) : base(name, returnType, overloads)
		{
			_guid = guid;
			_documentation = documentation;
			// A null examples array becomes empty, so Examples is never null; copying keeps later
			// edits to the caller's array out of this instance.
			if (examples != null)
			{
				_examples = new RuleFunctionExample[examples.Length];
				examples.CopyTo(_examples, 0);
			}
			else
			{
				_examples = new RuleFunctionExample[0];
			}
			_platforms = platforms;
			// ruleFunctionCategories is a params array, so omitting categories gives an empty
			// array here.
			_categories = new RuleFunctionCategory[ruleFunctionCategories.Length];
			ruleFunctionCategories.CopyTo(_categories, 0);
		}

		public Guid Guid
		{
			get { return _guid; }
		}

		public RuleFunctionCategory[] Categories
		{
			get
			{
				return _categories;
			}
		}

		public RuleDocumentation Documentation
		{
			get { return _documentation; }
		}

		public RuleFunctionExample[] Examples
		{
			get
			{
				return _examples;
			}
		}

		public TargetPlatform Platforms
		{
			get { return _platforms; }
		}

		[System.Reflection.Obfuscation]
		internal string GetSignatureHtml(ElementTransform<string> escapeTagger = null, bool useLongFormat = true, int overloadIndex = 0)
		{
			IRuleFunctionSignaturePart name = _name;
			IRuleFunctionSignaturePart parameters = _parameters[overloadIndex];

			string nameSignature, parameterSignature;
			if (useLongFormat)
			{
				nameSignature = name.ToLongSignatureHtml(escapeTagger);
				parameterSignature = parameters.ToLongSignatureHtml(escapeTagger);
			}
			else
			{
				nameSignature = name.ToShortSignatureHtml(escapeTagger);
				parameterSignature = parameters.ToShortSignatureHtml(escapeTagger);
			}

			string returnType = escapeTagger == null ? _returnType.ToString() : escapeTagger(_returnType.ToString());
			switch (_name.Category)
			{
				case KeywordCategory.Operator:
					return string.Format("<b>operator {0}</b>{1} <u>returns</u> <span style=\"color: blue;\">{2}</span>", nameSignature, parameterSignature, returnType);
				case KeywordCategory.Function:
					return string.Format("<b>{0}</b>{1} <u>returns</u> <span style=\"color: blue;\">{2}</span>", nameSignature, parameterSignature, returnType);
				default:
					throw ExceptionFactory.UnexpectedEnumValue(_name.Category);
			}
		}

		/// <summary>
		/// Plain-text form with no escaping: the name, parameter list and return type are joined as
		/// name, parameters, then returns and the type, with operator put first for operator
		/// keywords.
		/// </summary>
		public override string GetSignature(bool useLongFormat, int overloadIndex)
		{
			IFunctionSignaturePart name = _name;
			IFunctionSignaturePart parameters = _parameters[overloadIndex];

			string nameSignature, parameterSignature;
			if (useLongFormat)
			{
				nameSignature = name.ToLongSignature(null);
				parameterSignature = parameters.ToLongSignature(null);
			}
			else
			{
				nameSignature = name.ToShortSignature(null);
				parameterSignature = parameters.ToShortSignature(null);
			}

			string returnType = _returnType.ToString();
			switch (_name.Category)
			{
				case KeywordCategory.Operator:
					return string.Format("operator {0}{1} returns {2}", nameSignature, parameterSignature, returnType);
				case KeywordCategory.Function:
					return string.Format("{0}{1} returns {2}", nameSignature, parameterSignature, returnType);
				default:
					throw ExceptionFactory.UnexpectedEnumValue(_name.Category);
			}
		}
	}
}
