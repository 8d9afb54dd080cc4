using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Container that packages two <see cref="DateTime"/> structs for use when resolving end points and lookup tables.
	/// </summary>
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class VersionDateParameters
	{
		/// <summary>
		/// A parameterless instance uses today's local date at midnight for both dates. Only the
		/// one-argument constructor sets CreationDate to MinValue.
		/// </summary>
		private DateTime _effectiveDate = DateTime.Now.Date;
		private DateTime _creationDate = DateTime.Now.Date;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public VersionDateParameters()
		{
		}

		/// <summary>
		/// Creates a new VersionDateParameters instance with a specified effective date. The creation date is set to its default of not specified (DateTime.MinValue).
		/// </summary>
		public VersionDateParameters(DateTime effectiveDate)
			: this(effectiveDate, DateTime.MinValue)
		{
		}

		/// <summary>
		/// Creates a new VersionDateParameters instance with specified effective and creation dates.
		/// </summary>
		public VersionDateParameters(DateTime effectiveDate, DateTime creationDate)
		{
			_effectiveDate = effectiveDate;
			_creationDate = creationDate;
		}

		/// <summary>
		/// A date &amp; time stamp against which to compare elements' effective date schedules. The elements with the most recent effective date that precedes this value is returned.
		/// </summary>
		public DateTime EffectiveDate
		{
			get { return _effectiveDate; }
			set { _effectiveDate = value; }
		}

		/// <summary>
		/// A date &amp; time stamp to coincide with any specific creation-date specific lookup table versions. The elements with a creation date equal to this value (it's ignored if it is the default - unspecified - value) is returned. 
		/// If a non-creation-date version is not found as well, no element is returned at all.
		/// </summary>
		public DateTime CreationDate
		{
			get { return _creationDate; }
			set { _creationDate = value; }
		}
	}
}
