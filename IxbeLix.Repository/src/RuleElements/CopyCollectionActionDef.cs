using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using System.ComponentModel;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.RuleElements
{
    ///<summary>
    ///Represents an action in a rule that copies a repeating collection from one place to another. This is the runtime
    ///equivalent of the Copy Collection action in the authoring environment.
    ///</summary>
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class CopyCollectionActionDef : RuleActionDef
    {
        private CalcDef _fromCollection;
        private CalcDef _toCollection;
        private CalcDef _copyFromCollectionMemberFilter;
        private NameSortOrderDefCollection _sortFields;
        /// <summary>
        /// The default does not appear to be read in these members; the field itself starts false.
        /// </summary>
        private const bool AppendToTargetCollectionDefault = false;
        private bool _appendToTargetCollection;

        ///<summary>
        ///Default constructor.
        ///</summary>
        public CopyCollectionActionDef() : this(null, null, null)
        {
        }

        ///<summary>
        ///Constructor that specifies the name of the action
        ///</summary>
        ///<param name="name">Name of the action</param>
        public CopyCollectionActionDef(string name) : this(name, null, null)
        {
        }

        /// <summary>
        /// Declared with an initializer, so every constructor starts in ByReference mode.
        /// </summary>
        private CopyMode _copyMode = CopyMode.ByReference;

        /// <summary>
        /// Constructs a new CopyCollection object and initializes a variety of properties
        /// </summary>
        /// <param name="name">the value to assign to the Name property</param>
        /// <param name="fromCollectionName">The value to use as the FormulaText of the source collection</param>
        /// <param name="toCollectionName">The value to use as the FormulaText of the target collection</param>
        public CopyCollectionActionDef(string name, string fromCollectionName, string toCollectionName)
            : base(name)
        {
            // Null names still create both CalcDefs with this action as their parent.
            FromCollection.FormulaText = fromCollectionName;
            ToCollection.FormulaText = toCollectionName;
        }

        /// <summary>
        /// Specifies if the action is valid in this parent context.
        /// </summary>
        /// <remarks>
        /// Clients that are passing in a parent should also check the base class property, IsPossibleParent 
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public override bool IsAllowedInParentContext
        {
            // Unlike Add and Clear, a Copy action may sit directly in a sequential rule set; only
            // optimized and equivalence-restricted ones reject it.
            get
            {
                // No CopyCollection actions are currently allowed in optimized or equivalence-only rule sets
                if (ThisRuleSet == null)
                    return true;
                return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
            }
        }

        ///<summary>Constant specifying the action type</summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType
        {
            get { return RuleActionType.CopyCollection; }
        }

        /// <summary>
        /// Verifies that the arguments pass into the method and the FromCollection
        /// fields do not have any differences.
        /// </summary>
        /// <param name="editedDef">Edited def to compare aginst</param>
        /// <returns> A boolean of whether or not the differences was found. True or False.</returns>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            // The sort fields are not compared, so changes to them alone are not
            // reported.
            bool differenceFound = false;
            CopyCollectionActionDef that = (CopyCollectionActionDef)editedDef;
            if (FromCollection.FormulaText != that.FromCollection.FormulaText)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "'From' collection", FromCollection.FormulaText, that.FromCollection.FormulaText);
            }
            if (ToCollection.FormulaText != that.ToCollection.FormulaText)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "'To' collection", ToCollection.FormulaText, that.ToCollection.FormulaText);
            }
            string thisFilter = _copyFromCollectionMemberFilter == null ? string.Empty : _copyFromCollectionMemberFilter.FormulaText;
            string thatFilter = that._copyFromCollectionMemberFilter == null ? string.Empty : that._copyFromCollectionMemberFilter.FormulaText;
            if (thisFilter != thatFilter)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "member filter", thisFilter, thatFilter);
            }
            if (CopyMode != that.CopyMode)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "copy mode", CopyMode.ToString(), that.CopyMode.ToString());
            }
            if (AppendToTargetCollection != that.AppendToTargetCollection)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "'Append to Target Collection", AppendToTargetCollection.ToString(),
                    that.AppendToTargetCollection.ToString());
            }
            return differenceFound;
        }

        /// <summary>
        /// A name expression pair which refers to a collection within the context (as in where found in rules) of the parent definition
        /// which may need to be updated when another definition is changed expression to refer to
        /// another (ie collection, etc.)
        /// </summary>
        [ModelProperty]
        public CalcDef FromCollection
        {
            get
            {
                if (_fromCollection == null)
                {
                    _fromCollection = new CalcDef(this);
                }
                return _fromCollection;
            }
            set
            {
                _fromCollection = value;
                if (_fromCollection != null)
                {
                    _fromCollection.SetParent(this);
                }
            }
        }

        /// <summary>
        /// A name expression pair which refers to a collection within the context (as in where found in rules) of the parent definition
        /// which may need to be updated when another definition is changed expression to refer to
        /// another (ie collection, etc.)
        /// </summary>
        [ModelProperty]
        public CalcDef ToCollection
        {
            get
            {
                if (_toCollection == null)
                {
                    _toCollection = new CalcDef(this);
                }
                return _toCollection;
            }
            set
            {
                _toCollection = value;
                if (_toCollection != null)
                {
                    _toCollection.SetParent(this);
                }
            }
        }

        /// <summary>
        /// A name expression pair which refers to a collection within the context (as in where found in rules) of the parent definition
        /// which may need to be updated when another definition is changed expression to refer to
        /// another (ie collection, etc.)
        /// </summary>
        [ModelProperty]
        public CalcDef CopyFromCollectionMemberFilter
        {
            get
            {
                if (_copyFromCollectionMemberFilter == null)
                {
                    _copyFromCollectionMemberFilter = new CalcDef(this);
                }
                return _copyFromCollectionMemberFilter;
            }
            set
            {
                _copyFromCollectionMemberFilter = value;
                if (_copyFromCollectionMemberFilter != null)
                {
                    _copyFromCollectionMemberFilter.SetParent(this);
                }
            }
        }

        /// <summary>Whether copy from collection filter is specified</summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool CopyFromCollectionMemberFilterSpecified
        {
            // Left out of the XML when missing or when its formula is exactly empty.
            get { return _copyFromCollectionMemberFilter != null && (!(_copyFromCollectionMemberFilter.FormulaText == string.Empty)); }
            set { }
        }

        /// <summary>
        /// Specifies whether or not to make new linked to linked. Left alone when copied from a standard collection,
        /// but default to True when copying from a linked collection
        /// </summary>
        [XmlIgnore]
        [Obsolete("Please use the new \"CopyMode\" property.",false)] 
        public bool CreateNewLinkedToLinked
        {
            get
            {
                switch (CopyMode)
                {
                    case CopyMode.ByReference:
                        return false;
                    case CopyMode.ShallowCopy:
                        return true;
                    case CopyMode.DeepCopy:
                        // DeepCopy has no boolean equivalent, so reading this property in that
                        // mode throws.
                        throw new ArgumentOutOfRangeException("\"CopyMode\" is set to DeepCopy." +
                           "This option does not map to this deprecated property's values of \"new linked entity\" or \"existing entity\".");
                    default:
                        throw new ArgumentOutOfRangeException("\"CopyMode\" is set to an option that" +
                            " does not map to this deprecated property's values of \"new linked entity\" or \"existing entity\"");
                }
            }
            set
            {
                // Writing the property can only give ByReference or ShallowCopy.
                CopyMode  = (value) ? CopyMode.ShallowCopy : CopyMode.ByReference;
            }
        }

        /// <summary>
        /// Specifies whether or to make new linked to linked. Left alone when copied from a standard collection,
        /// but default to ByReference when copying from a linked collection.
        /// </summary>
        [ModelProperty]
        public CopyMode CopyMode
        {
            get
            {
                return _copyMode;
            }
            set
            {
                _copyMode = value;
            }
        }

        /// <summary>
        /// a Collection of name sort order def
        /// </summary>
        [ModelProperty]
        public NameSortOrderDefCollection SortFields
        {
            get
            {
                if (_sortFields == null)
                {
                    _sortFields = new NameSortOrderDefCollection(this);
                }
                return _sortFields;
            }
            set
            {
                _sortFields = value;
                if (_sortFields != null)
                {
                    // An assigned collection is reattached to this action; null leaves the getter
                    // to create an empty one later.
                    _sortFields._itemParent = this;
                }
            }
        }

        /// <summary>whether or not sort fields are specified</summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool SortFieldsSpecified
        {
            // The setter does nothing; the flag only keeps empty sort lists out of the XML.
            get { return _sortFields != null && _sortFields.Count != 0; }
            set { }
        }

        /// <summary>
        /// Specify if existing links in target are preserved (True) or if they're overwritten (False)
        /// </summary>
        [ModelProperty]
        public bool AppendToTargetCollection
        {
            get { return _appendToTargetCollection; }
            set { _appendToTargetCollection = value; }
        }

        /// <summary>
        /// whether or not to allow copying when appending to a target collection
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AppendToTargetCollectionSpecified
        {
            // Written only when true, so false, the default, is left out of the XML.
            get { return this.AppendToTargetCollection; }
            set { }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Here versions are refactored before the expressions, the opposite order to the other
            // actions.
            foreach (RuleElementVersion versionDef in this.Versions)
                versionDef.HandleRuleRefactor(e);
            ChangeCalcExpressionAsNeeded(FromCollection, e);
            ChangeCalcExpressionAsNeeded(ToCollection, e);
            // Sort field names are not refactored here.
            ChangeCalcExpressionAsNeeded(CopyFromCollectionMemberFilter, e);
        }

        /// <summary>
        /// string property representing the element type name.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return "Copy Collection"; }
        }

        /// <summary>
        /// string property representing the context name of the element.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringContextName
        {
            get
            {
                // Only an exactly empty source gives the placeholder; whitespace shows as "Copy
                // to ...".
                if (FromCollection.FormulaText == string.Empty)
                    return "<Copy Collection>";
                return "Copy " + FromCollection.FormulaText + " to " + ToCollection.FormulaText;
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            if (string.IsNullOrWhiteSpace(FromCollection.FormulaText))
                errors.Add(RepositoryValidationErrors.FromCollectionIsRequired(this));

            if (string.IsNullOrWhiteSpace(ToCollection.FormulaText))
                errors.Add(RepositoryValidationErrors.ToCollectionIsRequired(this));

            // Guards against values outside the known modes, which can arrive through
            // deserialization or a cast.
            if (!CopyMode.IsValid(CopyMode.ByReference))
                errors.Add(RepositoryValidationErrors.CopyModeInvalid(this, CopyMode.ToString()));
        }

        ///<summary>
        ///Method of determining if a specific text string may be found in this object
        ///</summary>
        ///<param name="searchMode">Context to search within (properties, expressions, etc.)</param>
        ///<param name="searchText">Text string to search for (full or partial) within the object</param>
        ///<param name="recurseIntoChildren">Whether or not to recurse into children of this object to look for the text string</param>
        ///<returns><see cref="RuleTextSearchContext"/></returns>
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext returnValue = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                // The filter text is not searched; only the stored text is lowered, so the search
                // text must be lower case.
                if (FromCollection.FormulaText.ToLower().IndexOf(searchText) > -1 ||
                    ToCollection.FormulaText.ToLower().IndexOf(searchText) > -1)
                    returnValue |= RuleTextSearchContext.Expressions;
            }

            return returnValue;
        }

        internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            // Deep copy is refused on JavaScript and universal builds; the base class decides the
            // rest.
            if (platform == PlatformValidation.JavaScript || platform == PlatformValidation.Universal)
            {
                if (this.CopyMode == CopyMode.DeepCopy)
                {
                    error = AuthoringErrorMessages.Factory.PlatformNotSupportedDeepCopy(this.Name, platform.ToString());
                    return false;
                }
            }
            return base.SupportsPlatform(platform, out error);
        }
    }
}
