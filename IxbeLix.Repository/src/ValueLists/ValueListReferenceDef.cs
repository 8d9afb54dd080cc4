using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace IxbeLix.Repository.ValueLists
{
	/// <summary>
	/// A reference from a field (or a decision table column) to a value list data element, with
	/// the values passed to the list's parameters.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ValueListReferenceDef : RuleRepositoryDefBase
	{
		private string _sourceValueListName;
		private ValueListReferenceParameterDefCollection _parameters;

		public ValueListReferenceDef()
		{
		}

		public ValueListReferenceDef(string sourceValueListName)
		{
			_sourceValueListName = sourceValueListName;
		}

		/// <summary>
		/// Creates a reference to the named list, owned by the given parent (e.g. a field).
		/// </summary>
		internal ValueListReferenceDef(string sourceValueListName, IParent parent)
			: base(parent)
		{
			_sourceValueListName = sourceValueListName;
		}

		/// <summary>
		/// The name of the referenced value list.
		/// </summary>
		public string SourceValueListName
		{
			get { return _sourceValueListName; }
			set
			{
				if (_sourceValueListName == value)
					return;
				_sourceValueListName = value;
				OnPropertyChanged("SourceValueListName");
			}
		}

		public ValueListReferenceParameterDefCollection Parameters
		{
			get { return _parameters ?? (_parameters = new ValueListReferenceParameterDefCollection(this)); }
			set
			{
				_parameters = value;
				if (_parameters != null)
					_parameters._itemParent = this;
			}
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			return new RuleRepositoryDefCollection[] { Parameters };
		}

		/// <summary>
		/// Tells whether the other reference names the same list with the same parameter values.
		/// </summary>
		public bool IsEquivalent(ValueListReferenceDef other)
		{
			if (other == null || other.SourceValueListName != SourceValueListName || other.Parameters.Count != Parameters.Count)
				return false;

			for (int i = 0; i < Parameters.Count; i++)
			{
				if (Parameters[i].Name != other.Parameters[i].Name
					|| Parameters[i].Expression.FormulaText != other.Parameters[i].Expression.FormulaText)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the name to give a value list made for a field, e.g. "Order_Status_ValueList".
		/// </summary>
		public static string CreateValueListName(FieldDef fieldDef)
		{
			return fieldDef.GetFullName().Replace('.', '_') + "_ValueList";
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			var renameArgs = e as DefNameRefactorEventArgs;
			if (renameArgs != null && renameArgs.Def is ValueListDef && renameArgs.OldName == SourceValueListName)
				SourceValueListName = renameArgs.NewName;

			foreach (ValueListReferenceParameterDef parameter in Parameters)
				ChangeCalcExpressionAsNeeded(parameter.Expression, e);
		}
	}
}
