using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A condition under which a <see cref="RuleVersion"/> applies, with the dates of the version
	/// that the condition selects.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleVersionOverride : RuleRepositoryDefBase
	{
		/// <summary>
		/// Kept as plain text, not as a CalcDef with a parent.
		/// </summary>
		private string _overrideWhen;
		/// <summary>
		/// Unset dates hold DateTime.MinValue.
		/// </summary>
		private DateTime _effectiveDate;
		private DateTime _createdAsOfDate;

		public RuleVersionOverride()
		{
		}

		public string OverrideWhen
		{
			get { return _overrideWhen; }
			set
			{
				if (_overrideWhen == value)
					return;
				_overrideWhen = value;
				OnPropertyChanged("OverrideWhen");
			}
		}

		public DateTime EffectiveDate
		{
			get { return _effectiveDate; }
			set
			{
				// DateTime equality ignores Kind, so a change of Kind alone is dropped here.
				if (_effectiveDate == value)
					return;
				_effectiveDate = value;
				OnPropertyChanged("EffectiveDate");
			}
		}

		public DateTime CreatedAsOfDate
		{
			get { return _createdAsOfDate; }
			set
			{
				if (_createdAsOfDate == value)
					return;
				_createdAsOfDate = value;
				OnPropertyChanged("CreatedAsOfDate");
			}
		}
	}
}
