using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A formula of a rule definition: the text of an expression, how the text is to be parsed,
	/// and the data type it returns.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CalcDef : RuleExceptionValue
	{
		private const FormulaParseFormat FormulaParseFormatDefault = FormulaParseFormat.Formula;
		private const DataType ReturnTypeDefault = DataType.String;

		private string _formulaText = string.Empty;
		private FormulaParseFormat _formulaParseFormat = FormulaParseFormatDefault;
		private DataType _returnType = ReturnTypeDefault;
		private AuthoringView _lastAuthoringView;

		public CalcDef()
		{
		}

		public CalcDef(FormulaParseFormat formulaParseFormat)
		{
			_formulaParseFormat = formulaParseFormat;
		}

		internal CalcDef(IParent parent)
			: base(parent)
		{
		}

		internal CalcDef(IParent parent, FormulaParseFormat formulaParseFormat)
			: base(parent)
		{
			_formulaParseFormat = formulaParseFormat;
		}

		internal CalcDef(IParent parent, DataType returnType, string formulaText)
			: base(parent)
		{
			_returnType = returnType;
			FormulaText = formulaText;
		}

		public CalcDef(string formulaText, FormulaParseFormat formulaParseFormat)
		{
			FormulaText = formulaText;
			_formulaParseFormat = formulaParseFormat;
		}

		/// <summary>
		/// Gets or sets the text of the formula.
		/// </summary>
		public string FormulaText
		{
			get { return _formulaText; }
			set
			{
				value = value ?? string.Empty;
				if (_formulaText == value)
					return;
				_formulaText = value;
				OnPropertyChanged("FormulaText");
			}
		}

		/// <summary>
		/// Gets or sets how the text of the formula is to be parsed.
		/// </summary>
		public FormulaParseFormat FormulaParseFormat
		{
			get { return _formulaParseFormat; }
			set
			{
				if (_formulaParseFormat == value)
					return;
				_formulaParseFormat = value;
				OnPropertyChanged("FormulaParseFormat");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool FormulaParseFormatSpecified
		{
			get { return _formulaParseFormat != FormulaParseFormatDefault; }
			set { }
		}

		/// <summary>
		/// Gets or sets the data type that the formula returns.
		/// </summary>
		public DataType ReturnType
		{
			get { return _returnType; }
			set
			{
				if (_returnType == value)
					return;
				_returnType = value;
				OnPropertyChanged("ReturnType");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ReturnTypeSpecified
		{
			get { return _returnType != ReturnTypeDefault; }
			set { }
		}

		/// <summary>
		/// Gets or sets the view in which the formula was last edited.
		/// </summary>
		[XmlAttribute]
		public AuthoringView LastAuthoringView
		{
			get { return _lastAuthoringView; }
			set { _lastAuthoringView = value; }
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool LastAuthoringViewSpecified
		{
			get { return _lastAuthoringView != AuthoringView.None; }
			set { }
		}

		/// <summary>
		/// Builds the formula as rule expression text: a formula as it is, a literal as a quoted
		/// string, and a tokenized text as the concatenation of its text parts and its
		/// &lt;% %&gt; expressions.
		/// </summary>
		public string BuildFormattedRuleFormula()
		{
			switch (_formulaParseFormat)
			{
				case FormulaParseFormat.Literal:
					return new LiteralString(_formulaText).BuildNodeExpression();
				case FormulaParseFormat.Token:
					var parts = new List<string>();
					int position = 0;
					foreach (Match token in ExpressionParser.TokenizedExpressionPattern.Matches(_formulaText))
					{
						if (token.Index > position)
							parts.Add(new LiteralString(_formulaText.Substring(position, token.Index - position)).BuildNodeExpression());
						parts.Add("(" + token.Groups[1].Value + ")");
						position = token.Index + token.Length;
					}
					if (position < _formulaText.Length)
						parts.Add(new LiteralString(_formulaText.Substring(position)).BuildNodeExpression());

					if (parts.Count == 0)
						return new LiteralString(string.Empty).BuildNodeExpression();
					if (parts.Count == 1)
						return parts[0];
					return "Concat(" + string.Join(", ", parts) + ")";
				default:
					return _formulaText;
			}
		}

		public override string ToString()
		{
			return _formulaText;
		}
	}
}
