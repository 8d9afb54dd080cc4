using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that fires a notification with a (tokenized) message, optionally tied
	/// to a field.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class FireNotificationActionDef : RuleActionDef
	{
		/// <summary>
		/// This value backs both the field initializer and NotificationModeSpecified. The default
		/// is never written, so files that omit the mode load as this value. Changing it changes
		/// how such files read.
		/// </summary>
		private const NotificationMode NotificationModeDefault = NotificationMode.Single;

		private CalcDef _notificationMessage;
		private NotificationType _notificationType;
		private NotificationMode _notificationMode = NotificationModeDefault;
		private string _fieldName;

		public FireNotificationActionDef()
		{
		}

		public FireNotificationActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.FireNotification; }
		}

		[ModelProperty]
		public NotificationType NotificationType
		{
			get { return _notificationType; }
			set
			{
				if (_notificationType == value)
					return;
				_notificationType = value;
				OnPropertyChanged("NotificationType");
			}
		}

		[ModelProperty]
		public NotificationMode NotificationMode
		{
			get { return _notificationMode; }
			set
			{
				if (_notificationMode == value)
					return;
				_notificationMode = value;
				OnPropertyChanged("NotificationMode");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool NotificationModeSpecified
		{
			// Written only when the mode differs from the default.
			get { return _notificationMode != NotificationModeDefault; }
			set { }
		}

		[ModelProperty]
		public CalcDef NotificationMessage
		{
			// Only the lazily created message uses token parsing. A CalcDef assigned through the
			// setter keeps its own format.
			get { return _notificationMessage ?? (_notificationMessage = new CalcDef(this, FormulaParseFormat.Token)); }
			set
			{
				if (ReferenceEquals(_notificationMessage, value))
					return;
				_notificationMessage?.SetParent(null);
				_notificationMessage = value;
				_notificationMessage?.SetParent(this);
				OnPropertyChanged("NotificationMessage");
			}
		}
		/// <summary>
		/// The (tokenized) text of the message.
		/// </summary>
		[XmlIgnore]
		public string NotificationMessageText
		{
			get { return NotificationMessage.FormulaText; }
			// Raises a change for NotificationMessageText only, not for NotificationMessage.
			// Ignored by XML because the text is stored inside NotificationMessage.
			set { NotificationMessage.FormulaText = value; OnPropertyChanged("NotificationMessageText"); }
		}

		/// <summary>
		/// The name of the field the notification is tied to, if any.
		/// </summary>
		[ModelProperty]
		public string FieldName
		{
			get { return _fieldName; }
			set
			{
				if (_fieldName == value)
					return;
				_fieldName = value;
				OnPropertyChanged("FieldName");
			}
		}

		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool FieldNameSpecified
		{
			// Null and empty both mean no field. Neither is written, so an empty name reloads as
			// null.
			get { return !string.IsNullOrEmpty(_fieldName); }
			set { }
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { NotificationMessage };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			ChangeCalcExpressionAsNeeded(NotificationMessage, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// Only the message text is lowered, so searchText must already be lower case for the
			// match to ignore case. The flag is added to whatever the base search found.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions
				&& NotificationMessageText.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Expressions;
			}
			return result;
		}
	}
}
