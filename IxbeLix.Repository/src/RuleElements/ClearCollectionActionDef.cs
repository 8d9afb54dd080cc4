using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
    ///<summary>
    ///Represents an action in a rule that "empties" a repeating collection of its members. This is the runtime
    ///equivalent of the Clear Collection action in the authoring environment.
    ///</summary>
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ClearCollectionActionDef : RuleActionDef
    {
        /// <summary>
        /// Created lazily by the Collection getter, so Collection never returns null.
        /// </summary>
        private CalcDef _collection;
        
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
            get
            {
                // No ClearCollection actions are currently allowed in optimized rule sets
                if (ThisRuleSet == null)
                    return true;

                // Same placement rules as Add Collection Member: no optimized rule sets, and not
                // directly under a sequential one.
                if (ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet)
                    return false;

                //  This is invalid if we're in a sequential rule set and our parent is directly in that rule set
                return !(ThisRuleSet.IsSequentialOrEquivRestrictedRuleSet && (Parent == ThisRuleSet));
            }
        }

        ///<summary>Constant specifying the action type</summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType
        {
            get { return RuleActionType.ClearCollection; }
        }

        /// <summary>
        /// Constructs a new ClearCollectionActionDef with a null collection name.
        /// </summary>
        public ClearCollectionActionDef() : this(null)
        {
        }

        /// <summary>
        /// Validates a property on the element. Note that client code should rarely need to call this method; it is
        /// used to support the IDataErrorInfo interface.
        /// </summary>
        /// <param name="name">The name of the property to validate.</param>
        /// <returns>Any validation error.</returns>
        protected override string ValidateProperty(string name)
        {
            string result = null;
            // Only CollectionName has a rule of its own; CheckForValidationErrors also rejects
            // whitespace.
            if (name == "CollectionName")
            {
                if (string.IsNullOrEmpty(CollectionName))
                    result = "Collection name is required.";
            }
            else
                result = base.ValidateProperty(name);
            return result;
        }

        /// <summary>
        /// Constructs a new ClearCollectionActionDef and sets its collection name to the value
        /// passed.
        /// </summary>
        /// <param name="collectionName"> Represents the collection.</param>
        public ClearCollectionActionDef(string collectionName)
        {
            Collection.FormulaText = collectionName;
            // The handler is hooked to the CalcDef made here; a CalcDef assigned later through
            // Collection is subscribed by its setter.
            Collection.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.WhenCollectionChanged);
        }

        private void WhenCollectionChanged(object sender, PropertyChangedEventArgs e)
        {
            // FormulaText edits are passed on as CollectionName and tree-name changes, so the
            // CollectionName setter raises nothing itself.
            if (e.PropertyName == "FormulaText")
            {
                OnPropertyChanged("AuthoringElementTreeName");
                OnPropertyChanged("CollectionName");
            }
        }

        /// <summary>
        /// A name expression pair which refers to a collection within the context (as in where found in rules) of the parent definition
        /// which may need to be updated when another definition is changed expression to refer to
        /// another (ie collection, etc.)
        /// </summary>
        [ModelProperty]
        public CalcDef Collection
        {
            get
            {
                if (_collection == null)
                {
                    _collection = new CalcDef(this);
                }
                return _collection;
            }
            set
            {
                // A notification is raised only for a different instance, but the CalcDef is
                // re-parented every time.
                if (!ReferenceEquals(_collection, value))
                {
                    if (_collection != null)
                        _collection.PropertyChanged -= this.WhenCollectionChanged;
                    _collection = value;
                    if (_collection != null)
                        _collection.PropertyChanged += this.WhenCollectionChanged;
                    OnPropertyChanged("Collection");
                }
                if (_collection != null)
                {
                    _collection.SetParent(this);
                }
            }
        }

        /// <summary>
        /// A string property that represents an the expression of the text value for the FormulaText property for the Collection.
        /// </summary>
        [XmlIgnore]
        public string CollectionName
        {
            get
            {
                return Collection.FormulaText;
            }
            set
            {
                // The comparison skips a redundant write, so a repeated value raises no
                // notification.
                if (Collection.FormulaText != value)
                {
                    Collection.FormulaText = value;
                }
            }
        }

        /// <summary>
        /// string property representing the element type name.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return "Clear Collection"; }
        }

        /// <summary>
        /// string property representing the context name of the element.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringContextName
        {
            get
            {
                if (Collection.FormulaText.Trim() == string.Empty)
                    return "<Clear Collection>";
                return "Clear " + Collection.FormulaText;
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            ChangeCalcExpressionAsNeeded(Collection, e);
            foreach (RuleElementVersion versionDef in Versions)
                versionDef.HandleRuleRefactor(e);
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
            // CheckFor_InvalidName runs first, so a name error is listed before a missing
            // collection.
            if (string.IsNullOrWhiteSpace(Collection.FormulaText))
                errors.Add(RepositoryValidationErrors.TargetCollectionIsRequired(this));
        }

        /// <summary>
        /// Verifies that the arguments pass into the method and the ClearCollectionActionDef's fields
        /// Do not have any differences.
        /// </summary>
        /// <param name="editedDef">editedDef</param>
        /// <returns> A boolean of whether or not the differences was found. True or False.</returns>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            // The cast throws if editedDef is some other def type; only the collection text is
            // compared.
            ClearCollectionActionDef that = (ClearCollectionActionDef)editedDef;
            if (CollectionName != that.CollectionName)
            {
                AddStandardChangeMessage(messages, "collection name", CollectionName, that.CollectionName);
                return true;
            }
            return false;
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
                // Only the stored text is lowered, so the search text must already be lower case
                // to match.
                if (Collection.FormulaText.ToLower().IndexOf(searchText) > -1)
                    returnValue |= RuleTextSearchContext.Expressions;
            }
            
            return returnValue;
        }
    }
}
