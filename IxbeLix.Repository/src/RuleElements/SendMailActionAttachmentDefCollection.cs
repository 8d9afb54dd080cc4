using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A collection of <see cref="SendMailActionAttachmentDef"/> attachments.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SendMailActionAttachmentDefCollection : RuleRepositoryDefCollection, IEnumerable<SendMailActionAttachmentDef>
	{
		/// <summary>
		/// Public only for the XML serializer. Code uses the constructor that takes the parent.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SendMailActionAttachmentDefCollection() { }

		internal SendMailActionAttachmentDefCollection(IParent parent) : base(parent) { }

		/// <summary>
		/// The cast throws InvalidCastException for an item that is not an attachment. A null item
		/// comes back as null.
		/// </summary>
		public new SendMailActionAttachmentDef this[int index]
		{
			get { return (SendMailActionAttachmentDef)base[index]; }
			set { base[index] = value; }
		}

		public new SendMailActionAttachmentDef this[string name]
		{
			get { return (SendMailActionAttachmentDef)base[name]; }
			set { base[name] = value; }
		}

		public new SendMailActionAttachmentDef this[Guid guid]
		{
			get { return (SendMailActionAttachmentDef)base[guid]; }
			set { base[guid] = value; }
		}

		public SendMailActionAttachmentDef Add(SendMailActionAttachmentDef value)
		{
			return (SendMailActionAttachmentDef)base.Add(value);
		}

		/// <summary>
		/// The explicit IEnumerable&lt;SendMailActionAttachmentDef&gt; lets LINQ and typed loops
		/// see attachment items without a cast.
		/// </summary>
		IEnumerator<SendMailActionAttachmentDef> IEnumerable<SendMailActionAttachmentDef>.GetEnumerator()
		{
			return new GenericEnumerator<SendMailActionAttachmentDef>(this);
		}
	}
}
