using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

using IxbeLix.Repository.Differences;

using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents a "Sort Collection" rule action. This will sort the results of a collection or navigation expression.
	/// See Property: <see cref="RuleActionType"/>
	/// </summary>
	[Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class SortCollectionActionDef : RuleActionDef, IHandleCalcDefFormulaTextChanged
    {
        /// <summary>
        /// Created lazily by the CollectionToSort getter, so reads never see null even after
        /// deserialization leaves it unset.
        /// </summary>
        private CalcDef _collectionToSort;
        private NameSortOrderDefCollection _sortFields;

        #region Constructors

        /// <summary>
        /// Constructs a new instance of the <see cref="SortCollectionActionDef"/> class.
        /// </summary>
        public SortCollectionActionDef() : this(null, null) { }

        public SortCollectionActionDef( string name ) : this( name, null ) {}
        
        /// <summary>
        /// Reading CollectionToSort here forces the lazy CalcDef into existence before its text is
        /// set; a null collectionToSort is stored as the formula text as given.
        /// </summary>
        public SortCollectionActionDef(string name, string collectionToSort)
            : base(name)
        {
            this.CollectionToSort.FormulaText = collectionToSort;
        }

        #endregion

        #region Model Properties

        /// <summary>
        /// Gets or sets the collection to sort. The collection must either be an unqualified model field identifier 
        /// or a valid navigation expression. (See <see cref="CalcDef.FormulaText"/> for more on navigation expressions.)
        /// </summary>
        [ModelProperty]
        public CalcDef CollectionToSort
        {
            get
            {
                // Lazy creation keeps CollectionToSort non-null for every reader, so later code
                // can use FormulaText without a null check.
                if ( _collectionToSort == null )
                    _collectionToSort = new CalcDef( this );
                return _collectionToSort;
            }
            set
            {
                // The change event fires only on a new reference, but the parent link is reapplied
                // on every non-null assignment, even when the same CalcDef is set again.
                if ( _collectionToSort != value )
				{
                    _collectionToSort = value;
					OnPropertyChanged("CollectionToSort");
				}
                if ( _collectionToSort != null )
                    _collectionToSort.SetParent( this );
            }
        }

        /// <summary>
        /// A string view of CollectionToSort.FormulaText, kept out of XML so the formula is stored
        /// once; its change event comes from OnCalcDefFormulaTextChanged.
        /// </summary>
        [XmlIgnore]
        public string CollectionName
        {
            get { return CollectionToSort.FormulaText; }
            set { CollectionToSort.FormulaText = value; }
        }

        /// <summary>
        /// Gets or sets the collection of sort fields. The sorted collection will be ordered by the sort fields in the order that they appear in 
        /// this collection.
        /// </summary>
        [ModelProperty]
        public NameSortOrderDefCollection SortFields
        {
            get
            {
                // Same lazy pattern as CollectionToSort, so validation can read SortFields.Count
                // without a null check.
                if ( _sortFields == null )
                    _sortFields = new NameSortOrderDefCollection( this );
                return _sortFields;
            }
            set
            {
                if ( _sortFields != value )
				{
                    _sortFields = value;
					OnPropertyChanged("SortFields");
				}
                // The parent is set through the collection's field directly, so an assigned
                // collection gets its owner even when the reference is unchanged.
                if ( _sortFields != null )
                    _sortFields._itemParent = this;
            }
        }

        /// <summary>
        /// XmlSerializer reads a "&lt;Name&gt;Specified" property to decide whether to write
        /// SortFields, so an empty list is left out of the XML.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public bool SortFieldsSpecified
		{
			get { return ( _sortFields != null && _sortFields.Count > 0 ); }
		}

        #endregion

        #region RuleActionDef Overrides

        [XmlAttribute]
        public override RuleActionType RuleActionType
        {
            get { return RuleActionType.SortCollection; }
        }

        [EditorBrowsable( EditorBrowsableState.Never )]
        [XmlIgnore]
        public override bool IsAllowedInParentContext
        {
            get
            {
                // With no owning rule set the action is allowed; otherwise optimized or
                // equivalence-restricted rule sets reject it.
                if ( ThisRuleSet == null )
                    return true;
                else
					return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
            }
        }

        #endregion

        #region RuleElementDef Overrides

        /// <summary>
        /// Causes the rule to handle a rule refactoring operation.
        /// </summary>
        /// <param name="e">messaging object between XML repository and backend rule service</param>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
			// The collection expression is refactored first, then each version handles the same
			// event.
			ChangeCalcExpressionAsNeeded( CollectionToSort, e );

            foreach ( RuleElementVersion version in Versions )
                version.HandleRuleRefactor( e );
        }

        #endregion

        #region AuthoringContext Implementation

        [XmlIgnore]
        public override string  AuthoringElementTypeName
        {
 	        get { return "Sort Collection"; }
        }

        [XmlIgnore]
        public override string AuthoringContextName
        {
            get
            {
                // Only an exactly empty formula gets the placeholder; whitespace-only text yields
                // "Sort " followed by the spaces.
                if (CollectionToSort.FormulaText == string.Empty)
                    return "<Sort Collection>";
                else
                    return "Sort " + CollectionToSort.FormulaText;
            }
        }

        #endregion

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // IsNullOrWhiteSpace here is stricter than the empty check in AuthoringContextName, so
            // blank text is a validation error even though it displays as "Sort ".
            if (string.IsNullOrWhiteSpace(CollectionToSort.FormulaText))
                errors.Add(RepositoryValidationErrors.TargetCollectionIsRequired(this));

            if (SortFields.Count == 0)
                errors.Add(RepositoryValidationErrors.SortCollectionActionRequiresOneOrMoreSortFields(this));
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            // The caller must pass a SortCollectionActionDef; any other type makes this cast throw
            // InvalidCastException.
            SortCollectionActionDef otherDef = ( SortCollectionActionDef ) editedDef;

            // Only the collection expression is compared, so a change to SortFields alone reports
            // no difference.
            if (CollectionToSort.FormulaText != otherDef.CollectionToSort.FormulaText)
            {
                AddStandardChangeMessage(messages, "collection", CollectionToSort.FormulaText, otherDef.CollectionToSort.FormulaText);
                return true;
            }

            return false;
        }

        #region IHandleCalcDefFormulaTextChanged

        void IHandleCalcDefFormulaTextChanged.OnCalcDefFormulaTextChanged()
        {
            OnPropertyChanged("CollectionName");
        }

        #endregion
    }
}
