using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// An attachment of a sent mail, given by an expression.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SendMailActionAttachmentDef : RuleRepositoryDefBase
	{
		private CalcDef _argValue;

		public SendMailActionAttachmentDef()
		{
		}

		[ModelProperty]
		public CalcDef ArgValue
		{
			// Never returns null: a missing value is created, parented to this attachment.
			get { return _argValue ?? (_argValue = new CalcDef(this)); }
			set
			{
				// The same instance is ignored so it stays attached. The old value is detached
				// before the new one is parented.
				if (ReferenceEquals(_argValue, value))
					return;
				_argValue?.SetParent(null);
				_argValue = value;
				_argValue?.SetParent(this);
				OnPropertyChanged("ArgValue");
			}
		}		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { ArgValue };
		}
	}
}
