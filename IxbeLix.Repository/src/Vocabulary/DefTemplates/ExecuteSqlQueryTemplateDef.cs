/*
 * Holds the settings of a SQL query action template and turns them into an
 * ExecuteSqlQueryActionDef for each template value. The settings are the query name, the parameter
 * expressions, the return target, the column mappings and two row flags. BuildActionDef sets the
 * plain settings and then runs the two Build helpers. Those helpers fill placeholders from the
 * value's arguments. Inside a referenced context they also unwrap placeholder contexts and wrap
 * the result in the context path. The other overrides compare two templates, validate them and
 * keep the query name and expressions current during refactoring.
 */
using IxbeLix.Repository.RuleElements;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Differences;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary.DefTemplates
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteSqlQueryTemplateDef : DefTemplateBaseDef, IExecuteSqlQueryDef
	{
        /// <summary>
        /// The string fields read back as empty strings through their properties when null, so null
        /// and empty compare equal in FindModifiedDifferences and validation.
        /// </summary>
        private string _sqlQuery = null;
        private string _defaultReturnValue = null;

		private RuleElements.ExecuteSqlQueryActionParameterValueDefCollection _parameterValues = null;
        private string _queryReturnAssignTo = null;

        private NameExpressionPairDefCollection _columnMappings = null;


        /// <summary>
        /// Candidate queries for the SqlQueryDef lookup. It is excluded from XML, so it has to be
        /// set before SqlQueryDef is read, because FirstOrDefault throws on a null sequence.
        /// </summary>
        [XmlIgnore]
        public IEnumerable<SqlQueryDef> AvailableSqlQueries { get; set; }

        public string SqlQuery
        {
            get { return _sqlQuery ?? string.Empty; }
            set
            {
                // The raw field is compared, so setting an empty string on a null field still
                // counts as a change. SqlQueryDef is raised as well because it is looked up from
                // this name.
                if (_sqlQuery != value)
                {
                    _sqlQuery = value;
                    OnPropertyChanged("SqlQuery");
                    OnPropertyChanged("SqlQueryDef");
                }
            }
        }

        public string DefaultReturnValue
        {
            get { return _defaultReturnValue ?? string.Empty; }
            set
            {
                if (_defaultReturnValue != value)
                {
                    _defaultReturnValue = value;
                    OnPropertyChanged("DefaultReturnValue");
                }
            }
        }

        [XmlIgnore]
        public SqlQueryDef SqlQueryDef
        {
            // Resolves the stored name against AvailableSqlQueries and gives null when no query
            // has that exact name.
            get { return GetByNameFromDataElements(AvailableSqlQueries, this.SqlQuery) as SqlQueryDef; }
        }

		public RuleElements.ExecuteSqlQueryActionParameterValueDefCollection ParameterValues
		{
			// Created on first read with this template as its parent, so the getter never returns
			// null.
			get { return _parameterValues ?? (_parameterValues = new RuleElements.ExecuteSqlQueryActionParameterValueDefCollection(this)); }
			set
			{
				_parameterValues = value;
				// A replacement collection is re-parented to this template. Null is accepted, and
				// the next read then creates a new empty collection.
				if (_parameterValues != null) { _parameterValues._itemParent = this; }
				OnPropertyChanged("ParameterValues");
			}
		}
        
        public string QueryReturnAssignTo
		{
			get { return _queryReturnAssignTo ?? string.Empty; }
			set
			{
				if (_queryReturnAssignTo != value)
				{
					_queryReturnAssignTo = value;
					OnPropertyChanged("QueryReturnAssignTo");
				}
			}
		}

        public NameExpressionPairDefCollection ColumnMappings {
            // Created lazily like ParameterValues, with this template passed to the new
            // collection.
            get { return _columnMappings ?? (_columnMappings = new NameExpressionPairDefCollection(this)); }
            set {
                _columnMappings = value;
                OnPropertyChanged("ColumnMappings");
            }
        }

        private bool _returnFirstRow;
        public bool ReturnFirstRow {
            get { return _returnFirstRow; }
            set { _returnFirstRow = value; }
        }

        private bool _appendToTargetCollection;
        public bool AppendToTargetCollection {
            get {
                return _appendToTargetCollection;
            }
            set {
                _appendToTargetCollection = value;
            }
        }

        public DataElementDef GetByNameFromDataElements(IEnumerable<SqlQueryDef> sqlQueries, string name) {
            // String == is ordinal and case-sensitive, so "Orders" does not match "orders". The
            // first of several queries sharing a name wins, and no match gives null.
            return sqlQueries.FirstOrDefault(sqlQuery => sqlQuery.Name == name);
        }

        public override TemplateType TemplateType
		{
			get { return TemplateType.ExecuteSqlQuery; }
		}

		/// <summary>
		/// Name and Guid come from the template value; the query name, flags and column mappings
		/// come from the template itself.
		/// </summary>
		public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
		{
			RuleElements.ExecuteSqlQueryActionDef actionDef = new RuleElements.ExecuteSqlQueryActionDef {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                SqlQuery = SqlQuery,
                AppendToTargetCollection = AppendToTargetCollection,
                ReturnFirstRow = ReturnFirstRow,
                ColumnMappings = ColumnMappings
            };

            // Parameters and the return target are built after the initializer because each needs
            // placeholder filling and context handling against this particular value.
            BuildParameterValues(valueDef, actionDef);
            BuildQueryReturnAssignToValue(valueDef, actionDef);

			return actionDef;
        }

        private void BuildParameterValues(TemplateValueDef valueDef, RuleElements.ExecuteSqlQueryActionDef actionDef)
        {
            string contextPath;
            // Inside a referenced context each expression has its placeholder contexts unwrapped
            // and is then wrapped whole in contextPath; otherwise the filled text is used as it
            // is. Each parameter's name, type and direction are carried over unchanged.
            if (valueDef.IsInReferencedContext(out contextPath))
            {
                foreach (var pv in ParameterValues)
                {
                    // A new expression is built per parameter from the template text, so the
                    // template's ArgExpression stays as it was for the next value.
                    var expField = new PlaceholderExpression(pv.ArgExpression);
                    expField.FillFromArguments(valueDef.PlaceholderValues);
                    UnwrapPlaceholderContexts(expField);

                    actionDef.ParameterValues.Add(new RuleElements.ExecuteSqlQueryActionParameterValueDef(pv.ArgName, WrapContext(contextPath, expField.ToString()), pv.ParamType, pv.ParameterDirection));
                }
            }
            else
            {
                foreach (var pv in ParameterValues)
                {
                    var expField = new PlaceholderExpression(pv.ArgExpression);
                    expField.FillFromArguments(valueDef.PlaceholderValues);

                    actionDef.ParameterValues.Add(new RuleElements.ExecuteSqlQueryActionParameterValueDef(pv.ArgName, expField.ToString(), pv.ParamType, pv.ParameterDirection));
                }
            }
        }

        private void BuildQueryReturnAssignToValue(TemplateValueDef valueDef, RuleElements.ExecuteSqlQueryActionDef actionDef)
        {
            string contextPath;
            // Same two paths as BuildParameterValues, applied to the single QueryReturnAssignTo
            // expression.
            if (valueDef.IsInReferencedContext(out contextPath))
            {
                var expField = new PlaceholderExpression(QueryReturnAssignTo);
                expField.FillFromArguments(valueDef.PlaceholderValues);
                UnwrapPlaceholderContexts(expField);

                actionDef.QueryReturnAssignTo = WrapContext(contextPath, expField.ToString());
            }
            else
            {
                var expField = new PlaceholderExpression(QueryReturnAssignTo);
                expField.FillFromArguments(valueDef.PlaceholderValues);

                actionDef.QueryReturnAssignTo = expField.ToString();
            }
        }

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			// Base differences are kept, then each scalar setting is compared and, when changed,
			// reported with its old and new text.
			bool differencesFound = base.FindModifiedDifferences(editedDef, messages);

			// The cast requires editedDef to be this type; any other type throws
			// InvalidCastException.
			ExecuteSqlQueryTemplateDef edited = (ExecuteSqlQueryTemplateDef)editedDef;

			if (SqlQuery != edited.SqlQuery)
			{
				AddStandardChangeMessage(messages, "SqlQuery", SqlQuery, edited.SqlQuery);
				differencesFound = true;
			}
			if (DefaultReturnValue != edited.DefaultReturnValue)
			{
				AddStandardChangeMessage(messages, "DefaultReturnValue", DefaultReturnValue, edited.DefaultReturnValue);
				differencesFound = true;
			}
			if (QueryReturnAssignTo != edited.QueryReturnAssignTo)
			{
				AddStandardChangeMessage(messages, "QueryReturnAssignTo", QueryReturnAssignTo, edited.QueryReturnAssignTo);
				differencesFound = true;
            }
            // Boolean flags are reported as their ToString text, for example "False" to "True".
            if (this.ReturnFirstRow != edited.ReturnFirstRow)
            {
                AddStandardChangeMessage(messages, "ReturnFirstRow", this.ReturnFirstRow.ToString(), edited.ReturnFirstRow.ToString());
                differencesFound = true;
            }
            if (this.AppendToTargetCollection != edited.AppendToTargetCollection) {
                AddStandardChangeMessage(messages, "AppendToTargetCollection", this.AppendToTargetCollection.ToString(), edited.AppendToTargetCollection.ToString());
                differencesFound = true;
            }

            // Items are paired by position up to the shorter list; a change in the number of
            // parameters is reported as a change of count.
            if (ParameterValues.Count != edited.ParameterValues.Count)
            {
                AddStandardChangeMessage(messages, "ParameterValues count", ParameterValues.Count.ToString(), edited.ParameterValues.Count.ToString());
                differencesFound = true;
            }
            // Example: with 3 parameters here and 2 in the edited template, the count message
            // reads "3" to "2", and then items 0 and 1 are compared. The third item is covered
            // only by the count message.
            for (int i = 0; i < Math.Min(ParameterValues.Count, edited.ParameterValues.Count); i++)
			{
                RuleElements.ExecuteSqlQueryActionParameterValueDef thisPV = ParameterValues[i];
                RuleElements.ExecuteSqlQueryActionParameterValueDef editedPV = edited.ParameterValues[i];
				thisPV.FindDifferences(editedPV, messages);
			}

            // ColumnMappings
            if (ColumnMappings.Count != edited.ColumnMappings.Count) {
                AddStandardChangeMessage(messages, "ColumnMappings count", ColumnMappings.Count.ToString(), edited.ColumnMappings.Count.ToString());
                differencesFound = true;
            }
            // Column mappings use the same count-then-position scheme, so swapping two mappings
            // shows up as changes at both positions.
            for (int i = 0; i < Math.Min(ColumnMappings.Count, edited.ColumnMappings.Count); i++) {
                NameExpressionPairDef thisMapping = ColumnMappings[i];
                NameExpressionPairDef editedMapping = edited.ColumnMappings[i];
                thisMapping.FindDifferences(editedMapping, messages);
            }

            return differencesFound;
        }

		protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
		{
			base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

			// Only the presence of a query name is checked here, not whether it matches a known
			// query.
			if (string.IsNullOrEmpty(SqlQuery))
			{
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "SQL Query is required."));
			}

			foreach (ExecuteSqlQueryActionParameterValueDef pv in ParameterValues)
            {
                // Whitespace-only expressions count as missing and are reported by parameter name;
                // a non-blank one has its placeholder usages validated.
                if (string.IsNullOrWhiteSpace(pv.ArgExpression))
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, string.Format("{0} parameter requires expression.", pv.Name)));
                else
                    ValidatePlaceholderUsages("parameter values", new PlaceholderExpression(pv.ArgExpression), false, errors);
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // A rename whose old name equals SqlQuery points the template at the new name. The
            // cast relies on DefRenaming events carrying DefNameRefactorEventArgs.
            if (e.RefactorType == RuleRefactorType.DefRenaming)
            {
                var de = (DefNameRefactorEventArgs)e;
                if (SqlQuery == de.OldName)
                {
                    SqlQuery = de.NewName;
                }
            }

            // PruneSyntax clears the return target and every parameter formula. Any other refactor
            // type, renames included, reparses each expression and rewrites it only when
            // TryChangeExpression reports a change. The text is rebuilt with the event's culture
            // state.
            if (e.RefactorType == RuleRefactorType.PruneSyntax)
            {
                QueryReturnAssignTo = string.Empty;
            }
            else
            {
                var expQueryReturnAssignTo = new Expression(QueryReturnAssignTo, false);
                if (TryChangeExpression(expQueryReturnAssignTo, e))
                {
                    var sb = new StringBuilder(100);
                    expQueryReturnAssignTo.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
                    QueryReturnAssignTo = sb.ToString();
                }
            }

            // Parameters are refactored through ArgValue.FormulaText, with the same
            // prune-or-rewrite choice as the return target.
            foreach (var pv in ParameterValues)
			{
                if (e.RefactorType == RuleRefactorType.PruneSyntax)
                {
                    pv.ArgValue.FormulaText = string.Empty;
                }
                else
                {
                    var expSql = new Expression(pv.ArgValue.FormulaText, false);
                    if (TryChangeExpression(expSql, e))
                    {
                        var sb = new StringBuilder(100);
                        expSql.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
                        pv.ArgValue.FormulaText = sb.ToString();
                    }
                }
            }
        }

    }
}
