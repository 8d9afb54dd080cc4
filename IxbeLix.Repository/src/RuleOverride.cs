using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// An override of a <see cref="RuleExceptionValue"/>: the value that applies when its
	/// condition holds.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class RuleOverride : RuleRepositoryDefBase
	{
		private string _overrideWhen;
		private RuleExceptionValue _exceptionValue;
		private RuleVersionCollection _versions;

		public RuleOverride()
		{
		}

		public RuleOverride(string overrideWhen, RuleExceptionValue exceptionValue)
		{
			_overrideWhen = overrideWhen;
			ExceptionValue = exceptionValue;
		}

		/// <summary>
		/// Gets or sets the condition under which the override applies.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the value that this override gives.
		/// </summary>
		public RuleExceptionValue ExceptionValue
		{
			get { return _exceptionValue; }
			set
			{
				if (_exceptionValue == value)
					return;
				_exceptionValue?.SetParent(null);
				_exceptionValue = value;
				_exceptionValue?.SetParent(this);
				OnPropertyChanged("ExceptionValue");
			}
		}

		public RuleVersionCollection Versions
		{
			get { return _versions ?? (_versions = new RuleVersionCollection(this)); }
			set
			{
				_versions = value;
				if (_versions != null)
					_versions._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionsSpecified
		{
			get { return _versions != null && _versions.Count > 0; }
			set { }
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return _exceptionValue == null ? base.GetAllRootItems() : new RuleRepositoryDefBase[] { _exceptionValue };
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Versions };
		}
	}
}
