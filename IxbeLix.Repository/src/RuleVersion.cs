using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A version of a <see cref="RuleExceptionValue"/>: the value that applies from its effective
	/// date, for data created as of its created date.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleVersion : RuleRepositoryDefBase
	{
		/// <summary>
		/// Unset dates hold default(DateTime), which is DateTime.MinValue.
		/// </summary>
		private DateTime _effectiveDate;
		private DateTime _createdAsOfDate;
		private string _effectiveDateFormula;
		private string _createdAsOfDateFormula;
		private bool _requiresVersionOverride;
		private RuleVersionOverrideCollection _versionOverrides;
		private RuleExceptionValue _exceptionValue;

		public RuleVersion()
		{
		}

		/// <summary>
		/// Fields are set directly, so no change events fire. ExceptionValue goes through its
		/// setter so that the value gets this version as parent.
		/// </summary>
		public RuleVersion(string name, DateTime createdAsOfDate, DateTime effectiveDate, string createdAsOfDateFormula, string effectiveDateFormula, RuleExceptionValue exceptionValue)
			: base(name)
		{
			_createdAsOfDate = createdAsOfDate;
			_effectiveDate = effectiveDate;
			_createdAsOfDateFormula = createdAsOfDateFormula;
			_effectiveDateFormula = effectiveDateFormula;
			ExceptionValue = exceptionValue;
		}

		/// <summary>
		/// Creates a version from dates given as text, parsed with the current culture.
		/// </summary>
		/// <exception cref="FormatException">A date is not valid.</exception>
		public RuleVersion(string name, string createdAsOfDate, string effectiveDate, string createdAsOfDateFormula, string effectiveDateFormula, RuleExceptionValue exceptionValue)
			: this(name, DateTime.Parse(createdAsOfDate), DateTime.Parse(effectiveDate), createdAsOfDateFormula, effectiveDateFormula, exceptionValue)
		{
		}

		public DateTime EffectiveDate
		{
			get { return _effectiveDate; }
			set
			{
				// DateTime equality compares ticks only, so a change of Kind alone is neither
				// stored nor notified.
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

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool EffectiveDateFormulaSpecified
		{
			// XmlSerializer writes the formula only when this is true, so null and empty are both
			// omitted. The setter ignores the deserializer's value.
			get { return !string.IsNullOrEmpty(_effectiveDateFormula); }
			set { }
		}

		public string CreatedAsOfDateFormula
		{
			get { return _createdAsOfDateFormula; }
			set
			{
				if (_createdAsOfDateFormula == value)
					return;
				_createdAsOfDateFormula = value;
				OnPropertyChanged("CreatedAsOfDateFormula");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool CreatedAsOfDateFormulaSpecified
		{
			get { return !string.IsNullOrEmpty(_createdAsOfDateFormula); }
			set { }
		}

		/// <summary>
		/// Gets or sets whether the version applies only when one of its version overrides matches.
		/// </summary>
		public bool RequiresVersionOverride
		{
			get { return _requiresVersionOverride; }
			set
			{
				if (_requiresVersionOverride == value)
					return;
				_requiresVersionOverride = value;
				OnPropertyChanged("RequiresVersionOverride");
			}
		}

		public RuleVersionOverrideCollection VersionOverrides
		{
			// Created on first read with this version as parent, so the getter never returns null.
			get { return _versionOverrides ?? (_versionOverrides = new RuleVersionOverrideCollection(this)); }
			set
			{
				// Replacing the collection raises no change notification.
				_versionOverrides = value;
				if (_versionOverrides != null)
					_versionOverrides._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionOverridesSpecified
		{
			// An unread or empty override collection is left out of the XML.
			get { return _versionOverrides != null && _versionOverrides.Count > 0; }
			set { }
		}

		/// <summary>
		/// Gets or sets the value that this version gives.
		/// </summary>
		public RuleExceptionValue ExceptionValue
		{
			get { return _exceptionValue; }
			set
			{
				// Assigning the current value does nothing. The old value is detached before the
				// new one is attached.
				if (_exceptionValue == value)
					return;
				_exceptionValue?.SetParent(null);
				_exceptionValue = value;
				_exceptionValue?.SetParent(this);
				OnPropertyChanged("ExceptionValue");
			}
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// Reads the field, not the getter, so nothing is created. With no exception value, the
			// base items are returned.
			return _exceptionValue == null ? base.GetAllRootItems() : new RuleRepositoryDefBase[] { _exceptionValue };
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// Goes through the getter, so an empty collection is created if none exists yet.
			return new RuleRepositoryDefCollection[] { VersionOverrides };
		}
	}
}
