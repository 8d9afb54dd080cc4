using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Annotations;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
    ///<summary>
    ///Represents a rule action that appends a new member to an existing collection. This is the runtime equivalent of
    ///the Add Collection Member action in the authoring environment.
    ///</summary>
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class AddCollectionMemberActionDef : RuleActionDef
    {
        /// <summary>
        /// Created lazily by the Collection getter, so Collection never returns null.
        /// </summary>
        private CalcDef _collection;

        private CalcDef _fromEntityFieldName;

        private NameExpressionPairDefCollection _args;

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
            // Allowed with no owning rule set; rejected in optimized rule sets and directly under
            // a sequential one.
            get
            {
                // No AddCollectionMember actions are currently allowed in optimized rule sets
                if (ThisRuleSet == null)
                    return true;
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
            get { return RuleActionType.AddCollectionMember; }
        }

        /// <summary>
        /// Constructs a new AddCollectionMemberActionDef with a null collection name.
        /// </summary>
        public AddCollectionMemberActionDef() : this(null)
        {
        }

        /// <summary>
        /// Declared with an initializer, so every constructor starts in ByReference mode.
        /// </summary>
        private CopyMode _copyMode = CopyMode.ByReference;

        /// <summary>
        /// Constructs a new AddCollectionMemberActionDef and sets its collection name to the value
        /// passed.
        /// </summary>
        /// <param name="collectionName"> Represents the collection.</param>
        public AddCollectionMemberActionDef(string collectionName)
        {
            // Even null is written to the lazily created CalcDef, so the default constructor also
            // creates it.
            Collection.FormulaText = collectionName;
        }

        /// <summary>
        /// Specifies an array of name/expression pairs passed to the action, where the name of the
        /// pair specifies the argument name of the member to add to the collection, and the expression
        /// specifies the value used to initialize the argument.
        /// </summary>
        [ModelProperty]
        public NameExpressionPairDefCollection MemberValues
        {
            get
            {
                if (_args == null)
                {
                    // The collection is built with this action as its parent, so its items can
                    // reach the action.
                    _args = new NameExpressionPairDefCollection(this);
                }
                return _args;
            }
            set
            {
                _args = value;
                if (_args != null)
                {
                    // A collection assigned from outside is reattached to this action; assigning
                    // null leaves the getter to create an empty one later.
                    _args._itemParent = this;
                }
            }
        }

        /// <summary>
        /// Whether or not member values are specified.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool MemberValuesSpecified
        {
            // The setter does nothing; the flag only keeps empty member lists out of the XML.
            get { return _args != null && _args.Count != 0; }
            set { }
        }

        /// <summary>
        /// Specifies an alternative minor version field name (ethe name of the minor version field
        /// in the parent entity corresponding to the collection) used to obtain the list of possible
        /// entities to create.
        /// </summary>
        [ModelProperty]
        public CalcDef FromEntityFieldName
        {
            get
            {
                if (_fromEntityFieldName == null)
                {
                    // The CalcDef is created with this action as its parent.
                    _fromEntityFieldName = new CalcDef(this);
                }
                return _fromEntityFieldName;
            }
            set
            {
                _fromEntityFieldName = value;
                if (_fromEntityFieldName != null)
                {
                    // An assigned CalcDef is re-parented so that later lookups and refactors
                    // resolve from this action.
                    _fromEntityFieldName.SetParent(this);
                }
            }
        }

        /// <summary>
        /// whether or not FromEntityField name is specified.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool FromEntityFieldNameSpecified
        {
            // Left out of the XML when missing or when its formula is exactly empty.
            get { return _fromEntityFieldName != null && (!(_fromEntityFieldName.FormulaText == string.Empty)); }
            set { }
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
                _collection = value;
                if (_collection != null)
                {
                    _collection.SetParent(this);
                }
            }
        }

        /// <summary>
        /// Specifies whether or not to make new linked to linked. Left alone when added, if a linked collection
        /// is passed to the action; if a repeating complex collection is passed, defaults to true.
        /// </summary>
        [XmlIgnore]
        [Obsolete("Please use the new \"CopyMode\" property.",false)] 
        public bool CreateNewLinkedToLinked
        {
            get
            {
                // Kept for older callers: ByReference maps to false and ShallowCopy to true.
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
                // Writing the property can only give ByReference or ShallowCopy, never DeepCopy.
                CopyMode = (value) ? CopyMode.ShallowCopy : CopyMode.ByReference;
            }
        }

        /// <summary>
        /// Specifies how the member is added: by reference, as a shallow copy or as a deep copy.
        /// Defaults to ByReference.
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
                // No change notification is raised, unlike CollectionName.
                _copyMode = value;
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // The collection expression is refactored first so that GetMyCollectionDef below sees
            // the updated name.
            ChangeCalcExpressionAsNeeded(Collection, e);
            foreach (NameExpressionPairDef pairDef in MemberValues)
            {
                // Pruning empties both the value expression and the member name of each pair.
                if (e.RefactorType == RuleRefactorType.PruneSyntax)
                {
                    pairDef.ExpressionText = string.Empty;
                }
                else
                {
                    Expressions.Expression expr = new Expressions.Expression(pairDef.ExpressionText, false);
                    if (TryChangeExpression(expr, e))
                    {
                        StringBuilder stringBuilder = new StringBuilder(100);
                        expr.RootNode.BuildNodeExpression(ref stringBuilder, ref e.CultureState);
                        pairDef.ExpressionText = stringBuilder.ToString();
                    }
                }

                if (e.RefactorType == RuleRefactorType.PruneSyntax)
                {
                    pairDef.Name = string.Empty;
                }
                else
                {
                    Expressions.Expression expr = new Expressions.Expression(pairDef.Name, false);
                    // Member names are rewritten only for definition renames and only when the
                    // collection's definition can be found.
                    DefNameRefactorEventArgs defArgs = e as DefNameRefactorEventArgs;
                    IFieldOrParameterDef fieldOrParam = GetMyCollectionDef();
                    if (defArgs != null && fieldOrParam != null)
                    {
                        if (fieldOrParam.DataType == DataType.Entity)
                        {
                            // For entity collections a rename applies only when the renamed def
                            // belongs to the collection's entity, compared as ordinal and
                            // case-sensitive; otherwise a field of the same name elsewhere would
                            // rename these members.
                            if (fieldOrParam.DataType == DataType.Entity && fieldOrParam.DataTypeEntityName.Equals(ParentEntityName(defArgs.Def), StringComparison.Ordinal))
                                SetPairDefName(e, expr, pairDef);
                        }
                        else
                        {
                            SetPairDefName(e, expr, pairDef);
                        }
                    }
                }
            }
            // The optional from-entity field comes after the members.
            ChangeCalcExpressionAsNeeded(FromEntityFieldName, e);
            foreach (RuleElementVersion versionDef in Versions)
                versionDef.HandleRuleRefactor(e);
        }

        /// <summary>
        /// Rewrites a member name only when the refactor actually changed its parsed expression.
        /// </summary>
        private void SetPairDefName(RuleRefactorEventArgs e, Expressions.Expression expression, NameExpressionPairDef pairDef)
        {
            if (TryChangeExpression(expression, e))
            {
                StringBuilder stringBuilder = new StringBuilder(100);
                expression.RootNode.BuildNodeExpression(ref stringBuilder, ref e.CultureState);
                pairDef.Name = stringBuilder.ToString();
            }
        }

        [CanBeNull]
        private IFieldOrParameterDef GetMyCollectionDef()
        {
            // Null when the name does not resolve or resolves to something that is not a field or
            // parameter.
            return base.FindDef(this.CollectionName) as IFieldOrParameterDef;
        }

        /// <summary>
        /// Meant to find the def that by the expression text passed to it.
        /// </summary>
        /// <param name="expressionText"> Represents the name that the method will try to attempt to find.</param>
        /// <returns>A def or null value.</returns>
        [CanBeNull]
        public override RuleRepositoryDefBase FindDef(string expressionText)
        {
            // Member names are looked up on the collection's entity or complex type first, and
            // fall back to the normal lookup.
            IFieldOrParameterDef param = GetMyCollectionDef();
            if (param != null && param.DataType == DataType.Entity)
            {
                EntityDef entityDef = GetRuleApp().Entities[param.DataTypeEntityName];
                if (entityDef != null)
                {
                    foreach (NameExpressionPairDef expressionPairDef in this.MemberValues)
                    {
                        // For entity collections a name resolves only if it is one of this
                        // action's member names and also a field of that entity.
                        if (expressionPairDef.Name == expressionText)
                        {
                            FieldDef fieldDef = entityDef.Fields[expressionText];
                            if (fieldDef != null)
                            {
                                return fieldDef;
                            }

                        }
                    }
                }
            }
            else if (param != null && param.DataType == DataType.Complex)
            {
                // For complex collections any field of the complex type resolves, whether or not
                // it is used as a member value.
                RuleRepositoryDefBase fieldDef = param.Fields[expressionText];
                if (fieldDef != null)
                {
                    return fieldDef;
                }
            }
            return base.FindDef(expressionText);
        }

        private static string ParentEntityName(RuleRepositoryDefBase def)
        {
            // Empty string when no EntityDef is found among the ancestors; compared with Equals,
            // it matches no entity name.
            if (def == null) return "";
            if (def is EntityDef) return def.Name;
            // Walks up the Parent chain to the nearest EntityDef.
            return ParentEntityName(def.Parent);
        }

        /// <summary>
        /// Validates a property on the element . 
        /// This method will verify if the given property name is CollectionName,
        /// if the name is not CollectionName then the method will call the base class's ValidateProperty method. 
        /// </summary>
        /// <param name="name">The name of the property to validate.</param>
        /// <returns>Any validation error.</returns>
        protected override string ValidateProperty(string name)
        {
            string result = null;
            // Only CollectionName has a rule of its own; whitespace-only names pass here but fail
            // CheckForValidationErrors.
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
        /// Verifies that the arguments pass into the method and the AddCollectionMemberActionDef's fields
        /// Do not have any differences.
        /// </summary>
        /// <param name="editedDef">AddCollectionMemberActionDef</param>
        /// <returns> A boolean of whether or not the differences was found. True or False.</returns>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            bool differenceFound = false;
            AddCollectionMemberActionDef that = (AddCollectionMemberActionDef)editedDef;
            if (CollectionName != that.CollectionName)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "collection name", CollectionName, that.CollectionName);
            }
            if (FromEntityFieldName.FormulaText != that.FromEntityFieldName.FormulaText)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "from entity field name", FromEntityFieldName.FormulaText, that.FromEntityFieldName.FormulaText);
            }
            if (this.CopyMode != that.CopyMode)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "copy mode", this.CopyMode.ToString(), that.CopyMode.ToString());
            }
            // When the counts differ only the count is reported; pairs are compared by position
            // only when the counts are equal.
            if (this.MemberValues.Count != that.MemberValues.Count)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "member values count", this.MemberValues.Count.ToString(), 
                    that.MemberValues.Count.ToString());
            }
            else
            {
                for (int i = 0; i < MemberValues.Count; i++)
                {
                    // Order matters: the same pairs in a different order are reported as changed.
                    if ((MemberValues[i].Name != that.MemberValues[i].Name)
                        || (MemberValues[i].ExpressionText != that.MemberValues[i].ExpressionText))
                    {
                        differenceFound = true;
                        AddStandardChangeMessage(messages, "member value", MemberValues[i].Name + " - " + MemberValues[i].ExpressionText,
                             that.MemberValues[i].Name + " - " + that.MemberValues[i].ExpressionText);
                    }
                }
            }
            return differenceFound;
        }

        /// <summary>
        /// A pair of string properties that represents an collection expression pair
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
                Collection.FormulaText = value;
                // A notification is raised even when the value is unchanged.
                OnPropertyChanged("CollectionName");
            }
        }

        /// <summary>
        /// string property representing the element type name.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return "Add Collection Member"; }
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
                    return "<Add Collection Member>";
                return "Add member to " + Collection.FormulaText;
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);
            // Blank or whitespace-only collection text is an error here, which is stricter than
            // ValidateProperty.
            if(string.IsNullOrWhiteSpace(Collection.FormulaText))
                errors.Add(RepositoryValidationErrors.TargetCollectionIsRequired(this));

            List<object> existingValues = new List<object>();
            foreach (NameExpressionPairDef memberValue in MemberValues)
            {
                // Each repeated name adds one error; a name seen three times gives two errors.
                if (existingValues.Contains(memberValue.Name))
                    errors.Add(RepositoryValidationErrors.DuplicateMemberFieldAssignment(this, memberValue.Name));
                else
                    existingValues.Add(memberValue.Name);

                // Assumes ExpressionText is not null; a value made only of whitespace counts as
                // blank.
                if (memberValue.ExpressionText.Trim().Length == 0)
                    errors.Add(RepositoryValidationErrors.BlankMemberFieldAssignment(this, memberValue.Name));
            }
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
                // Only the stored text is lowered, so an upper-case search text never matches.
                if (FromEntityFieldName.FormulaText.ToLower().IndexOf(searchText) > -1 ||
                    Collection.FormulaText.ToLower().IndexOf(searchText) > -1)
                    returnValue |= RuleTextSearchContext.Expressions;
            }

            return returnValue;
        }
        internal override bool SupportsPlatform(PlatformValidation platform, out IxbeLix.Repository.Infos.BuildErrorMessage error)
        {
            // Deep copy is refused on JavaScript and universal builds; the base class decides the
            // other cases.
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
