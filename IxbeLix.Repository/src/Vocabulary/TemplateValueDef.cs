/*
 * Records one use of a template: placeholder values keyed by placeholder name, the Guid of the
 * source template, and the type name of the action it compiles to. BuildActionDef finds the source
 * template, either as passed in or looked up in the rule application by that Guid, and lets it
 * build the concrete action from these values through IDynamicActionDef. HandleRuleRefactor keeps
 * the values in step with the template. When the template is removed, this value replaces itself
 * with a built action. When placeholders change, it reshapes the dictionary. When a placeholder is
 * renamed, it moves the value to the new key. Any other event rewrites each stored expression. A
 * "context" entry marks the value as used in a referenced context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.Vocabulary.DefTemplates;
using IxbeLix.Shared;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class TemplateValueDef : RuleElementDef
    {
        public TemplateValueDef() :
            base()
        {
            // Starting with an empty dictionary means a freshly constructed value can be read,
            // searched and compared without null checks; the setter can still replace it.
            _placeholderValues = new ExpressionDictionary();
        }

        private ExpressionDictionary _placeholderValues;
        public ExpressionDictionary PlaceholderValues
        {
            get => _placeholderValues;
            set
            {
                if (_placeholderValues != value)
                {
                    _placeholderValues = value;
                    OnPropertyChanged("PlaceholderValues");
                }
            }
        }

        /// <summary>
        /// Guid.Empty means no source template; CheckForValidationErrors reports it, and
        /// BuildActionDef's lookup then has nothing to find.
        /// </summary>
        private Guid _sourceTemplateGuid = Guid.Empty;
        public Guid SourceTemplateGuid
        {
            get => _sourceTemplateGuid;
            set
            {
                if (_sourceTemplateGuid != value)
                {
                    _sourceTemplateGuid = value;
                    OnPropertyChanged("SourceTemplateGuid");
                }
            }
        }

        public override RuleElementType RuleElementType => RuleElementType.TemplateValue;

        /// <summary>
        /// BuildActionDef resolves this name to a type, and it proceeds only when that type derives
        /// from RuleActionDef.
        /// </summary>
        private string _compiledTypeName;
        public string CompiledTypeName
        {
            get => _compiledTypeName;
            set
            {
                if (_compiledTypeName != value)
                {
                    _compiledTypeName = value;
                    OnPropertyChanged("CompiledTypeName");
                }
            }
        }

        [XmlIgnore]
        public Type CompiledType
        {
            // Write-only. It stores the assembly-qualified name with the strong-name parts
            // removed. The assigned Type must be non-null, because its AssemblyQualifiedName is
            // read.
            set => _compiledTypeName = StripStrongName(value.AssemblyQualifiedName);
        }

        /// <summary>
        /// Keeps the text before the second comma. For example, "Ns.Type, Asm, Version=x,
        /// Culture=y" becomes "Ns.Type, Asm". With one comma or none, the second IndexOf returns
        /// -1, which is not greater than the first result, so the string is returned unchanged.
        /// </summary>
        internal static string StripStrongName(string assemblyQualifiedName)
        {
            int cmNameStart = assemblyQualifiedName.IndexOf(',');
            int cmStrongNameStart = assemblyQualifiedName.IndexOf(',', cmNameStart + 1);

            if (cmStrongNameStart > cmNameStart)
            {
                // -- if strong name exists, drop it
                return assemblyQualifiedName.Substring(0, cmStrongNameStart);
            }
            else
            {
                // -- if no strong name, return type as is
                return assemblyQualifiedName;
            }
        }

        /// <summary>
        /// Asks the parent for its RuleElementDef collection, so this value must already be
        /// attached to a parent.
        /// </summary>
        [XmlIgnore]
        public override RuleRepositoryDefCollection ParentCollection => Parent.GetChildCollection(typeof(RuleElementDef));

        /// <summary>
        /// Returns null in any of these cases: the compiled type does not resolve, or is not a
        /// RuleActionDef subclass; no source template is passed and none is found by
        /// SourceTemplateGuid in the rule app; or the source does not implement IDynamicActionDef.
        /// The rule-app lookup runs only when sourceDef is null.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RuleActionDef BuildActionDef(RuleRepositoryDefBase sourceDef)
        {
            Type valueDefType = TypeUtils.GetTypeThrowNonPublic(_compiledTypeName);
            if (valueDefType != null && valueDefType.IsSubclassOf(typeof(RuleActionDef)))
            {
                if (sourceDef == null)
                {
                    RuleApplicationDef ruleApp = GetRuleApp();
                    if (ruleApp != null)
                        sourceDef = ruleApp.LookupItem(SourceTemplateGuid);
                }

                if (sourceDef != null && sourceDef is IDynamicActionDef)
                {
                    IDynamicActionDef templateDef = (IDynamicActionDef)sourceDef;
                    return templateDef.BuildActionDef(this);
                }
            }

            return null;
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            switch (e.RefactorType)
            {
                // The removed template is passed straight in, so the action can be built even
                // though a lookup by Guid may no longer find it. On success the value replaces
                // itself and returns. If nothing is built, the value is left as it was.
                case RuleRefactorType.DefTemplateRemoved:
                    {
                        DefTemplateRemovedRefactorEventArgs removedArgs = (DefTemplateRemovedRefactorEventArgs)e;
                        if (removedArgs.Def.Guid == _sourceTemplateGuid)
                        {
                            RuleActionDef ruleAction = BuildActionDef(removedArgs.Def);
                            if (ruleAction != null)
                            {
                                ReplaceWith(ruleAction);
                                return;
                            }
                        }

                        break;
                    }
                case RuleRefactorType.DefTemplatePlaceholdersChanged:
                    {
                        DefTemplatePlaceholdersRefactorEventArgs evt = (DefTemplatePlaceholdersRefactorEventArgs)e;
                        if (evt.Def.Guid == _sourceTemplateGuid)
                        {
                            string value;
                            // Rebuilds the dictionary from the template's current placeholder
                            // list. Values are kept by name, new placeholders get an empty string,
                            // and keys the template no longer has are dropped. For example, old
                            // {A:"x", B:"y"} with new placeholders A and C gives {A:"x", C:""}.
                            ExpressionDictionary newDictionary = new ExpressionDictionary();
                            #region Copy over values from _placeholderValues where placeholders match in templates by DefTemplate and Value, remove any extras or missing values.

                            // -- Copy any existing argument values from old pattern
                            foreach (TemplatePlaceholderDef placeholderDef in evt.Def.Placeholders)
                            {
                                if (_placeholderValues.TryGetValue(placeholderDef.Name, out value))
                                {
                                    newDictionary.Add(placeholderDef.Name, value);
                                }
                                else
                                {
                                    newDictionary.Add(placeholderDef.Name, String.Empty);
                                }
                            }

                            // The "context" entry survives only when the template scope includes
                            // Referenced. An existing context value is carried over. Otherwise an
                            // empty one is added, unless the template is also Local-scoped and
                            // this value sits under the template's vocabulary owner; in that case
                            // the value stays without context and counts as a local use.
                            if ((evt.Def.TemplateScope & TemplateScope.Referenced) == TemplateScope.Referenced)
                            {
                                if (_placeholderValues.TryGetValue("context", out value))
                                {
                                    newDictionary.Add("context", value);
                                }
                                else if ((evt.Def.TemplateScope & TemplateScope.Local) != TemplateScope.Local || !IsLocalScopeUsage(evt.Def))
                                {
                                    // -- "context" belongs to the the ReferencedContext scope by definition, and should never be null. Initialize it if it does not exist.
                                    newDictionary.Add("context", String.Empty);
                                }
                            }

                            // The field is assigned directly, so this replacement raises no
                            // PlaceholderValues change notification.
                            _placeholderValues = newDictionary;
                            #endregion
                        }

                        break;
                    }
                case RuleRefactorType.PlaceholderNameChanged:
                    {
                        PlaceholderNameRefactorEventArgs evt = (PlaceholderNameRefactorEventArgs)e;
                        // Acts only on values of the renamed placeholder's own template that hold
                        // the old key. The stored expression moves unchanged to the new key.
                        if (SourceTemplateGuid == evt.TemplateDef.Guid && _placeholderValues.ContainsKey(evt.OldName))
                        {
                            string value = _placeholderValues[evt.OldName];
                            _placeholderValues.Remove(evt.OldName);
                            _placeholderValues.Add(evt.NewName, value);
                        }
                        break;
                    }
                default:
                    {
                        // The keys are copied to a list first, so that writing back into the
                        // dictionary does not happen while it is being enumerated.
                        // ChangeStringExpressionAsNeeded returns true when it changed the
                        // expression, and only then is the new text stored.
                        List<string> placeholders = new List<string>(_placeholderValues.Keys);
                        for (int i = 0; i < placeholders.Count; i++)
                        {
                            string expression = _placeholderValues[placeholders[i]];
                            if (ChangeStringExpressionAsNeeded(ref expression, e))
                                _placeholderValues[placeholders[i]] = expression;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Walks up from the template to the nearest IContainsVocabulary ancestor, or the template
        /// itself if it is one. It then walks up from this value's parent, comparing Guids, and
        /// returns true on the first match. The first loop relies on such an ancestor existing.
        /// </summary>
        private bool IsLocalScopeUsage(DefTemplateBaseDef sourceTemplate)
        {
            // -- If the TemplateValueDef is found to be contained anywhere inside the same IContainsVocabulary heirarchy as it's sourceTemplate, then it is defacto being used in Local context. 
            RuleRepositoryDefBase localParent = sourceTemplate;
            while (!(localParent is IContainsVocabulary)) // We expect localParent to always be found before reaching the end of structures and throwing a NullException.
            {
                localParent = localParent.Parent;
            }

            // -- Now that we have the parent that established the scope for the sourceTemplate, we iterate up our tree to see if we are contained within.
            RuleRepositoryDefBase tempDef = localParent;
            RuleRepositoryDefBase tempParent = this;
            while (tempParent != null)
            {
                tempParent = tempParent.Parent;
                if (tempParent != null && tempParent.Guid == tempDef.Guid)
                {
                    return true;
                }
            }

            return false;
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // Both the source template Guid and the compiled type name are needed for
            // BuildActionDef to produce an action, so each missing one adds its own error.
            if (SourceTemplateGuid == Guid.Empty)
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "SourceTemplateGuid is required."));

            if (CompiledTypeName == null || CompiledTypeName.Length == 0)
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "CompiledTypeName is required."));
        }

        /// <summary>
        /// Placeholders are searched only when recursing. A key or value matches only when the
        /// entry's value is non-empty. The key and value are lowercased before IndexOf, and
        /// searchText is used as passed.
        /// </summary>
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            if (recurseIntoChildren)
            {
                foreach (KeyValuePair<string, string> item in _placeholderValues)
                {
                    if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name &&
                        !string.IsNullOrEmpty(item.Value) &&
                        item.Key.ToLower().IndexOf(searchText) > -1)
                    {
                        result = result | RuleTextSearchContext.Name;
                    }

                    if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions &&
                        !string.IsNullOrEmpty(item.Value) &&
                        item.Value.ToLower().IndexOf(searchText) > -1)
                    {
                        result = result | RuleTextSearchContext.Expressions;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Keys on both sides are sorted and compared by position; the base comparison is not
        /// called. At each shared index, a different name is reported; otherwise a different value
        /// is reported. When the counts differ, changes are always reported and the extra keys are
        /// listed as "[Removed]" or "[Not Present]". For example, this {a,b,c} against other {a,c}
        /// compares a's values, reports name b against c at index 1, then lists c's value as
        /// removed at index 2.
        /// </summary>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool hasChanges = false;
            TemplateValueDef otherTemplateValueDef = (TemplateValueDef)editedDef;

            int thisFieldCount = this.PlaceholderValues.Count;
            int otherFieldCount = otherTemplateValueDef.PlaceholderValues.Count;

            List<string> thisKeys = new List<string>(this.PlaceholderValues.Keys);
            thisKeys.Sort();

            List<string> otherKeys = new List<string>(otherTemplateValueDef.PlaceholderValues.Keys);
            otherKeys.Sort();

            if (thisFieldCount == otherFieldCount)
            {
                for (int i = 0; i < thisFieldCount; ++i)
                {
                    if (thisKeys[i] != otherKeys[i])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder name " + i, thisKeys[i], otherKeys[i]);
                    }
                    else if (this.PlaceholderValues[thisKeys[i]] != otherTemplateValueDef.PlaceholderValues[otherKeys[i]])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder value " + i, this.PlaceholderValues[thisKeys[i]], otherTemplateValueDef.PlaceholderValues[otherKeys[i]]);
                    }
                }
            }
            else if (thisFieldCount > otherFieldCount)
            {
                hasChanges = true;
                int i = 0;
                for (; i < otherFieldCount; ++i)
                {
                    if (thisKeys[i] != otherKeys[i])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder name " + i, thisKeys[i], otherKeys[i]);
                    }
                    else if (this.PlaceholderValues[thisKeys[i]] != otherTemplateValueDef.PlaceholderValues[otherKeys[i]])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder value " + i, this.PlaceholderValues[thisKeys[i]], otherTemplateValueDef.PlaceholderValues[otherKeys[i]]);
                    }
                }

                for (; i < thisFieldCount; ++i)
                {
                    AddStandardChangeMessage(messages, "field name " + i, this.PlaceholderValues[thisKeys[i]], "[Removed]");
                }
            }
            else
            {
                hasChanges = true;
                int i = 0;
                for (; i < thisFieldCount; ++i)
                {
                    if (thisKeys[i] != otherKeys[i])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder name " + i, thisKeys[i], otherKeys[i]);
                    }
                    else if (this.PlaceholderValues[thisKeys[i]] != otherTemplateValueDef.PlaceholderValues[otherKeys[i]])
                    {
                        hasChanges = true;
                        AddStandardChangeMessage(messages, "placeholder value " + i, this.PlaceholderValues[thisKeys[i]], otherTemplateValueDef.PlaceholderValues[otherKeys[i]]);
                    }
                }

                for (; i < otherFieldCount; ++i)
                {
                    AddStandardChangeMessage(messages, "field name " + i, "[Not Present]", otherTemplateValueDef.PlaceholderValues[otherKeys[i]]);
                }
            }

            return hasChanges;
        }

        /// <summary>
        /// A template value may be placed under any parent; the getter returns true
        /// unconditionally.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public override bool IsAllowedInParentContext => true;

        /// <summary>
        /// True whenever a "context" key exists, even with an empty value; the out parameter
        /// receives that value, or null when the key is absent.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal bool IsInReferencedContext(out string contextExpression) => PlaceholderValues.TryGetValue("context", out contextExpression);

    }
}
