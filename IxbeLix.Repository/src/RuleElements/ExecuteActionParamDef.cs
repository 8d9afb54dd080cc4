using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// The value passed to one parameter of an executed rule set; the name is the parameter's name.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteActionParamDef : RuleRepositoryDefBase
	{
		private CalcDef _argValue;

		public ExecuteActionParamDef()
		{
		}

		public ExecuteActionParamDef(string name, string argValue)
			: base(name)
		{
			ArgValue.FormulaText = argValue;
		}

		/// <summary>
		/// Gets or sets the expression of the value.
		/// </summary>
		public CalcDef ArgValue
		{
			get { return _argValue ?? (_argValue = new CalcDef(this)); }
			set
			{
				if (_argValue == value)
					return;
				_argValue?.SetParent(null);
				_argValue = value;
				_argValue?.SetParent(this);
				OnPropertyChanged("ArgValue");
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { ArgValue };
		}
	}
}
