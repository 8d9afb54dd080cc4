/*
 * Holds a user-defined expression function for the rule designer, made of an expression prototype
 * with placeholders, a function name and one impersonation that fixes the return type. It exposes
 * these as a RuleFunction through IRuleFunctionProvider. Function names are checked for allowed
 * characters and, outside rule-app validation, for collisions. The collision check broadcasts a
 * CollectInvalidFunctionNamesEventArgs through the owning rule application, and each
 * ExpressionTemplateDef answers it in HandleRuleRefactor. Renaming a function also sends a
 * FunctionNameRefactorEventArgs through the rule application so references can be rewritten.
 * CategoryImpersonationDef is an impersonation keyed by a template category; its constructor
 * rejects callers from an assembly whose public key or token differs from this one's.
 */
using System;
using IxbeLix.Repository;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;
using System.Collections.Generic;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Differences;
using System.ComponentModel;
using IxbeLix.Common.Utilities;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Templates.Categories;



namespace IxbeLix.Repository.Vocabulary
{
	/// <summary>
	/// Defines the serialized properties and child properties for a vocabulary expression .
	/// </summary>
	/// <remarks>
	/// This class is instantiated by the Designer to retain all properties and edits created with a vocabulary expression.
	/// </remarks>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExpressionTemplateDef : TemplateDef, IRuleFunctionProvider
	{
		private TemplateSelectionMode _selectionMode;
		private string _description;
		/// <summary>
		/// Raw stored prototype text. It is read and written through
		/// GetSyntaxInvariant/SetSyntaxInvariant in Formula format together with
		/// _expressionPrototypeError, and HandleRuleRefactor rewrites it directly.
		/// </summary>
		private string _expressionPrototype;
		/// <summary>
		/// May stay null or empty, in which case the FunctionName getter falls back to Name.
		/// </summary>
		private string _functionName;
		/// <summary>
		/// Child collection whose first entry supplies the function's return type. The constructor
		/// and the Impersonates setter point its parent back at this template.
		/// </summary>
		private ImpersonationDefCollection _impersonates;
		private bool _expressionPrototypeError;

		/// <summary>
		/// Constructor
		/// </summary>
		public ExpressionTemplateDef()
		{
			// Created up front so Impersonates is not null for a new instance and its items see
			// this template as their parent.
			_impersonates = new ImpersonationDefCollection(this);
		}

		/// <summary>
		/// Specifies comments to describe the purpose of the vocabulary expression.
		/// </summary>
		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		/// <remarks>
		/// If the <see cref="FunctionName"/> property has not been set yet or is the same as the current <see cref="DisplayName"/>, then also pass the
		/// DisplayName value along to the <see cref="FunctionName"/> property.
		/// </remarks>
		public override string DisplayName
		{
			get { return base.DisplayName; }
			set
			{
				// The comparison uses the old display name, read before base.DisplayName is set
				// below, so a function name that tracked the display name keeps tracking it.
				// Example: DisplayName and FunctionName are both "Total" and the new DisplayName
				// is "Grand Total". The space fails the character check, so FunctionName stays
				// "Total" while DisplayName changes, and from then on the two no longer match.
				if (string.IsNullOrEmpty(_functionName) || _functionName == this.DisplayName)
				{
					// Passing null messages makes validation stop at the first failure. An invalid
					// display name is simply not copied to FunctionName instead of throwing.
					if (ValidateFunctionName(value, null, false))
					{
						this.FunctionName = value;
					}
				}
				base.DisplayName = value;
			}
		}

		/// <summary>
		/// This property now always returns true because support is always enabled for function syntax.
		/// </summary>
		[Obsolete("Function Syntax is now always supported, no need to access this prop.", true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public bool SupportsFunctionSyntax
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Specifies the vocabulary expression including placeholders enclosed in {}.
		/// </summary>
		public String ExpressionPrototype
		{
			get { return RuleRepositoryDefBase.GetSyntaxInvariant(ref _expressionPrototype, ref _expressionPrototypeError, FormulaParseFormat.Formula);  }
			set
			{
				RuleRepositoryDefBase.SetSyntaxInvariant(ref _expressionPrototype, ref _expressionPrototypeError, FormulaParseFormat.Formula, value);
				OnPropertyChanged("ExpressionPrototype");
			}
		}

		/// <summary>
		/// Specifies the name of the function to use in a calculation; no spaces or special characters, and may not be the same as a schema element name, a lexicon function name, or a function name from another template.
		/// </summary>
		/// <remarks>
		///	If this property is initialized to empty, then <see cref="FunctionName"/> will return the <see cref="RuleRepositoryDefBase.Name"/>.
		/// </remarks>
		/// <exception cref="TemplateValidationException">If the new value fails one of the following rules:
		///		<para>* May consist of letters, digits, or '_' but must not begin with '_'.</para>
		///		<para>* May not be equal to existing schema element names or function names from other templates.</para>
		/// </exception>
		public string FunctionName
		{
			get
			{
				// Null, empty or whitespace-only names fall back to Name, so the getter can return
				// a name even when none was set.
				if (!string.IsNullOrWhiteSpace(_functionName))
					return _functionName;

				return this.Name;
			}

			set
			{
				// Validation and the rename broadcast run only when an existing non-empty name is
				// replaced by a different non-empty value. The first assignment and clearing the
				// name skip both.
				if (_functionName != null && _functionName != string.Empty && _functionName != value && value != null && value != string.Empty)
				{
					List<string> messages = new List<string>();
					if (!ValidateFunctionName(value, messages, false))
					{
						// The exception carries every collected message so the caller can show
						// them.
						throw new TemplateValidationException("Validation of FunctionName failed", messages);
					}

					RuleApplicationDef ruleApp = GetRuleApp();
					if (ruleApp != null)
					{
						// Sent with the old and new names before _functionName changes, so the
						// rule application's defs can rewrite references to the old name.
						ruleApp.HandleRuleRefactor(new FunctionNameRefactorEventArgs(this._functionName, value));
					}
				}
				// Stored trimmed. The validation above saw the untrimmed value, where any space
				// already fails the character check.
				this._functionName = value == null ? null : value.Trim();
				this.OnPropertyChanged("FunctionName");
			}
		}

		/// <summary>
		/// Specifies visibility of the function in the Expression Engine
		/// </summary>
		public TemplateSelectionMode SelectionMode
		{
			get { return _selectionMode; }
			set
			{
				if (_selectionMode != value)
				{
					_selectionMode = value;
					OnPropertyChanged("SelectionMode");
				}
			}
		}

		/// <summary>
		/// Specifies the return type of this function template.
		/// </summary>
		public ImpersonationDefCollection Impersonates
		{
			get
			{
				return _impersonates;
			}
			set
			{
				_impersonates = value;
				// A null collection is accepted here; GetInvalidMessagesListInternal then reports
				// Impersonates as required.
				if (_impersonates != null)
				{
					// Re-parents the assigned collection so its items resolve back to this
					// template.
					_impersonates._itemParent = this;
				}
				this.OnPropertyChanged("Impersonates");
			}
		}

		#region RuleRepositoryDefBase Overrides
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Base handling runs first, then the same event goes to the prototype text and to
			// every impersonation.
			base.HandleRuleRefactor(e);

			this.ChangePrototypeAsNeeded(ref this._expressionPrototype, e);

			foreach (ImpersonationDef impersonates in this._impersonates)
			{
				impersonates.HandleRuleRefactor(e);
			}

			// Answers the name-collection broadcast from ValidateFunctionName. Every other
			// expression template adds its function name, while the template that started the
			// check (ea.Def) skips itself so it does not collide with its own name.
			if (e.RefactorType == RuleRefactorType.CollectInvalidFunctionNames)
			{
				CollectInvalidFunctionNamesEventArgs ea = (CollectInvalidFunctionNamesEventArgs)e;

				if (ea.Def.Guid != base.Guid)
				{
					ea.Add(this.FunctionName, this.Guid, this.FunctionName);
				}
			}
		}
		#endregion

		#region DefBase Overrides

		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

			// Exactly one impersonation is expected. None gives a "required" error, more than one
			// adds a further error, and only the first is checked.
			if (this.Impersonates == null || this.Impersonates.Count == 0)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Impersonates is required."));
			}
			else
			{
				this.Impersonates[0].CheckForValidationErrors(errors);
				if (this.Impersonates.Count > 1)
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Impersonates must contain a single value."));
				}
			}

			if (string.IsNullOrEmpty(this.ExpressionPrototype))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "ExpressionPrototype is required."));
			}
			else
			{
				// Checks the placeholders used in the prototype against the template's
				// placeholders and reports problems under the label "Expression".
				ValidatePlaceholderUsages("Expression", new PlaceholderExpression(this.ExpressionPrototype), true, errors);
			}
			// Because FunctionName falls back to Name, this error appears only when both are
			// empty.
			if (string.IsNullOrEmpty(this.FunctionName))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "FunctionName name is required."));
			}
			else
			{
				List<string> validateFunctionNameMessages = new List<string>();
				// When ruleAppValidation is true, ValidateFunctionName skips the per-template
				// collision broadcast and checks only the characters.
				if (!ValidateFunctionName(this.FunctionName, validateFunctionNameMessages, ruleAppValidation))
				{
					foreach (string message in validateFunctionNameMessages)
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, message));
					}
				}
			}
		}
		/// <summary>
		/// Returns true for a null or empty name, because emptiness is checked by the caller. With
		/// null messages checking stops at the first failure; otherwise one message is added per
		/// failed rule.
		/// </summary>
		private bool ValidateFunctionName(string functionName, List<string> messages, bool ruleAppValidation)
		{
			bool isValid = true;

			if (!string.IsNullOrEmpty(functionName))
			{
				for (int i = 0; i < functionName.Length; ++i)
				{
					// A character fails if it is neither a letter nor a digit, unless it is '_'
					// after the first position. Example: "Net_Total" passes, "_Net" fails at index
					// 0, and "Net-Total" fails at index 3.
					if (!char.IsLetterOrDigit(functionName[i]) && (functionName[i] != '_' || i == 0))
					{
						isValid = false;
						if (messages == null)
						{
							break;
						}

						messages.Add("FunctionName must consist of only letters, digits, or '_' but must not begin with '_'.");
						break;
					}
				}

				// Collision check: build an args object naming this template, broadcast it through
				// the rule application so defs can add the names already taken, then scan the
				// result. Without an owning rule application no broadcast happens.
				if (!ruleAppValidation)
				{
					CollectInvalidFunctionNamesEventArgs args = new CollectInvalidFunctionNamesEventArgs(this);
					RuleApplicationDef ruleApp = this.GetRuleApp();
					if (ruleApp != null)
					{
						ruleApp.HandleRuleRefactor(args);
					}

					// The candidate is lowercased with the invariant culture and then compared
					// with the first item of each collected entry.
					string lookForString = System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToLower(functionName);
					foreach (Tuple<string, Guid, string> invalidName in args.InvalidNames)
					{
						if (lookForString == invalidName.Item1)
						{
							isValid = false;
							if (messages == null)
							{
								break;
							}
							messages.Add(@"FunctionName must not be equal to existing schema element names or function names from other templates (FunctionName='" + invalidName + "')");
							break;
						}
					}
				}
			}

			return isValid;
		}


		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			// Each requested flag is tested on its own and ORed into the base result. The property
			// values are lowercased but searchText is used as given, so a match expects searchText
			// to be lowercase already.
			if ((searchMode & RuleTextSearchContext.Comments) == RuleTextSearchContext.Comments
				&& this.Description != null && this.Description.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Comments;
			}
			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name
				&& this.FunctionName.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Name;
			}
			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions &&
				this.ExpressionPrototype.ToLower().IndexOf(searchText) > -1)
			{
				result |= RuleTextSearchContext.Expressions;
			}
			return result;
		}

		internal protected override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// Checks stop at the first difference found: base properties first, then impersonation
			// data types, then placeholders.
			bool anyChanges = base.CheckForModified(editedDef, forSecurity);
			ExpressionTemplateDef editedExpression = (ExpressionTemplateDef)editedDef;
			if (!anyChanges)
			{
				// For example, a mismatch in return types already marks the template as modified
				// and skips the placeholder comparison.
				anyChanges = (!this.Impersonates.CompareRuleFunctionDataTypes(editedExpression.Impersonates));
			}
			if (!anyChanges)
			{
				// check for changed placeholders, but not checking them too deeply
				List<string> placeholdersChanging = new List<string>();

				foreach (TemplatePlaceholderDef placeholder in this.Placeholders)
				{
					placeholdersChanging.Add(placeholder.ToText());
				}

				List<string> placeholdersChanged = new List<string>();
				foreach (TemplatePlaceholderDef placeholder in editedExpression.Placeholders)
				{
					placeholdersChanged.Add(placeholder.ToText());
				}

				string placeholdersChangingText = String.Join("; ", placeholdersChanging.ToArray());
				string placeholdersChangedText = String.Join("; ", placeholdersChanged.ToArray());

				// Placeholders are compared as their ToText forms joined with "; ", so reordering
				// the same placeholders also counts as a change. For placeholders A and B, "A; B"
				// differs from "B; A".
				anyChanges = placeholdersChangingText != placeholdersChangedText;
			}
			return anyChanges;
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			// The base method is not called, so every compared property is listed here. Each
			// difference adds a message instead of stopping the comparison.
			bool anyChanges = false;

			ExpressionTemplateDef editedAction = (ExpressionTemplateDef)editedDef;

			if (this.Description != editedAction.Description)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "description", this.Description, editedAction.Description);
			}
			if (this.DisplayName != editedAction.DisplayName)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "display name", this.DisplayName, editedAction.DisplayName);
			}

			// An empty impersonation list is treated as Void. A template with no impersonation
			// therefore shows no template type change against one whose first impersonation
			// reports Void.
			RuleFunctionDataType myDataType = this.Impersonates.Count > 0 ? this.Impersonates[0].RuleFunctionDataType : RuleFunctionDataType.Void;
			RuleFunctionDataType ourDataType = editedAction.Impersonates.Count > 0 ? editedAction.Impersonates[0].RuleFunctionDataType : RuleFunctionDataType.Void;
			if (myDataType != ourDataType)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "template type", myDataType.ToString(), ourDataType.ToString());
			}
			if (this.MenuGroup != editedAction.MenuGroup)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "menu group", this.MenuGroup, editedAction.MenuGroup);
			}


			if (this.TemplateScope != editedAction.TemplateScope)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "scope", this.TemplateScope.ToString(), editedAction.TemplateScope.ToString());
			}

			// Builds the same "; "-joined placeholder text as CheckForModified, which also serves
			// as the before and after text of the message.
			List<string> placeholdersChanging = new List<string>();

			foreach (TemplatePlaceholderDef placeholder in this.Placeholders)
			{
				placeholdersChanging.Add(placeholder.ToText());
			}

			List<string> placeholdersChanged = new List<string>();
			foreach (TemplatePlaceholderDef placeholder in editedAction.Placeholders)
			{
				placeholdersChanged.Add(placeholder.ToText());
			}

			string placeholdersChangingText = String.Join("; ", placeholdersChanging.ToArray());
			string placeholdersChangedText = String.Join("; ", placeholdersChanged.ToArray());

			if (placeholdersChangingText != placeholdersChangedText)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "placeholders", placeholdersChangingText, placeholdersChangedText);
			}
			
			if (this.FunctionName != editedAction.FunctionName)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "function name", this.FunctionName, editedAction.FunctionName);
			}

			if (this.ExpressionPrototype != editedAction.ExpressionPrototype)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "expression prototype", this.ExpressionPrototype, editedAction.ExpressionPrototype);
			}
			if (this.BusinessLanguagePrototype != editedAction.BusinessLanguagePrototype)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "business language prototype", this.BusinessLanguagePrototype, editedAction.BusinessLanguagePrototype);
			}

			return anyChanges;
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// Placeholders come first, then impersonations.
			return new RuleRepositoryDefCollection[] { this.Placeholders, this.Impersonates };
		}
		#endregion
		#region TemplateDef Overrides

		public override TemplateType TemplateType
		{
			get { return Repository.Vocabulary.TemplateType.Expression; }
		}
		#endregion

		#region IRuleFunctionProvider Members

		[Obfuscation]
		RuleFunction IRuleFunctionProvider.RuleFunction
		{
			get
			{
				// The keyword is built from FunctionName, which may be the Name fallback.
				RuleKeyword key = new RuleKeyword(this.FunctionName, KeywordCategory.Function, false /* This will not get used*/);

				RuleFunctionParameter[] ruleFunctionParameters;
				// One parameter per placeholder, in placeholder order. Each entry must be a
				// TemplatePlaceholderDef, otherwise the cast throws.
				if (this.Placeholders != null)
				{
					ruleFunctionParameters = new RuleFunctionParameter[this.Placeholders.Count];
					for (int i = 0; i < ruleFunctionParameters.Length; ++i)
					{
						IRuleFunctionParameterProvider templatePlaceholderDef = (TemplatePlaceholderDef)this.Placeholders[i];
						ruleFunctionParameters[i] = templatePlaceholderDef.RuleFunctionParameter;
					}
				}
				else
				{
					ruleFunctionParameters = new RuleFunctionParameter[0];
				}

				RuleFunctionParameterList parameterList = new RuleFunctionParameterList(ruleFunctionParameters);
				// Builds a single overload. The return type comes from the first impersonation, or
				// Void when there is none, and Description becomes the documentation. There are no
				// examples, the target is all platforms, and the category is User.
				return new RuleFunction(Guid, key, (Impersonates == null || Impersonates.Count == 0) ? RuleFunctionDataType.Void : Impersonates[0].RuleFunctionDataType,
					new RuleFunctionParameterList[] { parameterList }, new RuleDocumentation(Description),
					new RuleFunctionExample[0], TargetPlatform.AllPlatforms, new RuleFunctionCategory[] { RuleFunctionCategory.User });
			}
		}
		#endregion
	}

	/// <summary>
	/// Defines an ImpersonationDef based on a template category.
	/// </summary>
	/// <remarks>
	/// This class is not supported for use from the SDK.
	/// </remarks>
	[Serializable]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CategoryImpersonationDef : ImpersonationDef
	{
		private TemplateCategory _category;

		public CategoryImpersonationDef() : this(String.Empty)
		{
			//no-op
		}

		public CategoryImpersonationDef(string category)
		{
			// The calling assembly's public key or token must match this assembly's, otherwise
			// NotSupportedException is thrown.
			AssertInternalCall(Assembly.GetCallingAssembly());
			// The parameterless constructor passes an empty string, which gives a category whose
			// empty name CheckForValidationErrors reports.
			_category = new TemplateCategory(category);
		}

		public override bool Equals(object obj)
		{
			CategoryImpersonationDef compareTo = obj as CategoryImpersonationDef;
			if (compareTo != null)
			{
				// Instances of this type compare by category using TemplateCategory's == operator;
				// any other object falls back to base.Equals.
				return (compareTo._category == this._category);
			}
			return base.Equals(obj);
		}

		/// <exclude/>
		public TemplateCategory Category
		{
			get { return _category; }
			set
			{
				if (_category != value)
				{
					_category = value;
					this.OnPropertyChanged("Category");
				}
			}
		}

		#region ImpersonationDef Overrides
		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			// Only the category name is checked, in addition to the base checks.
			if (Category.Name == string.Empty)
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Category is required and may not be empty."));
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool anyChanges = false;

			CategoryImpersonationDef editedImpersonationDef = (CategoryImpersonationDef)editedDef;
			// When the categories differ, the message reports their names as the before and after
			// values.
			if (this.Category != editedImpersonationDef.Category)
			{
				anyChanges = true;
				AddStandardChangeMessage(messages, "category", this.Category.Name, editedImpersonationDef.Category.Name);
			}

			return anyChanges;
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AssertInternalCall(Assembly caller)
		{
			// Compares the byte arrays that ReflectionUtils.GetPublicKeyOrToken returns for the
			// caller's assembly name and for this assembly's name.
			if (!Utility.AreByteArraysSame(ReflectionUtils.GetPublicKeyOrToken(caller.GetName()),
				ReflectionUtils.GetPublicKeyOrToken(typeof(CategoryImpersonationDef).GetTypeInfo().Assembly.GetName())))
			{
				throw new NotSupportedException("This " + typeof(ImpersonationDef).Name + " is not supported for use from the SDK");
			}
		}

		public override ImpersonationDefType ImpersonationDefType { get { return ImpersonationDefType.Category; } }

		#region IEquatable<CategoryImpersonationDef> Members

		public bool Equals(CategoryImpersonationDef other)
		{
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}
			// Object.Equals treats two null categories as equal and otherwise defers to the
			// category's own Equals.
			return Object.Equals(other._category, this._category);
		}

		public override int GetHashCode()
		{
			// A null category hashes to 0, consistent with two null categories counting as equal.
			if (_category == null)
				return 0;
			else
				return _category.GetHashCode();
		}

		#endregion

		/// <summary>
		/// Reports Any, which ExpressionTemplateDef uses as the function's return type when this is
		/// its first impersonation.
		/// </summary>
		internal override RuleFunctionDataType RuleFunctionDataType { get { return RuleFunctionDataType.Any; } }
	}
}
