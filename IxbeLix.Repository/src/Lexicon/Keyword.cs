/*
 * Base for every keyword: an immutable text value and category, with subclasses deciding case
 * sensitivity, visibility and language. Comparisons honor case sensitivity. As a signature part,
 * the keyword renders its raw value passed through the optional tagger, so the short, long and
 * both HTML forms give the same text.
 */
using IxbeLix.Common.Utilities;
using System;
using System.Globalization;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public abstract class Keyword : IRuleFunctionSignaturePart, IFunctionSignaturePart, IComparable<String>, IComparable<Keyword>
	{
		private readonly String _value;
		private readonly KeywordCategory _category;

		protected Keyword(String keyword, KeywordCategory category)
		{
			_value = keyword;
			_category = category;
		}

		public String Value
		{
			get
			{
				return _value;
			}
		}

		public KeywordCategory Category
		{
			get
			{
				return _category;
			}
		}

		public abstract Boolean IsCaseSensitive
		{
			get;
		}

		public abstract Boolean IsHidden
		{
			get;
		}

		public abstract KeywordLanguage Language
		{
			get;
		}

		public Int32 CompareTo(String other)
		{
			// Case-sensitive keywords use String.CompareTo, which is culture-sensitive; the others
			// compare with the invariant culture ignoring case, so "Sum" and "SUM" compare equal.
			if(this.IsCaseSensitive)
				return _value.CompareTo(other);

			return CultureInfo.InvariantCulture.CompareInfo.Compare(_value, other, CompareOptions.IgnoreCase);
		}

		public Int32 CompareTo(Keyword other)
		{
			// If either side is case-sensitive, case matters; a null other throws
			// NullReferenceException.
			if(this.IsCaseSensitive || other.IsCaseSensitive)
				return _value.CompareTo(other._value);

			return CultureInfo.InvariantCulture.CompareInfo.Compare(_value, other._value, CompareOptions.IgnoreCase);
		}

		String IFunctionSignaturePart.ToShortSignature(ElementTransform<String> escapeTagger)
		{
			if(escapeTagger != null)
				return escapeTagger(_value);

			return _value;
		}

		String IFunctionSignaturePart.ToLongSignature(ElementTransform<String> escapeTagger)
		{
			if(escapeTagger != null)
				return escapeTagger(_value);

			return _value;
		}

		String IRuleFunctionSignaturePart.ToShortSignatureHtml(ElementTransform<String> escapeTagger)
		{
			if(escapeTagger != null)
				return escapeTagger(_value);

			return _value;
		}

		String IRuleFunctionSignaturePart.ToLongSignatureHtml(ElementTransform<String> escapeTagger)
		{
			if(escapeTagger != null)
				return escapeTagger(_value);

			return _value;
		}
	}
}
