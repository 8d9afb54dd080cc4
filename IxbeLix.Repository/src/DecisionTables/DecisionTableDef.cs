/*
 * Holds a decision table definition: condition dimensions, action dimensions and the decision rows
 * that pair condition values with action values. For compiling, the rows are turned into an
 * ordinary rule tree. An exclusive rule is built when ExitOnFirstTrue is set, otherwise a simple
 * rule whose sub-rules are all the rows. Helpers build every combination of condition values to
 * find or add missing rows, report duplicate rows, and sort rows by the fields in SortOrder. They
 * also rewrite stored expressions when the schema is refactored. A small Literals class supplies
 * the token keys and display texts used for condition and action cells.
 */
using System;
using System.Globalization;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Utilities;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.DecisionTables
{
	/// <summary>
	/// Defines a table of potential conditions and actions.
	/// </summary>
	///<inheritdoc cref="RuleElementDef"/>
	[Serializable()]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DecisionTableDef : RuleElementDef, IContainsContextVersionSettings
	{
		/// <summary>
		/// Constructs a DecisionTableDef.
		/// </summary>
		public DecisionTableDef()
			: base()
		{
			// Each collection is assigned through its property setter rather than the field, so it
			// receives its DecisionTable back-reference from the start.
			Conditions = new ConditionDimensionDefCollection();
			Actions = new ActionDimensionDefCollection();
			Decisions = new DecisionDefCollection();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			get { return true; }
		}

		public override RuleElementType RuleElementType
		{
			get { return RuleElementType.DecisionTable; }
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Decision Table"; }
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			// Maps each version name to "false" after it is first seen and to "true" once a
			// duplicate error has been reported. This way each duplicated name yields one error,
			// however many times it repeats.
			Dictionary<string, string> versionNames = new Dictionary<string, string>();

			//confirm no duplicate version names and valid version names.
			foreach (RuleElementVersion version in Versions) {
				string nameIsDuplicated;
				if (!versionNames.TryGetValue(version.Name, out nameIsDuplicated)) {
					versionNames.Add(version.Name, "false");
				} else if (Convert.ToBoolean(nameIsDuplicated) == false) {
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Duplicate version name '" + version.Name + "' on 2 or more RuleVersions."));
					versionNames[version.Name] = "true";
				}
				string validationMessage = RuleAppValidation.ValidateName(version.Name, true);
				if (validationMessage != null) {
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, validationMessage + " .Details: " + "Invalid version name: " + version.Name));
				}
			}

		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				// The collection is looked up on the parent, so reading this before SetParent
				// throws instead of returning null.
				if (Parent == null) throw new Common.Exceptions.RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof(RuleElementDef));
			}
		}

		// Converts the decision table to an exclusive rule def with one condition per decision
		private ExclusiveRuleDef ConvertToExclusiveRuleDefPrivate()
		{
			// The compiled rule reuses this table's Guid and is given the table's parent, so it
			// sits in the same place in the tree as the table itself.
			ExclusiveRuleDef rule = new ExclusiveRuleDef();
			rule.Guid = this.Guid;
			rule.Name = "DecisionTable";

			// Rows are numbered from 1 in the order of Decisions, so the first decision becomes
			// Row1 and the third Row3.
			int ruleNumber = 0;
			foreach (DecisionDef decision in this.Decisions)
			{
				ruleNumber++;
				RuleElementDef newRule = decision.CreateRepositoryRule();
				newRule.Name = "Row" + ruleNumber.ToString();
				rule.Conditions.Add(newRule);
			}
			rule.SetParent(this.Parent);
			return rule;
		}

		private SimpleRuleDef ConvertToSimpleRuleDef()
		{
			// A rule whose condition is the literal "true" always runs its body, so every row is
			// added as a sub-rule and evaluated in turn.
			SimpleRuleDef rule = new SimpleRuleDef("true");
			rule.Guid = this.Guid;
			rule.Name = "DecisionTable";

			int ruleNumber = 0;
			foreach (DecisionDef decision in this.Decisions)
			{
				ruleNumber++;
				RuleElementDef newRule = decision.CreateRepositoryRule();
				newRule.Name = "Row" + ruleNumber.ToString();
				rule.SubRules.Add(newRule);
			}
			rule.SetParent(this.Parent);
			return rule;
		}
		
		public RuleElementDef GenerateCompilerDefinition()
		{
			// ExitOnFirstTrue defaults to true, so by default the table compiles to an exclusive
			// rule with one condition per row.
			return ExitOnFirstTrue ? ConvertToExclusiveRuleDefPrivate() : ConvertToSimpleRuleDef();
		}

		private ConditionDimensionDefCollection _conditions;
		private ActionDimensionDefCollection _actions;
		private DecisionDefCollection _decisions;

		[ModelProperty]
		public ConditionDimensionDefCollection Conditions
		{
			get { return _conditions; }
			set { _conditions = value; _conditions.DecisionTable = this; }
		}

		[ModelProperty]
		public ActionDimensionDefCollection Actions
		{
			get { return _actions; }
			set { _actions = value; _actions.DecisionTable = this; }
		}

		[ModelProperty]
		public DecisionDefCollection Decisions
		{
			get { return _decisions; }
			set { _decisions = value; _decisions.DecisionTable = this; }
		}

		/// <summary>
		/// Kept as a named constant so the Specified property below can compare against the same
		/// default.
		/// </summary>
		private const bool ExhaustiveDefault = false; //_exhaustive default
		private bool _exhaustive = ExhaustiveDefault;
		[ModelProperty]
		public bool Exhaustive
		{
			get { return _exhaustive; }
			set
			{
				_exhaustive = value;
			}
		}
		/// <summary>
		/// By the XmlSerializer convention, a bool property named after a member plus "Specified"
		/// decides whether that member is written. Here Exhaustive is written only when it differs
		/// from false. The empty setter makes deserialization leave the field alone.
		/// </summary>
		[XmlIgnore][EditorBrowsable(EditorBrowsableState.Never)] // Used for custom XML serialization policy, do not use.
		public bool ExhaustiveSpecified
		{
			get { return _exhaustive != ExhaustiveDefault; }
			set { }
		}

		private const bool ExitOnFirstTrueDefault = true; //_exitOnFirstTrue default
		private bool _exitOnFirstTrue = ExitOnFirstTrueDefault;
		[ModelProperty]
		public bool ExitOnFirstTrue
		{
			get { return _exitOnFirstTrue; }
			set { _exitOnFirstTrue = value; }
		}

		[XmlIgnore][EditorBrowsable(EditorBrowsableState.Never)] // Used for custom XML serialization policy, do not use.
		public bool ExitOnFirstTrueSpecified
		{
			// ExitOnFirstTrue is written to XML only when false, because true is the default
			// restored by the field initializer on load.
			get { return _exitOnFirstTrue != ExitOnFirstTrueDefault; }
			set { }
		}

		public void GenerateExhaustiveSet()
		{
			GenerateExhaustiveSet(false);
		}

		public void GenerateExhaustiveSet(bool includeNullCondition)
		{
			// Missing rows are appended after the existing decisions in the order they were
			// generated. No sorting is applied.
			DecisionDefCollection missingDecisions = GenerateMissingDecisions(includeNullCondition);
			foreach (DecisionDef decision in missingDecisions)
				Decisions.Add(decision);
		}

		public DecisionDefCollection GenerateDuplicateDecisions()
		{
			DecisionDefCollection duplicates = new DecisionDefCollection();
			// A row is added when it duplicates another row that is not already collected. For a
			// duplicate pair A then B, A is added while visiting A. When B is visited, A is
			// skipped because it is already in the result, so B is not added.
			foreach (DecisionDef decision in Decisions)
			{
				if (duplicates.Contains(decision))
					continue;
				for (int ix = 0; ix < Decisions.Count; ix++)
				{
					// Compares references, so a row is never matched against itself.
					if (Decisions[ix] == decision)
						continue;
					if (duplicates.Contains(Decisions[ix]))
						continue;
					if (decision.IsDuplicate(Decisions[ix]))
						duplicates.Add(decision);
				}
			}

			return duplicates;
		}

		public DecisionDefCollection GenerateMissingDecisions()
		{
			return GenerateMissingDecisions(false);
		}

		public DecisionDefCollection GenerateMissingDecisions(bool includeNullCondition)
		{
			DecisionDefCollection missingDecisions = new DecisionDefCollection();

			// Each entry is a Guid array holding one value ID per non-empty condition dimension,
			// and together the entries form every combination.
			List<object> guidRows = GenerateGuidTable(includeNullCondition);
			foreach (Guid[] guidRow in guidRows)
			{
				if (!Decisions.ContainsDecision(guidRow))
				{
					DecisionDef decision = new DecisionDef();
					for (int ix = 0; ix < guidRow.Length; ix++)
					{
						// Each value ID is placed on the first condition dimension whose values
						// contain it. An ID that no dimension contains, such as the null-condition
						// entry, adds no node for that column.
						foreach (ConditionDimensionDef cd in Conditions)
						{
							if (cd.ConditionValues.Contains(guidRow[ix]))
							{
								decision.ConditionNodes.Add(new ConditionNodeDef(cd.DimensionID, guidRow[ix]));
								break;
							}
						}
					}
					missingDecisions.Add(decision);
				}
			}

			return missingDecisions;
		}

		/// <summary>
		/// Builds the list of value IDs for each condition dimension and hands it to GenerateRows,
		/// which forms their cartesian product.
		/// </summary>
		private List<object> GenerateGuidTable(bool includeNullCondition)
		{
			List<object> guidRows = new List<object>();
			List<object> conditionValueList;

			List<object> conditionValues = new List<object>();
			foreach (ConditionDimensionDef conditionDimension in Conditions)
			{
				conditionValueList = new List<object>();
				
				//Load condition column with cell values.
				foreach (ConditionValueDef conditionValue in conditionDimension.ConditionValues)
					conditionValueList.Add(conditionValue.ValueID);
				//Add null condition condition for configured column.
				if (includeNullCondition && conditionDimension.AllowNullValues)
					conditionValueList.Add(Guid.Empty);

				// Dimensions with no values are left out entirely, so rows only have positions for
				// dimensions that contribute values. If no dimension has values, the result is
				// empty.
				if (conditionValueList.Count > 0)
					conditionValues.Add(conditionValueList);
			}

			Guid[] guidRow = new Guid[conditionValues.Count];
			if (conditionValues.Count > 0)
				GenerateRows(guidRow, conditionValues, guidRows, 0, conditionValues.Count - 1);

			return guidRows;
		}

		/// <summary>
		/// Recursively fills position currentPosition of holder with each value of that column. At
		/// the last position (rowLength) it stores a copy of the full row. Example: columns {a,b}
		/// and {x,y,z} yield ax, ay, az, bx, by, bz.
		/// </summary>
		private static void GenerateRows(Guid[] holder, IList collections, IList guidRows, int currentPosition, int rowLength)
		{
			List<object> thisColumn = ((List<object>)collections[currentPosition]);

			for (int collectionCounter = 0; collectionCounter < thisColumn.Count; collectionCounter++)
			{
				holder[currentPosition] = (Guid)thisColumn[collectionCounter];
				if (currentPosition < rowLength)
					GenerateRows(holder, collections, guidRows, currentPosition + 1, rowLength);
				else
				{
					// The holder array is reused by every recursive call, so each finished row
					// must be copied before the next value overwrites it.
					Guid[] saver = new Guid[rowLength + 1];
					for (int saveCounter = 0; saveCounter < holder.Length; saveCounter++)
					{
						saver[saveCounter] = holder[saveCounter];
					}
					guidRows.Add(saver);
				}
			}
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// Refactor Conditions
			for (int idx = 0; idx < Conditions.Count; idx++)
			{
				ConditionDimensionDef cdef = Conditions[idx];

				// PruneSyntax
				if (e.RefactorType == RuleRefactorType.PruneSyntax)
					cdef.TargetExpression = String.Empty;
				// Rename of a DomainModel node
				else
				{
					// Refactor TargetExpression
					Expression expr = new Expression(cdef.TargetExpression, false);
					if (this.TryChangeExpression(expr, e))
					{
						StringBuilder sb = new StringBuilder(100);
						expr.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
						cdef.TargetExpression = sb.ToString();
					}

					// Refactor ValueList references
					if (e.RefactorType == RuleRefactorType.DefRenaming && cdef.ValueList != null)
					{
						// The cast is valid only because the DefRenaming refactor type is raised
						// with DefNameRefactorEventArgs.
						DefNameRefactorEventArgs dnre = (DefNameRefactorEventArgs)e;
	
						if (dnre.OldName == cdef.ValueList.SourceValueListName)
							cdef.ValueList.SourceValueListName = dnre.NewName;
					}

				}

				// Refactor ConditionValues
				for (int vdx = 0; vdx < cdef.ConditionValues.Count; vdx++)
				{
					ConditionValueDef vdef = cdef.ConditionValues[vdx];
					// Cells of a condition backed by a value list hold list references, not
					// expressions, so only free-form cells are rewritten.
					if (vdef != null && cdef.ValueList == null)
					{
						// PruneSyntax
						if (e.RefactorType == RuleRefactorType.PruneSyntax)
							vdef.Tokens["Value"] = String.Empty;
						// Rename of a DomainModel node
						else
						{
							// Refactor ConditionValueDef.Value
							Expression expr = new Expression(GetExpressionStringFromInvariantCulture(vdef.Tokens["Value"]), false);
							if (this.TryChangeExpression(expr, e))
							{
								StringBuilder sb = new StringBuilder(100);
								expr.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
								vdef.Tokens["Value"] = SetExpressionStringToInvariantCulture(sb.ToString());
							}
						}
					}
				}
			}

			// Refactor Actions
			for (int aidx = 0; aidx < Actions.Count; aidx++)
			{
				ActionDimensionDef adef = Actions[aidx];

				// PruneSyntax
				if (!adef.UseLanguageRules)
				{
					if (e.RefactorType == RuleRefactorType.PruneSyntax)
						adef.FieldName = String.Empty;
					else // Rename of a DomainModel node
					{
						// Refactor FieldName
						Expression expr = new Expression(adef.FieldName, false);
						if (this.TryChangeExpression(expr, e))
						{
							StringBuilder sb = new StringBuilder(100);
							expr.RootNode.BuildNodeExpression(ref sb, ref e.CultureState);
							adef.FieldName = sb.ToString();
						}
					}
				}
				
				// Refactor ActionValues
				foreach(ActionValueDef vdef in adef.ActionValues)
				{
					if (vdef.RuleElement == null)
					{
						// Plain cell values are parsed as a token-format calc only when the action
						// neither uses language rules nor draws from a value list.
						if (!adef.UseLanguageRules && adef.ValueList == null)
						{
							CalcDef calc = new CalcDef(GetExpressionStringFromInvariantCulture(vdef.Tokens[Literals.Value]), FormulaParseFormat.Token);
							if (ChangeCalcExpressionAsNeeded(calc, e))
								vdef.Tokens[Literals.Value] = SetExpressionStringToInvariantCulture(calc.FormulaText);
						}
					}
					else
					{
						// A nested rule element is parented to this table only while it is
						// refactored, so name lookups resolve through the table. The finally block
						// detaches it again even if the refactor throws.
						try
						{
							vdef.RuleElement.SetParent(null);
							vdef.RuleElement.SetParent(this);
							vdef.RuleElement.HandleRuleRefactor(e);
						}
						finally
						{
							vdef.RuleElement.SetParent(null);
						}
					}
				}
			}

			// Refactor RuleElement
			foreach (RuleElementVersion version in Versions)
			{
				// Version rule elements are attached to the table's parent instead of the table,
				// and are detached afterwards in the same way.
				try
                {
                    version.RuleElement.SetParent(null);
                    version.RuleElement.SetParent(this.Parent);
                    version.HandleRuleRefactor(e);
                }
				finally
                {
                    version.RuleElement.SetParent(null);
                }
			}
		}

		private bool _hasContextVersionSettings = false;
		///<inheritdoc cref="IContainsContextVersionSettings.HasContextVersionSettings"/>
		public bool HasContextVersionSettings 
		{ 
			get { return _hasContextVersionSettings;}
			set { _hasContextVersionSettings = value; } 
		}

		private string _versionEffectiveDateFieldName;
		///<inheritdoc cref="IContainsContextVersionSettings.VersionEffectiveDateFieldName"/>
		public string VersionEffectiveDateFieldName 
		{ 
			get 
			{  
				// An unset or empty name falls back to the expression "Today()". Stored text is
				// kept in invariant culture and converted on read.
				return !String.IsNullOrEmpty(_versionEffectiveDateFieldName) ?
					RuleRepositoryDefBase.GetStringFromInvariantCulture(_versionEffectiveDateFieldName) :
					"Today()";
			}
			set { _versionEffectiveDateFieldName = RuleRepositoryDefBase.SetStringToInvariantCulture(value); } 
		}
		///<inheritdoc cref="IContainsContextVersionSettings.VersionEffectiveDateFieldNameSpecified"/>
		[XmlIgnore][EditorBrowsable(EditorBrowsableState.Never)] // Used for custom XML serialization policy, do not use.
		public bool VersionEffectiveDateFieldNameSpecified 
		{ 
			// Setting the value explicitly to "Today()" also counts as not specified, so it is
			// left out of the XML just like the default.
			get { return VersionEffectiveDateFieldName != "Today()"; } 
		}

		private string _versionCreatedDateFieldName;
		///<inheritdoc cref="IContainsContextVersionSettings.VersionCreatedDateFieldName"/>
		public string VersionCreatedDateFieldName
		{
			get
			{
				return !String.IsNullOrEmpty(_versionCreatedDateFieldName) ? 
					RuleRepositoryDefBase.GetStringFromInvariantCulture(_versionCreatedDateFieldName) : 
					"Today()";
			}
			set { _versionCreatedDateFieldName = RuleRepositoryDefBase.SetStringToInvariantCulture(value); } 
		}

		///<inheritdoc cref="IContainsContextVersionSettings.VersionCreatedDateFieldNameSpecified"/>
		[XmlIgnore][EditorBrowsable(EditorBrowsableState.Never)] // Used for custom XML serialization policy, do not use.
		public bool VersionCreatedDateFieldNameSpecified 
		{ 
			get { return VersionCreatedDateFieldName != "Today()"; } 
		}

		private NameSortOrderDefCollection _sortOrder;

		public NameSortOrderDefCollection SortOrder
		{
			get
			{
				// Created on first read, so callers never see null. SortOrderSpecified checks the
				// field directly to avoid creating an empty collection during serialization.
				if (_sortOrder == null)
					_sortOrder = new NameSortOrderDefCollection(this);
				return _sortOrder;
			}
			set { _sortOrder = value; }
		}

		[XmlIgnore][EditorBrowsable(EditorBrowsableState.Never)] // Used for custom XML serialization policy, do not use.
		public bool SortOrderSpecified
		{
			get { return (_sortOrder != null && _sortOrder.Count > 0); }
			set { }
		}

		/// <summary>
		/// Sorts the whole table by the first SortOrder entry that names a condition or an action.
		/// Each later entry is then applied within groups of rows that share a value in the
		/// previous field.
		/// </summary>
		public void SortDecisions()
		{
			int decisionCount = Decisions.Count - 1;
			Guid dimensionId = Guid.Empty;
			int sortIdx = 0;
			bool isCondition = false;

			if (SortOrder.Count == 0 || Decisions.Count == 0) return;

			// Entries naming no condition or action are skipped. The loop ends as soon as one
			// entry resolves, because dimensionId is then no longer empty.
			while (dimensionId == Guid.Empty && sortIdx < SortOrder.Count)
			{
				// A condition name is checked before an action name, so a condition wins when both
				// share the name.
				int index = Conditions.IndexOf(SortOrder[sortIdx].Name);
				if (index != -1)
				{
					dimensionId = Conditions[index].DimensionID;
					isCondition = true;
				}
				else {
					index = Actions.IndexOf(SortOrder[sortIdx].Name);
					if (index != -1)
					{
						dimensionId = Actions[index].DimensionID;
						isCondition = false;
					}
				}

				if (dimensionId != Guid.Empty)
				{
					switch (SortOrder[sortIdx].SortOrder)
					{
						case IxbeLix.Repository.SortOrder.ByIndex:
							QuickSortByIndex(0, decisionCount, dimensionId, isCondition);
							break;
						case IxbeLix.Repository.SortOrder.Ascending:
							QuickSortByDisplayName(0, decisionCount, dimensionId, isCondition, true);
							break;
						case IxbeLix.Repository.SortOrder.Descending:
							QuickSortByDisplayName(0, decisionCount, dimensionId, isCondition, false);
							break;
					}

					if (sortIdx + 1 < SortOrder.Count)
						SortRemaingFields(sortIdx + 1, 0, Decisions.Count - 1, dimensionId, isCondition);
				}

				sortIdx++;
			}
		}

		/// <summary>
		/// Applies the SortOrder entry at sortIndex to each group of rows in left..maxRight that
		/// share a value for the previously sorted field, then recurses into each group with the
		/// next entry. Entries that resolve to no dimension are skipped while keeping the same
		/// range and grouping field.
		/// </summary>
		private void SortRemaingFields(int sortIndex, int left, int maxRight, Guid lastDimensionId, bool lastIsCondition)
		{
			Guid dimensionId = Guid.Empty;
			bool isCondition = false;
			int index = Conditions.IndexOf(SortOrder[sortIndex].Name);
			SortOrder sortOrder = SortOrder[sortIndex].SortOrder;
			if (index != -1)
			{
				dimensionId = Conditions[index].DimensionID;
				isCondition = true;
			}
			else
			{
				index = Actions.IndexOf(SortOrder[sortIndex].Name);
				if (index != -1)
					dimensionId = Actions[index].DimensionID;
			}
			sortIndex++;

			if (dimensionId == Guid.Empty)
			{
				if (sortIndex < SortOrder.Count)
					SortRemaingFields(sortIndex, left, maxRight, lastDimensionId, lastIsCondition);
			}
			else
			{
				// Example: rows already sorted by Region as East, East, West give groups 0..1 and
				// 2..2. The loop stops at left 2 because a one-row group needs no sorting.
				while (left < maxRight)
				{
					int right = FindEndOfGroupIndex(left, maxRight, lastDimensionId, lastIsCondition);

					switch (sortOrder)
					{
						case IxbeLix.Repository.SortOrder.ByIndex:
							QuickSortByIndex(left, right, dimensionId, isCondition);
							break;
						case IxbeLix.Repository.SortOrder.Ascending:
							QuickSortByDisplayName(left, right, dimensionId, isCondition, true);
							break;
						case IxbeLix.Repository.SortOrder.Descending:
							QuickSortByDisplayName(left, right, dimensionId, isCondition, false);
							break;
					}

					if (sortIndex < SortOrder.Count)
						SortRemaingFields(sortIndex, left, right, dimensionId, isCondition);

					left = right + 1;
				}
			}
		}

		/// <summary>
		/// Quicksort over Decisions[left..right] using the leftmost row as pivot, moving rows into
		/// the hole left by the pivot from alternating ends. It compares display names with
		/// string.Compare, which is culture-sensitive and orders null before any string. Rows
		/// without a node for the dimension therefore sort first when ascending.
		/// </summary>
		private void QuickSortByDisplayName(int left, int right, Guid dimensionId, bool isCondition, bool ascending)
		{
			int oldLeft = left;
			int oldRight = right;

			DecisionDef pivotPoint = Decisions[left];
			String pivotDisplayName = this.GetRowDisplayName(left, dimensionId, isCondition);
			while (left < right)
			{
				if (ascending)
				{
					// Descending order simply reverses the comparisons, so rows equal to the pivot
					// stay on the pivot's side in both directions.
					while (string.Compare(GetRowDisplayName(right, dimensionId, isCondition), pivotDisplayName) >= 0 && left < right)
						right--;
				}
				else
				{
					while (string.Compare(GetRowDisplayName(right, dimensionId, isCondition), pivotDisplayName) <= 0 && left < right)
						right--;
				}

				if (left != right)
				{
					Decisions[left] = Decisions[right];
					left++;
				}

				if (ascending)
				{
					while (string.Compare(GetRowDisplayName(left, dimensionId, isCondition), pivotDisplayName) <= 0 && left < right)
						left++;
				}
				else
				{
					while (string.Compare(GetRowDisplayName(left, dimensionId, isCondition), pivotDisplayName) >= 0 && left < right)
						left++;
				}

				if (left != right)
				{
					Decisions[right] = Decisions[left];
					right--;
				}
			}

			// The pivot row is written into the final hole, and the two sides are then sorted
			// recursively using the saved bounds.
			Decisions[left] = pivotPoint;
			int pivot = left;
			left = oldLeft;
			right = oldRight;

			if (left < pivot)
				QuickSortByDisplayName(left, pivot - 1, dimensionId, isCondition, ascending);
			if (right > pivot)
				QuickSortByDisplayName(pivot + 1, right, dimensionId, isCondition, ascending);
		}

		/// <summary>
		/// Same partition scheme as QuickSortByDisplayName, but it orders rows by the position of
		/// their value in the dimension's value list. A row missing the node gets -1 and sorts
		/// first.
		/// </summary>
		private void QuickSortByIndex(int left, int right, Guid dimensionId, bool isCondition)
		{
			int oldLeft = left;
			int oldRight = right;

			DecisionDef pivotPoint = Decisions[left];
			int pivotValue = GetRowValueIndex(left, dimensionId, isCondition);
			while (left < right)
			{
				while (GetRowValueIndex(right, dimensionId, isCondition) >= pivotValue && left < right)
					right--;

				if (left != right)
				{
					Decisions[left] = Decisions[right];
					left++;
				}

				while (GetRowValueIndex(left, dimensionId, isCondition) <= pivotValue && left < right)
					left++;

				if (left != right)
				{
					Decisions[right] = Decisions[left];
					right--;
				}
			}

			Decisions[left] = pivotPoint;
			int pivot = left;
			left = oldLeft;
			right = oldRight;

			if (left < pivot)
				QuickSortByIndex(left, pivot - 1, dimensionId, isCondition);
			if (right > pivot)
				QuickSortByIndex(pivot + 1, right, dimensionId, isCondition);
		}

		private int GetRowValueIndex(int decisionIndex, Guid dimensionId, bool isCondition)
		{
			if (isCondition)
			{
				ConditionNodeDef node = Decisions[decisionIndex].ConditionNodes.GetByDimensionId(dimensionId);
				if (node == null)
					return -1;
				return node.GetValueIndex();
			}
			else
			{
				ActionNodeDef node = Decisions[decisionIndex].ActionNodes.GetByDimensionId(dimensionId);
				if (node == null)
					return -1;
				return node.GetValueIndex();
			}
		}

		private string GetRowDisplayName(int decisionIndex, Guid dimensionId, bool isCondition)
		{
			if (isCondition)
			{
				ConditionNodeDef node = Decisions[decisionIndex].ConditionNodes.GetByDimensionId(dimensionId);
				if (node == null)
					return null;
				return node.GetValueDisplayName();
			}
			else
			{
				ActionNodeDef node = Decisions[decisionIndex].ActionNodes.GetByDimensionId(dimensionId);
				if (node == null)
					return null;
				return node.GetValueDisplayName();
			}
		}

		/// <summary>
		/// Returns the last index of the run of consecutive rows, starting at left, whose node for
		/// the dimension has the same SourceValueID as row left. A missing node counts as
		/// Guid.Empty, so rows lacking the node group together. Example: IDs A, A, B from left 0
		/// return 1.
		/// </summary>
		private int FindEndOfGroupIndex(int left, int maxRight, Guid dimensionId, bool isCondition)
		{
			Guid p;
			int right = left + 1;
			if (isCondition)
			{
				ConditionNodeDef node = Decisions[left].ConditionNodes.GetByDimensionId(dimensionId);
				p = (node == null) ? Guid.Empty : node.SourceValueID;
				while (right <= maxRight)
				{
					node = Decisions[right].ConditionNodes.GetByDimensionId(dimensionId);
					if (((node == null) ? Guid.Empty : node.SourceValueID) != p)
						return right - 1;

					right++;
				}
				return maxRight;
			}
			else
			{
				ActionNodeDef node = Decisions[left].ActionNodes.GetByDimensionId(dimensionId);
				p = (node == null) ? Guid.Empty : node.SourceValueID;
				while (right <= maxRight)
				{
					node = Decisions[right].ActionNodes.GetByDimensionId(dimensionId);
					if (((node == null) ? Guid.Empty : node.SourceValueID) != p)
						return right - 1;

					right++;
				}
				return maxRight;
			}
		}

		/// <summary>
		/// Multiplies the value counts of the condition dimensions, counting one extra for nulls
		/// when they are allowed and requested. Dimensions with zero values are skipped. Example: 3
		/// values and 2 values with nulls included give 3 × 3 = 9. No values anywhere gives 0
		/// rather than 1.
		/// </summary>
		public int GetNumberOfConditionPermutations(bool includeNullCondition)
		{
			bool hasValue = false;
			int permutations = 1;
			foreach (ConditionDimensionDef dimension in Conditions)
			{
				int count = dimension.ConditionValues.Count;
				if (dimension.AllowNullValues && includeNullCondition)
					count++;

				if (count > 0)
				{
					hasValue = true;
					permutations *= count;
				}
			}

			return hasValue ? permutations : 0;
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			// Only ExitOnFirstTrue is compared here. When it differs, a single change message is
			// added and true is returned.
			DecisionTableDef editedDefinition = (DecisionTableDef)editedDef;

			if (ExitOnFirstTrue != editedDefinition.ExitOnFirstTrue)
			{
				base.AddStandardChangeMessage(messages, "exit on first true", ExitOnFirstTrue.ToString(), editedDefinition.ExitOnFirstTrue.ToString());
				return true;
			}
			return false;
		}

		/// <summary>
		/// Converts a stored culture-neutral expression to the current culture. Null input, or an
		/// invariant current culture, returns the input unchanged. Text containing the open
		/// expression token is converted token by token, and other text is converted as a whole.
		/// </summary>
		public static string GetExpressionStringFromInvariantCulture(string expression)
		{
			if (expression != null && !CultureInfo.CurrentCulture.IsInvariantCulture())
			{
				if (expression.IndexOf(RuleRepositoryDefBase.OpenExpressionToken) != -1)
				{
					bool changed = false;
					return RuleRepositoryDefBase.ConvertTokenString(expression, RuleRepositoryDefBase.GetStringFromInvariantCulture, false, ref changed);
				}
				return RuleRepositoryDefBase.GetStringFromInvariantCulture(expression);
			}
			return expression;
		}
		
		/// <summary>
		/// The reverse of GetExpressionStringFromInvariantCulture, used before storing rebuilt
		/// expression text. It has the same null, invariant-culture and token handling.
		/// </summary>
		public static string SetExpressionStringToInvariantCulture(string expression)
		{
			if (expression != null && !CultureInfo.CurrentCulture.IsInvariantCulture())
			{
				if (expression.IndexOf(RuleRepositoryDefBase.OpenExpressionToken) != -1)
				{
					bool changed = false;
					return RuleRepositoryDefBase.ConvertTokenString(expression, RuleRepositoryDefBase.SetStringToInvariantCulture, false, ref changed);
				}
				return RuleRepositoryDefBase.SetStringToInvariantCulture(expression);
			}
			return expression;
		}

		private bool _useCompatibilityMode;
		[ModelProperty]
		public bool UseCompatibilityMode
		{
			get { return _useCompatibilityMode; }
			set { _useCompatibilityMode = value; }
		}
	}  
	
	//These are used to reads the conditions and actions from the XML ixbelix file.
	public class Literals
	{
		/// <summary>
		/// Values are fixed at load and exposed through read-only properties: token keys for cell
		/// contents and the texts shown for empty action and condition cells.
		/// </summary>
		private static string _fieldName = "FieldName";
		private static string _value = "Value";
		private static string _value1 = "Value1";
		private static string _value2 = "Value2";
		private static string _displayValue = "DisplayValue";
		private static string _displayTextForNullActionSettings = " - Ignore - ";
		private static string _displayTextForNullCondition = " - Any - ";

		public static string FieldName
		{
			get { return _fieldName; }
		}

		public static string Value
		{
			get { return _value; }
		}

		public static string Value1
		{
			get { return _value1; }
		}

		public static string Value2
		{
			get { return _value2; }
		}

		public static string DisplayValue
		{
			get { return _displayValue; }
		}

		public static string DisplayTextForNullActionSettings
		{
			get { return _displayTextForNullActionSettings; }
		}

		public static string DisplayTextForNullCondition
		{
			get { return _displayTextForNullCondition; }
		}
	}
}
