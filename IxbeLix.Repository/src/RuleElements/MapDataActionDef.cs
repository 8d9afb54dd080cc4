/*
 * Defines a rule action that maps a source expression onto a target expression, with a choice of
 * source document format and flags for tolerating data-shape and casting errors. Both expressions
 * live in CalcDef objects whose FormulaText is also exposed as SourceFieldName and
 * TargetFieldName, and the difference check compares those texts. Rename refactoring rewrites both
 * expressions and then each stored version, attaching each version to this action's parent only
 * while it runs. Platform validation depends on the source format.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MapDataActionDef : RuleActionDef, IMapDataActionDef
	{

		/// <summary>
		/// Both constructors end by setting XML, so a newly constructed action reports XML despite
		/// this JSON initializer.
		/// </summary>
		private SourceDocumentDataType _sourceDocumentDataType = SourceDocumentDataType.JSON;
		private CalcDef _sourceField;
		private CalcDef _targetField;

		[XmlAttribute]
		public SourceDocumentDataType SourceDocumentDataType
		{
			get { return _sourceDocumentDataType; }
			set { _sourceDocumentDataType = value; }
		}

		/// <summary>
		/// The getter creates a parentless CalcDef when the field is null, so SourceFieldName and
		/// the difference check never dereference null.
		/// </summary>
		public CalcDef SourceField
		{
			get
			{
				if (_sourceField == null)
				{
					_sourceField = new CalcDef();
				}
				return _sourceField;
			}
			set { _sourceField = value; }
		}

		public CalcDef TargetField
		{
			get
			{
				if (_targetField == null)
				{
					_targetField = new CalcDef();
				}
				return _targetField;
			}
			set { _targetField = value; }
		}

		[XmlAttribute]
		public bool IgnoreDataShapeErrors { get; set; }

		[XmlAttribute]
		public bool IgnoreCastingErrors { get; set; }

		[XmlAttribute]
		public bool UseCaseInsensitiveNameMatch { get; set; }

		/// <summary>
		/// Chains to the named constructor with a null name, so both paths set the same defaults.
		/// </summary>
		public MapDataActionDef() : this(null)
		{
		}

		public MapDataActionDef(string name) : base(name)
		{
			SourceDocumentDataType = SourceDocumentDataType.XML;

			// Both expressions are created here with this action as owner, unlike the parentless
			// fallback in the getters.
			SourceField = new CalcDef(this);
			TargetField = new CalcDef(this);
		}

		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			get
			{
				// An action not yet inside a rule set is allowed; inside one, it is refused in
				// optimized or equivalent restricted rule sets.
				if (ThisRuleSet == null) return true;
				return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
			}
		}

		public override RuleActionType RuleActionType
		{
			get { return IxbeLix.Repository.RuleElements.RuleActionType.MapData; }
		}

		[XmlIgnore]
		public string TargetFieldName
		{
			// Reads and writes go straight to the CalcDef, and XmlIgnore keeps the text from being
			// serialized a second time beside TargetField.
			get { return TargetField.FormulaText; }
			set { TargetField.FormulaText = value; }
		}

		[XmlIgnore]
		public string SourceFieldName
		{
			get { return SourceField.FormulaText; }
			set { SourceField.FormulaText = value; }
		}

		/// <summary>
		/// Rename support rewrites both the target and the source expressions, and those of each
		/// stored version. A version's element is parented to this action's parent only while it
		/// is refactored, so its names resolve in the right scope.
		/// </summary>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			ChangeCalcExpressionAsNeeded(TargetField, e);
			ChangeCalcExpressionAsNeeded(SourceField, e);
			foreach (RuleElementVersion version in Versions)
			{
				try
				{
					// Detach first, then attach to this action's parent. The finally block
					// detaches again even if the refactor throws, so no version stays linked to
					// the live tree.
					version.RuleElement.SetParent(null);
					version.RuleElement.SetParent(Parent);
					version.HandleRuleRefactor(e);
				}
				finally
				{
					version.RuleElement.SetParent(null);
				}
			}
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,
			Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			// The caller must pass the same type; any other type makes this cast throw
			// InvalidCastException.
			var editedMapToDef = (MapDataActionDef) editedDef;

			// Each differing property adds its own message, and the result is true if any did.
			var changesFound = false;

			if (editedMapToDef.SourceDocumentDataType != SourceDocumentDataType)
			{
				AddStandardChangeMessage(messages, "source document datatype", SourceDocumentDataType.ToString(),
					editedMapToDef.SourceDocumentDataType.ToString());
				changesFound = true;
			}

			// String inequality here is ordinal, so a change only in case or whitespace still
			// counts as a modification.
			if (editedMapToDef.SourceFieldName != SourceFieldName)
			{
				AddStandardChangeMessage(messages, "source expression", SourceFieldName, editedMapToDef.SourceFieldName);
				changesFound = true;
			}

			if (editedMapToDef.TargetFieldName != TargetFieldName)
			{
				AddStandardChangeMessage(messages, "target expression", TargetFieldName, editedMapToDef.TargetFieldName);
				changesFound = true;
			}

			if (editedMapToDef.IgnoreCastingErrors != IgnoreCastingErrors)
			{
				AddStandardChangeMessage(messages, "ignore casting errors", IgnoreCastingErrors.ToString(),
					editedMapToDef.IgnoreCastingErrors.ToString());
				changesFound = true;
			}

			if (editedMapToDef.IgnoreDataShapeErrors != IgnoreDataShapeErrors)
			{
				AddStandardChangeMessage(messages, "ignore data shape errors", IgnoreDataShapeErrors.ToString(),
					editedMapToDef.IgnoreDataShapeErrors.ToString());
				changesFound = true;
			}

			return changesFound;
		}


		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			// XML mapping is accepted only when validating for IxbeLix or for no platform. JSON
			// sources pass on every platform. Any other platform gets an error that names
			// JavaScript.
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None || 
				SourceDocumentDataType == SourceDocumentDataType.JSON)
			{
				error = null;
				return true;
			}

			// The error names JavaScript whatever platform was passed. For example, a JavaScript
			// check on an XML source fails here, while the same check on a JSON source passes
			// above.
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedMapData(Name,
				PlatformValidation.JavaScript.ToString());
			return false;
		}

	}
}
