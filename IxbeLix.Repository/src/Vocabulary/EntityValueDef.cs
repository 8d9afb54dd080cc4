/*
 * Holds a placeholder value that names an entity. It supplies the name-based validation, text
 * search, change detection and rename tracking for that name. The same name is returned as
 * DisplayName, so a rename picked up by HandleRuleRefactor also changes what is displayed. Rule
 * functions see this value as a Field.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class EntityValueDef : PlaceholderValueDef
    {
        /// <summary>
        /// The entity's name as a string; it is empty after the default constructor and is then
        /// flagged by validation.
        /// </summary>
        private string _entityName;

        public EntityValueDef()
            : this(String.Empty)
        {
        }

        public EntityValueDef(string entityName)
        {
            _entityName = entityName;
        }

        public string EntityName
        {
            get { return _entityName; }
            set
            {
                // Skips the assignment and the notification when the value is unchanged.
                if (_entityName != value)
                {
                    _entityName = value;
                    OnPropertyChanged("EntityName");
                }
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    DefNameRefactorEventArgs args = (DefNameRefactorEventArgs)e;
                    // Only a rename of an EntityDef whose old name equals the stored name exactly,
                    // case included, updates it; this goes through the setter, so PropertyChanged
                    // is raised.
                    if (args.Def is EntityDef && EntityName == args.OldName)
                    {
                        EntityName = args.NewName;
                    }
                    break;
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // Null and empty both add an error; whitespace-only names pass.
            if (EntityName == null || EntityName.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "FullName is required."));
            }
        }

        [return: SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "searchMode is never null, the switch statement will throw ArgumentNullException if it is null")]
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // Only the stored name is lowercased, so the match is case-insensitive only when
                // searchText is already lowercase; for example, "cust" finds "Customer".
                if (EntityName.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            }
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            // The cast throws InvalidCastException if the edited def is a different placeholder
            // kind.
            EntityValueDef editedDefAsConcreteType = (EntityValueDef)editedDef;

            if (EntityName != editedDefAsConcreteType.EntityName)
            {
                result = true;
                AddStandardChangeMessage(messages, "full name", EntityName, editedDefAsConcreteType.EntityName);
            }

            return result;
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.Entity; } }

        /// <summary>
        /// Hidden from editor IntelliSense while staying public for the override.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType
        {
            get { return RuleFunctionDataType.Field; }
        }

        /// <summary>
        /// Display follows the entity name, so an empty name shows as empty.
        /// </summary>
        public override string DisplayName { get { return EntityName; } }
    }
}
