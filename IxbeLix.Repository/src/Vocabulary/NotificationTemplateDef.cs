/*
 * Holds a notification template, made of a tokenized message prototype, an optional field name, a
 * notification type and whether repeats are allowed. It turns a filled-in template value into a
 * FireNotificationActionDef. Refactoring, validation, text search and difference reporting each
 * extend the base versions with the message prototype and the field name. When the template value
 * sits in a referenced context, BuildActionDef rewrites each expression token in the message, and
 * the field name, so they resolve against that context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;


namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Defines the serialized properties and child properties for a notification template.
	/// </summary>
	/// <remarks>
	/// This class is instantiated by the Designer to retain all properties and edits created with a notification template.
	/// </remarks>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class NotificationTemplateDef : DefTemplateBaseDef
	{
		private NotificationType _notificationType;
		private bool _allowMultipleNotifications;
		/// <summary>
		/// Stored message text, read and written in Token format through the syntax-invariant
		/// helpers together with _messagePrototypeError.
		/// </summary>
		private string _messagePrototype;
		private string _fieldName;
		private bool _messagePrototypeError;

		/// <summary>
		/// Constructor
		/// </summary>
		public NotificationTemplateDef() { }

		/// <summary>
		/// Specifies whether message types is either Informational or Warning.
		/// </summary>
		public NotificationType NotificationType
		{
			get { return _notificationType; }
			set
			{
				if (this._notificationType != value)
				{
					this._notificationType = value;
					this.OnPropertyChanged("NotificationType");
				}
			}
		}

		/// <summary>
		/// Specifies whether multiple notifications are allowed to fire in a single <see cref="RuleApplication"/> instance.
		/// </summary>
		public bool AllowMultipleNotifications
		{
			get { return _allowMultipleNotifications; }
			set
			{
				if (this._allowMultipleNotifications != value)
				{
					this._allowMultipleNotifications = value;
					this.OnPropertyChanged("AllowMultipleNotifications");
				}
			}
		}

		/// <summary>
		/// Specifies the notification message prototype
		/// </summary>
		public String MessagePrototype
		{
			get { return RuleRepositoryDefBase.GetSyntaxInvariant(ref _messagePrototype, ref _messagePrototypeError, FormulaParseFormat.Token); }
			set
			{
				RuleRepositoryDefBase.SetSyntaxInvariant(ref _messagePrototype, ref _messagePrototypeError, FormulaParseFormat.Token, value);
				this.OnPropertyChanged("MessagePrototype");
			}
		}

		/// <summary>
		/// Specifies the field where the notification should be displayed.
		/// </summary>
		public String FieldName
		{
			get { return _fieldName; }
			set
			{
				if (_fieldName != value)
				{
					_fieldName = value;
					this.OnPropertyChanged("FieldName");
				}
			}
		}

		/// <summary>
		/// Specifies whether the <see cref="FieldName"/> property is set.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool FieldNameSpecified
		{
			// Null and empty both count as unset. XmlSerializer uses a public bool named after a
			// member plus "Specified" to decide whether to write that member, so an unset
			// FieldName is left out of the XML. The empty setter ignores any value that
			// deserialization assigns.
			get { return _fieldName != null && _fieldName.Length > 0; }
			set { }
		}

		#region RuleRepositoryDefBase Overrides

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			base.HandleRuleRefactor(e);
			// The message prototype is refactored in Token format and the field name as a string
			// expression.
			ChangePrototypeAsNeeded(ref this._messagePrototype, FormulaParseFormat.Token, e);
			ChangeStringExpressionAsNeeded(ref this._fieldName, e);
		}

		#endregion
		#region DefBase Overrides

		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
			if (string.IsNullOrEmpty(this.MessagePrototype))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "MessagePrototype is required."));
			}
			else
			{
				// Parsed with the tokenized expression flag, which matches the Token format the
				// prototype is stored in. Problems are reported under the label "Message
				// Expression".
				ValidatePlaceholderUsages("Message Expression", new PlaceholderExpression(this.MessagePrototype, ExpressionParseFlags.TokenizedExpressionFormat), false, errors);
			}
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// Only the Expressions flag is handled. Lowercased values are matched against
			// searchText as given, and the field name is checked only when the message does not
			// match, since either one sets the same flag.
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				if (this.MessagePrototype.ToLower().IndexOf(searchText) > -1)
				{
					result |= RuleTextSearchContext.Expressions;
				}
				else if (this.FieldName != null && this.FieldName.ToLower().IndexOf(searchText) > -1)
				{
					result |= RuleTextSearchContext.Expressions;
				}
			}
			return result;
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			// Base differences are collected first and this template's own properties are added on
			// top.
			bool anyChanges = base.FindModifiedDifferences(editedDef, messages);

			NotificationTemplateDef editedAction = (NotificationTemplateDef)editedDef;

			if (this.NotificationType != editedAction.NotificationType)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "notification type", this.NotificationType.ToString(), editedAction.NotificationType.ToString());
			}

			if (this.AllowMultipleNotifications != editedAction.AllowMultipleNotifications)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "allow multiple", this.AllowMultipleNotifications.ToString(), editedAction.AllowMultipleNotifications.ToString());
			}

			// Both the specified flag and the field name are compared. Null against "" gives no
			// "correlate field" message, because both are unset, but it does give a "field name"
			// message because the strings differ.
			if (this.FieldNameSpecified != editedAction.FieldNameSpecified)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "correlate field", this.FieldNameSpecified.ToString(), editedAction.FieldNameSpecified.ToString());
			}

			if (this.FieldName != editedAction.FieldName)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "field name", this.FieldName, editedAction.FieldName);
			}

			if (this.MessagePrototype != editedAction.MessagePrototype)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "message prototype", this.MessagePrototype, editedAction.MessagePrototype);
			}

			return anyChanges;
		}
		#endregion
		#region TemplateDef Overrides

		/// <exclude/>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			FireNotificationActionDef notificationAction = new FireNotificationActionDef();
			// guid and name for findability from placeholder panel, etc
			notificationAction.Name = valueDef.Name;
			notificationAction.Guid = valueDef.Guid;

			// The message is parsed as a tokenized expression, and its placeholders are filled
			// from the template value's arguments.
			PlaceholderExpression actionText = new PlaceholderExpression(this.MessagePrototype, ExpressionParseFlags.TokenizedExpressionFormat);
			actionText.FillFromArguments(valueDef.PlaceholderValues);

			notificationAction.NotificationType = _notificationType;
			// AllowMultipleNotifications set maps to NotificationMode.Multiple, otherwise to
			// Single.
			notificationAction.NotificationMode = _allowMultipleNotifications ? NotificationMode.Multiple : NotificationMode.Single;

			string contextName;
			if (valueDef.IsInReferencedContext(out contextName))
			{
				// In a referenced context the placeholder contexts are unwrapped and the text is
				// split on the tokenized expression pattern. Each piece that matches is rebuilt as
				// open token + WrapContext(context, inner expression) + close token. Plain text
				// pieces stay as they are, and all pieces are joined without separators.
				UnwrapPlaceholderContexts(actionText);
				System.Text.RegularExpressions.Regex pattern = ExpressionParser.TokenizedExpressionPattern;
				string[] parts = Utility.SplitStringOnRegex(actionText.ToString(), pattern, true);
				for (int idx = 0; idx < parts.Length; idx++)
				{
					System.Text.RegularExpressions.Match match = pattern.Match(parts[idx]);
					// Group 1 holds the expression inside the token.
					if (match.Success)
						parts[idx] = DefTemplateBaseDef.OpenExpressionToken + WrapContext(contextName, match.Groups[1].Value) + DefTemplateBaseDef.CloseExpressionToken;
				}

				notificationAction.NotificationMessageText = String.Join(String.Empty, parts);
				if (this.FieldNameSpecified)
				{
					// The field name is wrapped in the same context so it resolves like the
					// message expressions.
					notificationAction.FieldName = WrapContext(contextName, this.FieldName);
				}
			}
			else
			{
				// Outside a referenced context the filled text and the field name are used
				// unchanged.
				notificationAction.NotificationMessageText = actionText.ToString();
				if (this.FieldNameSpecified)
				{
					notificationAction.FieldName = this.FieldName;
				}
			}

			return notificationAction;
		}

		public override TemplateType TemplateType
		{
			get { return Repository.Vocabulary.TemplateType.Notification; }
		}

		#endregion
	}
}
