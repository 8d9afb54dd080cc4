/*
 * Represents an impersonation that refers to an entity by its name string. Validation, name
 * search, change detection and refactor tracking are all built around that name.
 * HandleRuleRefactor keeps the stored name in step when an EntityDef is renamed, and it goes
 * through the EntityName setter so PropertyChanged fires. Validation requires a non-empty name,
 * which the parameterless constructor does not supply. The rule function data type is always
 * Field, whichever entity is named.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class EntityImpersonationDef : ImpersonationDef
    {
        /// <summary>
        /// Holds the entity's name rather than a reference to the entity; the empty string set by
        /// the default constructor counts as missing during validation.
        /// </summary>
        private string _entityName;

        public EntityImpersonationDef()
            : this(String.Empty)
        {
        }

        public EntityImpersonationDef(string entityName)
        {
            _entityName = entityName;
        }

        public override bool Equals(object obj)
        {
            EntityImpersonationDef def = obj as EntityImpersonationDef;
            if (def != null)
            {
                // String == is an ordinal, case-sensitive comparison, so "Order" and "order" are
                // not equal.
                return def._entityName == _entityName;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the base class, not from the entity name.
            return base.GetHashCode();
        }

        public string EntityName
        {
            get { return _entityName; }
            set
            {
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
                    // Acts only on renames of entity definitions whose old name matches the stored
                    // name exactly; other refactor types fall through the switch untouched.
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

            // Null and empty both fail; a whitespace name such as " " has length 1 and passes.
            if (EntityName == null || EntityName.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "FullName is required."));
            }
        }

        [return: SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "searchMode is never null, the switch statement will throw ArgumentNullException if it is null")]
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // The entity name is lowercased but searchText is used as given, so "Order" is found
            // by "ord" but not by "Ord". The Name flag is OR-ed onto whatever the base search
            // already found.
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name && EntityName.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            // Direct cast, so the edited def must be an EntityImpersonationDef.
            EntityImpersonationDef editedDefAsConcreteType = (EntityImpersonationDef)editedDef;
            if (EntityName != editedDefAsConcreteType.EntityName)
            {
                result = true;
                AddStandardChangeMessage(messages, "full name", EntityName, editedDefAsConcreteType.EntityName);
            }
            return result;
        }

        public override ImpersonationDefType ImpersonationDefType { get { return ImpersonationDefType.Entity; } }

        internal override RuleFunctionDataType RuleFunctionDataType
        {
            // Constant, so two entity impersonations always agree on this value.
            get { return RuleFunctionDataType.Field; }
        }
    }
}
