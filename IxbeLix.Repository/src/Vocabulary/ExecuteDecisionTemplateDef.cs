/*
 * Defines an action template that, once its placeholders are filled from a template value,
 * produces an ExecuteDecisionActionDef naming a decision plus the field values passed in and read
 * back. The target decision name and every input and output value may hold placeholder
 * expressions. BuildActionDef copies name and guid from the TemplateValueDef and then fills these
 * expressions in. Validation looks the target decision up in the owning rule application and
 * checks the template's fields against that decision's inputs and outputs. Refactoring, text
 * search and modification checks each visit the target name and then every input and output, and
 * XML reading and writing are handed to the rule serializer.
 */
namespace IxbeLix.Repository.Vocabulary
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	using IxbeLix.Repository.Decisions;
	using IxbeLix.Repository.Differences;
	using IxbeLix.Repository.RuleElements;

	using IxbeLix.Common.Utilities;
	using IxbeLix.Repository.Templates;

    /// <summary>
    /// The XmlSchemaProvider attribute points XmlSerializer at GetXmlSchema for this type's schema,
    /// while reading and writing go through the IXmlSerializable methods below.
    /// </summary>
    [Serializable]
	[XmlSchemaProvider("GetXmlSchema")]
	public sealed class ExecuteDecisionTemplateDef : DefTemplateBaseDef, IXmlSerializable
	{
		#region Construction

		/// <summary>
		/// Fills the fields directly rather than through the Inputs and Outputs setters, so the
		/// setters' item-parent assignment does not run here.
		/// </summary>
		public ExecuteDecisionTemplateDef()
		{
			this._inputs = new DefCollection<ExecuteDecisionFieldValueTemplateDef>();
			this._outputs = new DefCollection<ExecuteDecisionFieldValueTemplateDef>();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the name of the target decision to be executed.
		/// </summary>
		public string TargetDecisionName
		{
			get
			{
				return this._targetDecisionName;
			}
			set
			{
				// Notification is raised only on an actual change, compared ordinally, so
				// assigning the same name twice raises at most one event.
				if (this._targetDecisionName != value)
				{
					this._targetDecisionName = value;
					this.OnPropertyChanged("TargetDecisionName");
				}
			}
		}

		/// <summary>
		/// Gets the collection of fields to be passed in.
		/// </summary>
		public DefCollection<ExecuteDecisionFieldValueTemplateDef> Inputs
		{
			get
			{
				return this._inputs;
			}
			set
			{
				// The assigned collection is tied to this def as its item parent; a null
				// collection is stored without that step and still raises the notification.
				if (value != null)
				{
					value._itemParent = this;
				}
				this._inputs = value;
				this.OnPropertyChanged("Inputs");
			}
		}

		/// <summary>
		/// Gets the collection of fields to be returned.
		/// </summary>
		public DefCollection<ExecuteDecisionFieldValueTemplateDef> Outputs
		{
			get
			{
				return this._outputs;
			}
			set
			{
				if (value != null)
				{
					value._itemParent = this;
				}
				this._outputs = value;
				this.OnPropertyChanged("Outputs");
			}
		}

		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the first entry whose FieldName matches ordinally (case-sensitive), so with
		/// duplicate names later entries are never returned; on no match the out value is null and
		/// the result is false.
		/// </summary>
		public static bool TryGetFieldValue(string fieldName, out ExecuteDecisionFieldValueTemplateDef parameter, DefCollection<ExecuteDecisionFieldValueTemplateDef> fieldValues)
		{
			parameter = fieldValues.FirstOrDefault(x => x.FieldName.Equals(fieldName, StringComparison.Ordinal));

			return parameter != null;
		}

		/// <summary>
		/// Ordinal and case-sensitive, so "Amount" does not match "amount"; validation uses it to
		/// find target fields that the template lacks.
		/// </summary>
		public static bool ContainsFieldName(string fieldName, DefCollection<ExecuteDecisionFieldValueTemplateDef> fieldValues)
		{
			return fieldValues.Any(fv => fv.FieldName.Equals(fieldName, StringComparison.Ordinal));
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Reacts to a rename only when the renamed def is a DecisionDef and is, by Guid, the
		/// decision this template currently targets by name; the name is fixed up before the base
		/// and child handlers run.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			if (e.RefactorType == RuleRefactorType.DefRenaming)
			{
				DefNameRefactorEventArgs de = (DefNameRefactorEventArgs)e;
				var targetDecision = de.Def as DecisionDef;
				if (targetDecision != null && !string.IsNullOrWhiteSpace(this.TargetDecisionName))
				{
					var decisionDef = this.ThisRuleApp.Decisions[this.TargetDecisionName];
					if(decisionDef != null && decisionDef.Guid == de.Def.Guid)
					{
						// The last occurrence of the old name and all text after it are replaced
						// by the new name; e.g. target "CalcTax", old "CalcTax", new "ComputeTax"
						// gives index 0 and the result "ComputeTax". The assignment goes through
						// the setter, so a change notification is raised.
						int index = this.TargetDecisionName.LastIndexOf(de.OldName, StringComparison.Ordinal);
						if (index > -1 && index < this.TargetDecisionName.Length)
						{
							this.TargetDecisionName = this.TargetDecisionName.Substring(0, index) + de.NewName;
						}
					}
				}
			}

			base.HandleRuleRefactor(e);
			// Runs after the base handler and after the rename above, passing the backing field by
			// reference so the helper can rewrite the name in place.
			this.ChangePrototypeAsNeeded(ref this._targetDecisionName, e);
		
			// Each input and then each output is given the same event.
			foreach (ExecuteDecisionFieldValueTemplateDef fv in this._inputs)
			{
				fv.HandleRuleRefactor(e);
			}

			foreach (ExecuteDecisionFieldValueTemplateDef fv in this._outputs)
			{
				fv.HandleRuleRefactor(e);
			}
		}

		/// <summary>
		/// Returns the child collections in a fixed order: placeholders, inputs, outputs.
		/// </summary>
		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { this.Placeholders, this.Inputs, this.Outputs };
		}

		/// <summary>
		/// Returns null when no rule application is attached; otherwise the result is whatever the
		/// Decisions lookup gives for the current name.
		/// </summary>
		private DecisionDef GetTargetDecision()
		{
			return this.ThisRuleApp?.Decisions[this.TargetDecisionName];
		}

		/// <summary>
		/// Errors are appended to the caller's list after the base ones; nothing is thrown, and
		/// every problem found is reported.
		/// </summary>
		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

			if (string.IsNullOrWhiteSpace(this.TargetDecisionName))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "TargetDecisionName is required."));
			}

			// The target checks run only when the lookup finds a decision. Counts and names are
			// checked separately: if the decision has inputs A and B and the template has A and C,
			// the counts match (2 and 2) and only B is reported missing, while C is not flagged by
			// name.
			DecisionDef targetDecision = this.GetTargetDecision();
			if (targetDecision != null)
			{
				if (this.Inputs.Count != targetDecision.Inputs().Count())
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"ExecuteDecisionTemplateDef.Inputs.Count ({Inputs.Count}) != DecisionDef.Inputs.Count ({targetDecision.Inputs().Count()})."));
				}

				if (this.Outputs.Count != targetDecision.Outputs().Count())
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"ExecuteRuleSetTemplateDef.Outputs.Count ({Outputs.Count}) != RuleSetDef.Outputs.Count ({targetDecision.Outputs().Count()})."));
				}

				foreach (DecisionFieldDef input in targetDecision.Inputs())
				{
					if (!ContainsFieldName(input.Name, Inputs))
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"Missing required input '{input.Name}'"));
					}
				}

				foreach (DecisionFieldDef output in targetDecision.Outputs())
				{
					if (!ContainsFieldName(output.Name, Outputs))
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"Missing required output '{output.Name}'"));
					}
				}
			}

			// Each field's own validation runs first. An empty or null Value is an error, since an
			// explicit null must be written as the text null, and non-empty values are checked for
			// placeholder usage.
			foreach (ExecuteDecisionFieldValueTemplateDef input in Inputs)
			{
				input.CheckForValidationErrors(errors);
				if (string.IsNullOrEmpty(input.Value))
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"Missing required Value for input '{input.FieldName}'. Use null to specify a null value."));
				}
				else
				{
					this.ValidatePlaceholderUsages("Field Value", new PlaceholderExpression(input.Value), false, errors);
				}
			}

			foreach (ExecuteDecisionFieldValueTemplateDef output in Outputs)
			{
				output.CheckForValidationErrors(errors);
				if (string.IsNullOrEmpty(output.Value))
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"Missing required Value for output '{output.FieldName}'. Use null to specify a null value."));
				}
				else
				{
					this.ValidatePlaceholderUsages("Field Value", new PlaceholderExpression(output.Value), false, errors);
				}
			}
		}
		#endregion

		#region IRuleTextSearch Methods

		/// <summary>
		/// Returns a value indicating whether the current <see cref="RuleRepositoryDefBase"/> contains the search text
		/// and in what given context.
		/// </summary>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext foundLocation = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			// Name matches lower-case the target name but not searchText, so callers are expected
			// to pass lower-case text. A null TargetDecisionName is treated as empty.
			if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
			{
				if ((this.TargetDecisionName ?? string.Empty).ToLower().IndexOf(searchText) > -1) foundLocation |= RuleTextSearchContext.Name;
			}

			// Child fields are searched only when recursion is requested, and the contexts they
			// report are OR-ed into the result.
			if (recurseIntoChildren)
			{
				foreach (ExecuteDecisionFieldValueTemplateDef input in this._inputs)
				{
					foundLocation |= input.ContainsText(searchMode, searchText, true);
				}

				foreach (ExecuteDecisionFieldValueTemplateDef output in this._outputs)
				{
					foundLocation |= output.ContainsText(searchMode, searchText, true);
				}
			}

			return foundLocation;
		}
		#endregion

		#region IComparable Members
		/// <summary>
		/// Returns a value indicating whether the current <see cref="RuleRepositoryDefBase"/> has been modified from its parent.
		/// </summary>
		/// <value><c>true</c> if the def is modified; otherwise, <c>false</c>.</value>
		protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// Field values are compared only when the base check finds no change. Inputs and then
			// outputs are flattened to their ToText strings joined with ", ", so order matters:
			// inputs with texts a, b against b, a give "a, b" versus "b, a" and count as modified.
			bool modified = base.CheckForModified(editedDef, forSecurity);
			if (!modified)
			{
				var sourceDef = (ExecuteDecisionTemplateDef)editedDef;

				List<string> thisFieldValues = new List<string>();
				foreach (ExecuteDecisionFieldValueTemplateDef input in this.Inputs)
				{
					thisFieldValues.Add(input.ToText());
				}

				foreach (ExecuteDecisionFieldValueTemplateDef output in this.Outputs)
				{
					thisFieldValues.Add(output.ToText());
				}

				List<string> otherFieldValues = new List<string>();
				foreach (ExecuteDecisionFieldValueTemplateDef input in sourceDef.Inputs)
				{
					otherFieldValues.Add(input.ToText());
				}

				foreach (ExecuteDecisionFieldValueTemplateDef output in sourceDef.Outputs)
				{
					otherFieldValues.Add(output.ToText());
				}

				string thisComparisonstring = string.Join(", ", thisFieldValues);
				string otherComparisonstring = string.Join(", ", otherFieldValues);

				modified = thisComparisonstring != otherComparisonstring;
			}

			return modified;
		}

		/// <summary>
		/// Unlike CheckForModified, this always compares the target name and the field values, adds
		/// one message for each kind of change, and keeps a true result from the base.
		/// </summary>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool modified = base.FindModifiedDifferences(editedDef, messages);

			var sourceDef = (ExecuteDecisionTemplateDef)editedDef;

			if (this.TargetDecisionName != sourceDef.TargetDecisionName)
			{
				modified = true;
				AddStandardChangeMessage(messages, "target decision", this.TargetDecisionName, sourceDef.TargetDecisionName);
			}

			List<string> thisFieldValues = new List<string>();
			foreach (ExecuteDecisionFieldValueTemplateDef input in this.Inputs)
			{
				thisFieldValues.Add(input.ToText());
			}

			foreach (ExecuteDecisionFieldValueTemplateDef output in this.Outputs)
			{
				thisFieldValues.Add(output.ToText());
			}

			List<string> otherFieldValues = new List<string>();
			foreach (ExecuteDecisionFieldValueTemplateDef input in sourceDef.Inputs)
			{
				otherFieldValues.Add(input.ToText());
			}

			foreach (ExecuteDecisionFieldValueTemplateDef output in sourceDef.Outputs)
			{
				otherFieldValues.Add(output.ToText());
			}

			string thisComparisonstring = string.Join(", ", thisFieldValues);
			string otherComparisonstring = string.Join(", ", otherFieldValues);

			// The message carries both whole joined lists, not just the individual fields that
			// differ.
			if (thisComparisonstring != otherComparisonstring)
			{
				modified = true;
				AddStandardChangeMessage(messages, "decision field values", thisComparisonstring, otherComparisonstring);
			}


			return modified;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Fills placeholders in the target name and in every field value from the template value's
		/// arguments. In a referenced context each filled expression has its placeholder contexts
		/// unwrapped and the whole text is wrapped in that context; otherwise the filled text is
		/// used as is. Field names are copied unchanged, and fields are appended in template order.
		/// </summary>
		private void BuildTargetAndParameterValues(TemplateValueDef valueDef, ExecuteDecisionActionDef executeDecisionActionDef)
		{
			PlaceholderExpression targetNameExp = new PlaceholderExpression(this.TargetDecisionName);
			targetNameExp.FillFromArguments(valueDef.PlaceholderValues);
			if (valueDef.IsInReferencedContext(out string referencedContext))
			{
				DefTemplateBaseDef.UnwrapPlaceholderContexts(targetNameExp);
				executeDecisionActionDef.Decision.FormulaText = DefTemplateBaseDef.WrapContext(referencedContext, targetNameExp.ToString());
				foreach (ExecuteDecisionFieldValueTemplateDef templateInput in this._inputs)
				{
					PlaceholderExpression fieldValueExpression = new PlaceholderExpression(templateInput.Value);
					fieldValueExpression.FillFromArguments(valueDef.PlaceholderValues);
					DefTemplateBaseDef.UnwrapPlaceholderContexts(fieldValueExpression);
					executeDecisionActionDef.Inputs.Add(new ExecuteDecisionFieldValueDef(templateInput.FieldName, DefTemplateBaseDef.WrapContext(referencedContext, fieldValueExpression.ToString())));
				}
				foreach (ExecuteDecisionFieldValueTemplateDef templateOutput in this._outputs)
				{
					PlaceholderExpression fieldValueExpression = new PlaceholderExpression(templateOutput.Value);
					fieldValueExpression.FillFromArguments(valueDef.PlaceholderValues);
					DefTemplateBaseDef.UnwrapPlaceholderContexts(fieldValueExpression);
					executeDecisionActionDef.Outputs.Add(new ExecuteDecisionFieldValueDef(templateOutput.FieldName, DefTemplateBaseDef.WrapContext(referencedContext, fieldValueExpression.ToString())));
				}
			}
			else
			{
				executeDecisionActionDef.Decision.FormulaText = targetNameExp.ToString();
				foreach (ExecuteDecisionFieldValueTemplateDef templateInput in this._inputs)
				{
					PlaceholderExpression fieldValueExpression = new PlaceholderExpression(templateInput.Value);
					fieldValueExpression.FillFromArguments(valueDef.PlaceholderValues);
					executeDecisionActionDef.Inputs.Add(new ExecuteDecisionFieldValueDef(templateInput.FieldName, fieldValueExpression.ToString()));
				}
				foreach (ExecuteDecisionFieldValueTemplateDef templateOutput in this._outputs)
				{
					PlaceholderExpression outputValueExpression = new PlaceholderExpression(templateOutput.Value);
					outputValueExpression.FillFromArguments(valueDef.PlaceholderValues);
					executeDecisionActionDef.Outputs.Add(new ExecuteDecisionFieldValueDef(templateOutput.FieldName, outputValueExpression.ToString()));
				}
			}
		}

		/// <summary>
		/// The built action takes its Name and Guid from the template value, so it carries that
		/// value's identity.
		/// </summary>
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			ExecuteDecisionActionDef executeDecisionActionDef = new ExecuteDecisionActionDef()
			{
				Name = valueDef.Name,
				Guid = valueDef.Guid
			};

			BuildTargetAndParameterValues(valueDef, executeDecisionActionDef);
			return executeDecisionActionDef;
		}

		#endregion

		#region Protected Properties
		public override TemplateType TemplateType
		{
			get { return TemplateType.ExecuteDecision; }
		}

		#endregion

		#region IXmlSerializable

		/// <summary>
		/// Named by the XmlSchemaProvider attribute; adds two embedded schema resources to the set
		/// and returns the qualified type name this class maps to.
		/// </summary>
		public static System.Xml.XmlQualifiedName GetXmlSchema(XmlSchemaSet xs)
        {
            xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName(@"Resources.GuidSimpleType.xsd"), null));
            xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName(@"Resources.RuleApplicationDef.xsd"), null));

            return new System.Xml.XmlQualifiedName("ExecuteDecisionTemplateDef", "http://www.ixbelix.com/XmlSchema/Schema");
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            // Returns null because the schema is supplied through GetXmlSchema instead.
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            Serialization.RuleXmlReader ruleReader = new Serialization.RuleXmlReader(reader);
            // The delegate hands the reader this existing instance to populate.
            ruleReader.Read_ExecuteDecisionTemplateDef(null, delegate() { return this; });
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            Serialization.RuleXmlWriter ruleWriter = new Serialization.RuleXmlWriter(writer);
            Serialization.RuleXmlWriter.Write_ExecuteDecisionTemplateDefContents(this, ruleWriter, true);
        }

        #endregion

        #region Private Data

        /// <summary>
        /// May contain placeholder expressions; it is parsed as one when the action is built.
        /// </summary>
        private string _targetDecisionName;
		private DefCollection<ExecuteDecisionFieldValueTemplateDef> _inputs;
		private DefCollection<ExecuteDecisionFieldValueTemplateDef> _outputs;

		#endregion
	}
}
