using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Classifications
{
    /// <summary>
    /// Represents a classification definition in the IxbeLix repository.
    /// </summary>
    [Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public sealed class ClassificationDef : RuleRepositoryDefBase, IHaveHintTable, INamedGuid, IPlatformSupport
    {
        private string _displayName;
        private string _expression;

        /// <summary>
        /// Whether the object is expected to be processed via ExecuteRuleTest().
        /// </summary>
        [XmlIgnore]
        public override Boolean IsTestableNode { get { return false; } }

        /// <summary>
        /// This is the friendly name for the classification, to use in IxbeLix Author and the IxbeLix Decision Service RESTful testing page. Set to the element name on save, if blank.
        /// </summary>
        public String DisplayName
        {
            get { return _displayName; }
            set
            {
                // Assigned before Name is derived, so the Name check below sees the new display
                // name. Only an unset Name is filled; an existing Name is never overwritten by
                // later display-name edits.
                _displayName = value;
                if (this.Name == null || this.Name == String.Empty)
                {
                    // A null display name leaves Name unset. Spaces are stripped, so "Gold
                    // Customer" yields the Name "GoldCustomer"; other characters pass through
                    // unchanged.
                    if (_displayName != null)
                        this.Name = _displayName.Replace(" ", String.Empty);
                }
                this.OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Statement affecting the status of a rule execution according the rule set.
        /// </summary>
        public String Expression
        {
            get { return GetStringFromInvariantCulture(_expression); }
            set
            {
                // Stored in invariant-culture form and converted back by the getter, so
                // comparisons and rewrites always work on the getter's form.
                _expression = SetStringToInvariantCulture(value);
                OnPropertyChanged("Expression");
            }
        }

        [XmlIgnore]
        public override RuleRepositoryDefCollection ParentCollection
        {
            // Null when unparented. Otherwise the parent's collection for this type, not a stored
            // reference.
            get { return (Parent == null ? null : Parent.GetChildCollection(typeof(ClassificationDef))); }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            // The final argument is passed as false to the name check.
            RepositoryValidation.CheckFor_BlankOrInvalidName(this, this.Name, false, errors);
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // A null expression is left untouched by every refactor type, including pruning.
            if(this.Expression != null)
            {
                // Pruning empties the expression without parsing it, so it still works when the
                // text no longer parses.
                if (e.RefactorType == RuleRefactorType.PruneSyntax)
                {
                    Expression = string.Empty;
                    return;
                }
                var replaceExp = new Expression(this.Expression, false);

                // The expression is rebuilt only when the refactor changed something; otherwise
                // the stored text stays exactly as written.
                if(TryChangeExpression(replaceExp, e))
                {
                    var newExp = new System.Text.StringBuilder(100);
                    // The rebuild uses the event's culture state, so the text is regenerated in
                    // the culture form the refactor carries.
                    replaceExp.RootNode.BuildNodeExpression(ref newExp, ref e.CultureState);
                    this.Expression = newExp.ToString();  
                }
            }
        }

        protected override Boolean FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            Boolean retVal = false;
            // The cast throws if the edited def is not a ClassificationDef; callers must compare
            // like with like.
            var toCheck = (ClassificationDef)editedDef;

            // Both properties are always checked, so one call can add up to two messages. It
            // returns true when either differs.
            if (this.DisplayName != toCheck.DisplayName)
            {
                retVal = true;
                AddStandardChangeMessage(messages, "Display Name", this.DisplayName, toCheck.DisplayName);
            }

            // Compared through the getter, so both sides are in the same culture form.
            if (this.Expression != toCheck.Expression)
            {
                retVal = true;
                AddStandardChangeMessage(messages, "expression", this.Expression, toCheck.Expression);
            }

            return retVal;
        }

        /// <summary>
        /// Clears all the entries in the Default Language Hint attribute table.
        /// </summary>
        public void ClearLanguageHintTable()
        {
            ((IHaveHintTable)this).HintTable.Clear();
        }

        // Explicit interface impl.
        XmlSerializableStringDictionary IHaveHintTable.HintTable
        {
            // The hint table lives in the Attributes entry under the reserved key, so clearing it
            // clears that entry.
            get { return this.Attributes[RuleRepositoryDefBase.ReservedIxbeLixTokenKey]; }
        }

        bool IPlatformSupport.SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error) => SupportsPlatform(platform, out error);

        internal bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            // The default enum value counts as supported, so an unspecified platform passes.
            if (PlatformValidation.IxbeLix == platform || default(PlatformValidation) == platform)
            {
                // On success the error is left at its default value and should not be read.
                error = default(BuildErrorMessage);
                return true;
            }

            // Every other platform gets this error, and its text always names JavaScript, even for
            // other platforms.
            error = AuthoringErrorMessages.Factory.PlatformNotSupportedClassification(PlatformValidation.JavaScript.ToString());

            return false;
        }

    }

    /// <summary>
    /// A collection of <see cref="ClassificationDef" />s.
    /// </summary>
    [Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClassificationDefCollection : RuleRepositoryDefCollection, IEnumerable<ClassificationDef>
    {
        /// <summary>
        /// Creates a new <see cref="ClassificationDefCollection" />
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ClassificationDefCollection() { }

        internal ClassificationDefCollection(IParent parent) : base(parent) { }

        /// <summary>
        /// Adds a new, preconfigured classification to the end of this collection.
        /// </summary>
        /// <param name="classification"></param>
        /// <returns></returns>
        public ClassificationDef Add(ClassificationDef classification)
        {
            // The base result is cast back, so the same classification is returned for chaining.
            return (ClassificationDef)base.Add(classification);
        }

        /// <summary>
        /// Adds a new classification to the end of this collection.
        /// </summary>
        /// <returns></returns>
        public ClassificationDef Add()
        {
            return Add(new ClassificationDef());
        }

        /// <summary>
        /// Gets/sets the specified index's classification.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new ClassificationDef this[int index]
        {
            get { return (ClassificationDef)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>
        /// Gets/sets the specified name's classification.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public new ClassificationDef this[String name]
        {
            get { return (ClassificationDef)base[name]; }
            set { base[name] = value; }
        }

        /// <summary>
        /// Gets/sets the specified id's classification.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public new ClassificationDef this[Guid id]
        {
            get { return (ClassificationDef)base[id]; }
            set { base[id] = value; }
        }

        IEnumerator<ClassificationDef> IEnumerable<ClassificationDef>.GetEnumerator()
        {
            // Lets typed foreach over the collection yield ClassificationDef without casts at each
            // call.
            return new IxbeLix.Common.Utilities.GenericEnumerator<ClassificationDef>(this);
        }
    }
}
