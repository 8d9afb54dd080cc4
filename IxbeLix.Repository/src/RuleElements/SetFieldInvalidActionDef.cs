using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that marks a field as invalid with a message.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class SetFieldInvalidActionDef : RuleActionDef
	{
		private CalcDef _message;
		/// <summary>
		/// Starts as an empty string, so a default-constructed action reports an empty FieldName
		/// rather than null.
		/// </summary>
		private string _fieldName = string.Empty;

		public SetFieldInvalidActionDef()
		{
		}

		/// <summary>
		/// No name is passed to the base. Reading Message creates its CalcDef with this action as
		/// parent before the text is set.
		/// </summary>
		public SetFieldInvalidActionDef(string fieldName, string message)
		{
			_fieldName = fieldName;
			Message.FormulaText = message;
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.SetFieldInvalid; }
		}

		[ModelProperty]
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
		}
		/// <summary>
		/// The name of the field to mark as invalid.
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

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			return new RuleRepositoryDefBase[] { Message };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// The message is the only expression this action holds, so it is the only CalcDef
			// refactored before the versions.
			ChangeCalcExpressionAsNeeded(Message, e);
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
