using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that sends a mail through a send mail server end point.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SendMailActionDef : RuleActionDef
	{
		/// <summary>
		/// SendMailServer is a plain name string. The five CalcDef fields stay null until first
		/// read and are then created with this action as their parent.
		/// </summary>
		private string _sendMailServer;
		private CalcDef _from;
		private CalcDef _fromFriendlyName;
		private CalcDef _to;
		private CalcDef _subject;
		private CalcDef _message;
		private bool _isHtml;
		private SendMailActionAttachmentDefCollection _attachments;

		public SendMailActionDef()
		{
		}

		public SendMailActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.SendMail; }
		}

		/// <summary>
		/// The name of the send mail server end point.
		/// </summary>
		[ModelProperty]
		public string SendMailServer
		{
			get { return _sendMailServer; }
			set
			{
				if (_sendMailServer == value)
					return;
				_sendMailServer = value;
				OnPropertyChanged("SendMailServer");
			}
		}		[ModelProperty]
		public CalcDef From
		{
			// Never returns null. The first read creates an empty CalcDef owned by this action,
			// and so does a read after the property was set to null.
			get { return _from ?? (_from = new CalcDef(this)); }
			set
			{
				// Assigning the current instance again stops here, so its parent is not cleared
				// and no change event fires.
				if (ReferenceEquals(_from, value))
					return;
				// The old CalcDef is detached before the new one is attached, so a replaced value
				// no longer points back at this action.
				_from?.SetParent(null);
				_from = value;
				_from?.SetParent(this);
				OnPropertyChanged("From");
			}
		}		[ModelProperty]
		public CalcDef FromFriendlyName
		{
			get { return _fromFriendlyName ?? (_fromFriendlyName = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_fromFriendlyName, value))
					return;
				_fromFriendlyName?.SetParent(null);
				_fromFriendlyName = value;
				_fromFriendlyName?.SetParent(this);
				OnPropertyChanged("FromFriendlyName");
			}
		}		[ModelProperty]
		public CalcDef To
		{
			get { return _to ?? (_to = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_to, value))
					return;
				_to?.SetParent(null);
				_to = value;
				_to?.SetParent(this);
				OnPropertyChanged("To");
			}
		}		[ModelProperty]
		public CalcDef Subject
		{
			get { return _subject ?? (_subject = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_subject, value))
					return;
				_subject?.SetParent(null);
				_subject = value;
				_subject?.SetParent(this);
				OnPropertyChanged("Subject");
			}
		}		[ModelProperty]
		public CalcDef Message
		{
			get { return _message ?? (_message = new CalcDef(this)); }
			set
			{
				if (ReferenceEquals(_message, value))
					return;
				_message?.SetParent(null);
				_message = value;
				_message?.SetParent(this);
				OnPropertyChanged("Message");
			}
		}		[ModelProperty]
		public bool IsHtml
		{
			get { return _isHtml; }
			set
			{
				if (_isHtml == value)
					return;
				_isHtml = value;
				OnPropertyChanged("IsHtml");
			}
		}		public SendMailActionAttachmentDefCollection Attachments
		{
			get { return _attachments ?? (_attachments = new SendMailActionAttachmentDefCollection(this)); }
			// Unlike the CalcDef properties, replacing the collection raises no change
			// notification and leaves the old collection untouched.
			set
			{
				_attachments = value;
				if (_attachments != null)
					_attachments._itemParent = this;
			}
		}		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// Reads through the getters, so any unset CalcDef is created here and the array never
			// holds null.
			return new RuleRepositoryDefBase[] { From, FromFriendlyName, To, Subject, Message };
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Attachments };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			ChangeCalcExpressionAsNeeded(From, e);
			ChangeCalcExpressionAsNeeded(FromFriendlyName, e);
			ChangeCalcExpressionAsNeeded(To, e);
			ChangeCalcExpressionAsNeeded(Subject, e);
			ChangeCalcExpressionAsNeeded(Message, e);
			// Attachment arguments are refactored as well as the five fields, and then each
			// version in turn.
			foreach (SendMailActionAttachmentDef attachment in Attachments)
				ChangeCalcExpressionAsNeeded(attachment.ArgValue, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}
	}
}
