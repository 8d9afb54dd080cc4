using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A name with an expression, e.g. a member of a new collection member and its value, or a
	/// column and the field it goes to.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class NameExpressionPairDef : RuleRepositoryDefBase
	{
		private CalcDef _expression;

		public NameExpressionPairDef()
		{
		}

		public NameExpressionPairDef(string name, string expressionText)
			: base(name)
		{
			ExpressionText = expressionText;
		}

		/// <summary>
		/// Gets or sets the expression.
		/// </summary>
		public CalcDef Expression
		{
			get { return _expression ?? (_expression = new CalcDef(this)); }
			set
			{
				if (_expression == value)
					return;
				_expression?.SetParent(null);
				_expression = value;
				_expression?.SetParent(this);
				OnPropertyChanged("Expression");
			}
		}

		/// <summary>
		/// Gets or sets the text of the expression.
		/// </summary>
		[XmlIgnore]
		public string ExpressionText
		{
			get { return Expression.FormulaText; }
			set { Expression.FormulaText = value; }
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Expression };
		}
	}
}
