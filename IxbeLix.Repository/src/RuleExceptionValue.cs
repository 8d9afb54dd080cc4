using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Base class for a value that can have versions (chosen by date) and overrides (chosen by
	/// a condition), each holding another value of the same kind.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[XmlInclude(typeof(CalcDef))]
	[XmlInclude(typeof(TableSettings))]
	[XmlInclude(typeof(XmlDocumentSettings))]
	public abstract class RuleExceptionValue : RuleRepositoryDefBase
	{
		private RuleVersionCollection _versions;
		private RuleOverrideCollection _overrides;
		private bool _requiresOverride;

		protected RuleExceptionValue()
		{
		}

		protected RuleExceptionValue(string name)
			: base(name)
		{
		}

		internal RuleExceptionValue(IParent parent)
			: base(parent)
		{
		}

		/// <summary>
		/// Gets or sets the versions of this value.
		/// </summary>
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

		/// <summary>
		/// Gets or sets the overrides of this value.
		/// </summary>
		public RuleOverrideCollection Overrides
		{
			get { return _overrides ?? (_overrides = new RuleOverrideCollection(this)); }
			set
			{
				_overrides = value;
				if (_overrides != null)
					_overrides._itemParent = this;
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool OverridesSpecified
		{
			get { return _overrides != null && _overrides.Count > 0; }
			set { }
		}

		/// <summary>
		/// Gets or sets whether the value applies only through one of its overrides.
		/// </summary>
		public bool RequiresOverride
		{
			get { return _requiresOverride; }
			set
			{
				if (_requiresOverride == value)
					return;
				_requiresOverride = value;
				OnPropertyChanged("RequiresOverride");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool RequiresOverrideSpecified
		{
			get { return _requiresOverride; }
			set { }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Versions, Overrides };
		}
	}
}
