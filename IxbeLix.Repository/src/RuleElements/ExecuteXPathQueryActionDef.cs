using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents an action that executes an XPath query data element and assigns its result.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ExecuteXPathQueryActionDef : RuleActionDef
	{
		private NameExpressionPairDefCollection _columnMappings;
		private string _xPathQuery;
		private string _defaultReturnValue;
		private string _queryReturnAssignTo;
		private NameExpressionPairDefCollection _parameterValues;
		private bool _returnFirstRow;
		private bool _appendToTargetCollection;

		public ExecuteXPathQueryActionDef()
		{
		}

		public ExecuteXPathQueryActionDef(string name)
			: base(name)
		{
		}

		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ExecuteXPathQuery; }
		}

		public NameExpressionPairDefCollection ColumnMappings
		{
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
			// XmlSerializer's Specified pattern: mappings are written only when there is at least
			// one. Reads the field so the check does not create the collection. The empty setter
			// ignores what the serializer sets on load.
			get { return _columnMappings != null && _columnMappings.Count > 0; }
			set { }
		}		/// <summary>
		/// The name of the XPath query data element to execute.
		/// </summary>
		[ModelProperty]
		public string XPathQuery
		{
			get { return _xPathQuery; }
			set
			{
				if (_xPathQuery == value)
					return;
				_xPathQuery = value;
				OnPropertyChanged("XPathQuery");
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
		}		public NameExpressionPairDefCollection ParameterValues
		{
			get { return _parameterValues ?? (_parameterValues = new NameExpressionPairDefCollection(this)); }
			set
			{
				_parameterValues = value;
				if (_parameterValues != null)
					_parameterValues._itemParent = this;
			}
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
			// Written only when true. An absent value loads as the field default, false.
			get { return _returnFirstRow; }
			set { }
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
			// Same rule as ReturnFirstRowSpecified: only true is written.
			get { return _appendToTargetCollection; }
			set { }
		}		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { ColumnMappings, ParameterValues };
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Parameter expressions are refactored first, then column-mapping expressions, then
			// each version. Reading the collections here creates them if they are missing.
			foreach (NameExpressionPairDef parameterValue in ParameterValues)
				ChangeCalcExpressionAsNeeded(parameterValue.Expression, e);
			foreach (NameExpressionPairDef mapping in ColumnMappings)
				ChangeCalcExpressionAsNeeded(mapping.Expression, e);
			foreach (RuleElementVersion version in Versions)
				version.HandleRuleRefactor(e);
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			// Name is checked after the base checks, and errors accumulate in the list.
			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
		}
	}
}
