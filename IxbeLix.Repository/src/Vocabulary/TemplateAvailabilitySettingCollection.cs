using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// The template availability settings of a vocabulary.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class TemplateAvailabilitySettingCollection : RuleRepositoryDefCollection, IEnumerable<TemplateAvailabilitySetting>
	{
		/// <summary>
		/// A public parameterless constructor for XML serialization, hidden from editor completion.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TemplateAvailabilitySettingCollection() { }

		internal TemplateAvailabilitySettingCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// These typed indexers hide the base ones. The getters cast, so an item of another type
		/// throws InvalidCastException.
		/// </summary>
		public new TemplateAvailabilitySetting this[int index]
		{
			get { return (TemplateAvailabilitySetting)base[index]; }
			set { base[index] = value; }
		}

		public new TemplateAvailabilitySetting this[string name]
		{
			get { return (TemplateAvailabilitySetting)base[name]; }
			set { base[name] = value; }
		}

		public new TemplateAvailabilitySetting this[Guid guid]
		{
			get { return (TemplateAvailabilitySetting)base[guid]; }
			set { base[guid] = value; }
		}

		public TemplateAvailabilitySetting Add(TemplateAvailabilitySetting value)
		{
			return (TemplateAvailabilitySetting)base.Add(value);
		}

		/// <summary>
		/// Explicit implementation, so the typed enumerator is used only through
		/// IEnumerable&lt;TemplateAvailabilitySetting&gt;.
		/// </summary>
		IEnumerator<TemplateAvailabilitySetting> IEnumerable<TemplateAvailabilitySetting>.GetEnumerator()
		{
			return new GenericEnumerator<TemplateAvailabilitySetting>(this);
		}
	}
}
