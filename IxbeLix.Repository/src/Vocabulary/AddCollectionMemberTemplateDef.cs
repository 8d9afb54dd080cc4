using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Template that builds an AddCollectionMemberActionDef from a target collection prototype, an
	/// optional existing-entity field prototype and member value prototypes, with placeholders
	/// filled per value.
	/// </summary>
	[Serializable]
	[System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class AddCollectionMemberTemplateDef : DefTemplateBaseDef
	{
		private string _targetCollectionPrototype;
		private bool _targetCollectionPrototypeError;
		private string _existingEntityFieldPrototype;
		private bool _existingEntityFieldPrototypeError;
		private CollectionMemberValueAssignmentDefCollection _memberValues;
		private CopyMode _copyMode;

		public AddCollectionMemberTemplateDef() { }

		public string TargetCollectionPrototype
		{
			get { return GetSyntaxInvariant(ref _targetCollectionPrototype, ref _targetCollectionPrototypeError, FormulaParseFormat.Formula); }
			set
			{
				SetSyntaxInvariant(ref _targetCollectionPrototype, ref _targetCollectionPrototypeError, FormulaParseFormat.Formula, value);
				OnPropertyChanged("TargetCollectionPrototype");
			}
		}

		/// <summary>
		/// Gets or sets the prototype of the field that supplies an existing entity to add; empty to
		/// add a new member.
		/// </summary>
		public string ExistingEntityFieldPrototype
		{
			get { return GetSyntaxInvariant(ref _existingEntityFieldPrototype, ref _existingEntityFieldPrototypeError, FormulaParseFormat.Formula); }
			set
			{
				SetSyntaxInvariant(ref _existingEntityFieldPrototype, ref _existingEntityFieldPrototypeError, FormulaParseFormat.Formula, value);
				OnPropertyChanged("ExistingEntityFieldPrototype");
			}
		}

		/// <summary>
		/// Gets or sets the values assigned to the members of the new collection member.
		/// </summary>
		public CollectionMemberValueAssignmentDefCollection MemberValues
		{
			get { return _memberValues ?? (_memberValues = new CollectionMemberValueAssignmentDefCollection(this)); }
			set
			{
				_memberValues = value;
				if (_memberValues != null)
					_memberValues._itemParent = this;
				OnPropertyChanged("MemberValues");
			}
		}

		public CopyMode CopyMode
		{
			get { return _copyMode; }
			set
			{
				_copyMode = value;
				OnPropertyChanged("CopyMode");
			}
		}

		public override TemplateType TemplateType { get { return TemplateType.AddCollectionMember; } }

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			base.HandleRuleRefactor(e);
			ChangePrototypeAsNeeded(ref _targetCollectionPrototype, e);
			ChangePrototypeAsNeeded(ref _existingEntityFieldPrototype, e);
			foreach (CollectionMemberValueAssignmentDef memberValue in MemberValues)
				memberValue.HandleRuleRefactor(e);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { MemberValues };
		}

		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
			if (String.IsNullOrEmpty(TargetCollectionPrototype))
				errors.Add(RepositoryValidationErrors.TargetCollectionPrototypeIsRequired(this));
			else
				ValidatePlaceholderUsages("Target Collection", new PlaceholderExpression(TargetCollectionPrototype), false, errors);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			AddCollectionMemberActionDef action = new AddCollectionMemberActionDef();
			action.Name = valueDef.Name;
			action.Guid = valueDef.Guid;
			action.CopyMode = CopyMode;

			string context;
			bool inReferencedContext = valueDef.IsInReferencedContext(out context);

			action.CollectionName = FillPrototype(TargetCollectionPrototype, valueDef, inReferencedContext, context);
			if (!String.IsNullOrEmpty(ExistingEntityFieldPrototype))
				action.FromEntityFieldName.FormulaText = FillPrototype(ExistingEntityFieldPrototype, valueDef, inReferencedContext, context);
			foreach (CollectionMemberValueAssignmentDef memberValue in MemberValues)
				action.MemberValues.Add(new NameExpressionPairDef(memberValue.MemberName, FillPrototype(memberValue.MemberValuePrototype, valueDef, inReferencedContext, context)));

			return action;
		}

		/// <summary>
		/// Fills the placeholders of a prototype from the value; in a referenced context the
		/// arguments are unwrapped and the whole expression wrapped in that context.
		/// </summary>
		private string FillPrototype(string prototype, TemplateValueDef valueDef, bool inReferencedContext, string context)
		{
			PlaceholderExpression expression = new PlaceholderExpression(prototype);
			expression.FillFromArguments(valueDef.PlaceholderValues);
			if (!inReferencedContext)
				return expression.ToString();
			UnwrapPlaceholderContexts(expression);
			return WrapContext(context, expression.ToString());
		}
	}
}
