using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A note kept on a rule definition: its text, who created it and when, and its edits.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DefNote
	{
		private ObservableCollection<DefNoteEditInfo> _editInfos;

		/// <summary>
		/// Gets or sets who created the note and when.
		/// </summary>
		public DefNoteEditInfo CreateInfo { get; set; }

		/// <summary>
		/// Gets the edits of the note, oldest first.
		/// </summary>
		public ObservableCollection<DefNoteEditInfo> EditInfos
		{
			get { return _editInfos ?? (_editInfos = new ObservableCollection<DefNoteEditInfo>()); }
		}

		/// <summary>
		/// Gets whether <see cref="EditInfos"/> should be serialized.
		/// </summary>
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool EditInfosSpecified
		{
			get { return _editInfos != null && _editInfos.Count > 0; }
		}

		/// <summary>
		/// Gets or sets the text of the note.
		/// </summary>
		public string Text { get; set; }
	}

	/// <summary>
	/// Who created or edited a note, and when (the date as stored, unparsed).
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DefNoteEditInfo
	{
		[XmlAttribute("DateTime")]
		public string DateTimeString { get; set; }

		[XmlAttribute]
		public string UserName { get; set; }
	}
}
