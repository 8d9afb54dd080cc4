using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A version of a rule element: the element that replaces it from the effective date on, for
	/// data implemented as of the implemented date.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleElementVersion : RuleRepositoryDefBase
	{
		private DateTime _effectiveDate;
		private DateTime _implementedDate;
		private bool _active = true;
		private bool _isDefault;
		private string _effectiveDateFormula;
		private string _implementedDateFormula;
		private RuleElementDef _ruleElement;

		public RuleElementVersion()
		{
		}

		public DateTime EffectiveDate
		{
			get { return _effectiveDate; }
			set
			{
				if (_effectiveDate == value)
					return;
				_effectiveDate = value;
				OnPropertyChanged("EffectiveDate");
			}
		}

		public DateTime ImplementedDate
		{
			get { return _implementedDate; }
			set
			{
				if (_implementedDate == value)
					return;
				_implementedDate = value;
				OnPropertyChanged("ImplementedDate");
			}
		}

		public bool Active
		{
			get { return _active; }
			set
			{
				if (_active == value)
					return;
				_active = value;
				OnPropertyChanged("Active");
			}
		}

		public bool IsDefault
		{
			get { return _isDefault; }
			set
			{
				if (_isDefault == value)
					return;
				_isDefault = value;
				OnPropertyChanged("IsDefault");
			}
		}

		public string EffectiveDateFormula
		{
			get { return _effectiveDateFormula; }
			set
			{
				if (_effectiveDateFormula == value)
					return;
				_effectiveDateFormula = value;
				OnPropertyChanged("EffectiveDateFormula");
			}
		}

		public string ImplementedDateFormula
		{
			get { return _implementedDateFormula; }
			set
			{
				if (_implementedDateFormula == value)
					return;
				_implementedDateFormula = value;
				OnPropertyChanged("ImplementedDateFormula");
			}
		}

		/// <summary>
		/// Gets or sets the element of this version. The element is kept without a parent; it is
		/// parented only while it is worked on.
		/// </summary>
		public RuleElementDef RuleElement
		{
			get { return _ruleElement; }
			set
			{
				if (_ruleElement == value)
					return;
				_ruleElement = value;
				OnPropertyChanged("RuleElement");
			}
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			base.HandleRuleRefactor(e);
			_ruleElement?.HandleRuleRefactor(e);
		}
	}
}
