using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that executes a SQL query data element and assigns its result.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteSqlQueryActionDef : RuleActionDef, IExecuteSqlQueryDef
	{
		private NameExpressionPairDefCollection _columnMappings;
		private NameExpressionPairDefCollection _outputParameterColumnMappings;
		private string _sqlQuery;
		private string _defaultReturnValue;
		private string _queryReturnAssignTo;
		private ExecuteSqlQueryActionParameterValueDefCollection _parameterValues;
		private bool _appendToTargetCollection;
		private bool _returnFirstRow;

		public ExecuteSqlQueryActionDef()
		{
		}

		public ExecuteSqlQueryActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteSqlQuery; }
		}

		public NameExpressionPairDefCollection ColumnMappings
		{
			// Created on first read with this action as parent; a null assignment is replaced by
			// an empty collection on the next read.
			get { return _columnMappings ?? (_columnMappings = new NameExpressionPairDefCollection(this)); }
			set
			{
				_columnMappings = value;
				if (_columnMappings != null)
					_columnMappings._itemParent = this;
			}
		}		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ColumnMappingsSpecified
		{
			// XmlSerializer writes ColumnMappings only when this is true, so an empty collection
			// is left out. It reads the field, not the property, so checking it never creates the
			// collection. The setter ignores its value because the flag is derived.
			get { return _columnMappings != null && _columnMappings.Count > 0; }
			set { }
		}		public NameExpressionPairDefCollection OutputParameterColumnMappings
		{
			get { return _outputParameterColumnMappings ?? (_outputParameterColumnMappings = new NameExpressionPairDefCollection(this)); }
			set
			{
				_outputParameterColumnMappings = value;
				if (_outputParameterColumnMappings != null)
					_outputParameterColumnMappings._itemParent = this;
			}
		}		/// <summary>
		/// The name of the SQL query data element to execute.
		/// </summary>
		[ModelProperty]
		public string SqlQuery
		{
			get { return _sqlQuery; }
			set
			{
				// String equality is ordinal, so only a real change raises the notification.
				if (_sqlQuery == value)
					return;
				_sqlQuery = value;
				OnPropertyChanged("SqlQuery");
			}
		}		[ModelProperty]
		public string DefaultReturnValue
		{
			get { return _defaultReturnValue; }
			set
			{
				if (_defaultReturnValue == value)
					return;
				_defaultReturnValue = value;
				OnPropertyChanged("DefaultReturnValue");
			}
		}		[ModelProperty]
		public string QueryReturnAssignTo
		{
			get { return _queryReturnAssignTo; }
			set
			{
				if (_queryReturnAssignTo == value)
					return;
				_queryReturnAssignTo = value;
				OnPropertyChanged("QueryReturnAssignTo");
			}
		}		public ExecuteSqlQueryActionParameterValueDefCollection ParameterValues
		{
			get { return _parameterValues ?? (_parameterValues = new ExecuteSqlQueryActionParameterValueDefCollection(this)); }
			set
			{
				_parameterValues = value;
				if (_parameterValues != null)
					_parameterValues._itemParent = this;
			}
		}		[ModelProperty]
		public bool AppendToTargetCollection
		{
			get { return _appendToTargetCollection; }
			set
			{
				if (_appendToTargetCollection == value)
					return;
				_appendToTargetCollection = value;
				OnPropertyChanged("AppendToTargetCollection");
			}
		}		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool AppendToTargetCollectionSpecified
		{
			// The element is written only when true; false is the default, so leaving it out still
			// reads back as false.
			get { return _appendToTargetCollection; }
			set { }
		}		[ModelProperty]
		public bool ReturnFirstRow
		{
			get { return _returnFirstRow; }
			set
			{
				if (_returnFirstRow == value)
					return;
				_returnFirstRow = value;
				OnPropertyChanged("ReturnFirstRow");
			}
		}		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public bool ReturnFirstRowSpecified
		{
			// Written only when true, as with AppendToTargetCollectionSpecified; the setter
			// ignores what the serializer passes in.
			get { return _returnFirstRow; }
			set { }
		}		/// <summary>
		/// Gets the SQL query data element named by <see cref="SqlQuery"/>, or null.
		/// </summary>
		[XmlIgnore]
		public SqlQueryDef SqlQueryDef
		{
			// Null when this action belongs to no rule app, when no data element has this name, or
			// when that element is not a SQL query.
			get { return ThisRuleApp?.DataElementsRoot.FindDataElement(SqlQuery) as SqlQueryDef; }
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { ColumnMappings, OutputParameterColumnMappings, ParameterValues };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Only calc expressions in parameter values and both mapping collections are
			// refactored, then each version; the plain string properties are left as they are.
			foreach (ExecuteSqlQueryActionParameterValueDef parameterValue in ParameterValues)
				ChangeCalcExpressionAsNeeded(parameterValue.ArgValue, e);
			foreach (NameExpressionPairDef mapping in ColumnMappings)
				ChangeCalcExpressionAsNeeded(mapping.Expression, e);
			foreach (NameExpressionPairDef mapping in OutputParameterColumnMappings)
				ChangeCalcExpressionAsNeeded(mapping.Expression, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			// Base validation runs first, then the name check adds its errors to the same list.
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}
	}
}
