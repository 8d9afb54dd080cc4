using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// The value passed to one parameter of a referenced value list.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ValueListReferenceParameterDef : RuleRepositoryDefBase
	{
		private CalcDef _expression;

		public ValueListReferenceParameterDef()
		{
		}

		public ValueListReferenceParameterDef(string name, string expression)
			: base(name)
		{
			Expression.FormulaText = expression;
		}

		/// <summary>
		/// Gets or sets the expression of the value.
		/// </summary>
		public CalcDef Expression
		{
			get { return _expression ?? (_expression = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_expression, value))
					return;
				_expression?.SetParent(null);
				_expression = value;
				_expression?.SetParent(this);
				OnPropertyChanged("Expression");
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Expression };
		}
	}
}
