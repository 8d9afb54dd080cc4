/*
 * Wraps one rule element in a language rule: the wrapper hands the element's child collections,
 * text search, renames and refactors through to it, while keeping its own versions, attributes and
 * date-field settings for version resolution. ConvertToSyntax first rewrites template values
 * inside the wrapped tree into action definitions. It then returns a copy of the wrapped element
 * that carries the wrapper's name, activity, security, categories, attributes, comments and
 * versions. EnsureTemplateValueDefSourceTemplateGuid re-links template values whose source
 * template GUID no longer resolves, by matching type name and placeholder names. XML reading and
 * writing go through RuleXmlReader and RuleXmlWriter, and the schema is loaded from embedded
 * resources.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using System.Xml.Serialization;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Represents a language rule that is independent of a specific target language.&#160; A language rule is a wrapper class for a rule element.
	/// </summary>
	[XmlSchemaProvider("GetXmlSchema"), Serializable]
	public class LanguageRuleDef : RuleElementDef, IContainsContextVersionSettings, IXmlSerializable
	{
		/// <summary>
		/// Null until assigned; several members below treat a null wrapped element as having no
		/// children or nothing to convert.
		/// </summary>
		private RuleElementDef _ruleElement = null;
		private string _versionEffectiveDateFieldName = null;
		private string _versionCreatedDateFieldName = null;
		/// <summary>
		/// A plain stored flag; no logic in this class sets or reads it.
		/// </summary>
		private bool _hasContextVersionSettings;

		public LanguageRuleDef() { }
		public LanguageRuleDef(string name) : base(name) { }

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);

			RepositoryValidation.CheckFor_InvalidName(this, false, Name, false, errors);

			// With no versions, only the name checks above apply.
			if (Versions.Count == 0)
				return;

			// Maps each version name to "false" until its duplicate has been reported, then to
			// "true", so each duplicate name yields one error. For example, with versions A, A, A:
			// the first adds the entry, the second reports and flags it, and the third adds
			// nothing.
			var dupNames = new Dictionary<string, string>();
			
			//Ensure no duplicate Version Names
			foreach (var ver in Versions)
			{
				string foundName;
				if (!dupNames.TryGetValue(ver.Name, out foundName))
				{
					dupNames.Add(ver.Name, "false");
				}
				else if (!Convert.ToBoolean(foundName))
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Duplicate version name '" + ver.Name + "' on 2 or more RuleVersions."));
					dupNames[ver.Name] = "true";
				}

				// The reused variable now holds the validation message; a non-null result means
				// the name is invalid.
				foundName = RuleAppValidation.ValidateName(ver.Name, true);
				if (foundName != null)
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, foundName + " .Details: Invalid version name: " + ver.Name));
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void AssignNewGuids()
		{
			// The wrapped element gets a fresh GUID as well, before the base class assigns this
			// wrapper's own.
			if (RuleElement != null)
				RuleElement.Guid = Guid.NewGuid();
			base.AssignNewGuids();
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// The wrapped element's own collections are returned as the wrapper's, so the wrapped
			// element itself is not among the children.
			if (RuleElement == null)
				return EmptyDefCollectionArray;
			return RuleElement.GetAllChildCollections();
		}

		/// <summary>
		/// Gets the authoring element type name which is descriptive of the element type.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringElementTypeName => "Language Rule";

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
					throw new RuleException("Parent has not been set for '" + Name + "'");
				return Parent.GetChildCollection(typeof (RuleElementDef));
			}
		}

		protected internal override void OnRenamed(RuleRepositoryDefRenameEventArgs e)
		{
			// Keeps the wrapped element's name equal to the wrapper's after a rename.
			base.OnRenamed(e);
			if (RuleElement != null)
				RuleElement.Name = e.NewName;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			switch (e.RefactorType)
			{
				case RuleRefactorType.DefRenaming:
					var defRename = (DefNameRefactorEventArgs)e;
					// When an entity is renamed inside an independent rule set, parameter type
					// names that match the old name are updated by deferred callbacks run after
					// the rename. The wrapped element and its tokens are not visited in that
					// branch.
					if (defRename.Def as EntityDef != null && ThisRuleSet != null && ThisRuleSet.IsIndependent)
					{
						for (var paramIndex = 0; paramIndex < ThisRuleSet.Parameters.Count; paramIndex++)
						{
							var parameterDef = ThisRuleSet.Parameters[paramIndex];
							if (parameterDef.DataTypeEntityName == defRename.OldName)
							{
								// The parameter variable is declared inside the loop, so each
								// callback captures its own parameter.
								defRename.AfterRenamedCallbacks.Add(() => parameterDef.DataTypeEntityName = defRename.NewName);
							}
						}
					}
					else
					{
						// Clears reserved token values that contain a dot and the old full name.
						// For example, the token Order.Total is cleared when Order is renamed,
						// while a value with no dot is left alone.
						foreach (XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem attrRuleToken in Attributes[ReservedIxbeLixTokenKey])
						{
							if (attrRuleToken.Value == null)
								continue;
							if (attrRuleToken.Value.IndexOf('.') < 0)
								continue;
							if (!attrRuleToken.Value.Contains(defRename.OldFullName))
								continue;
							attrRuleToken.Value = null;
						}
						if (RuleElement != null)
							RuleElement.HandleRuleRefactor(e);
					}
					return;

				// Each version's rule element is parented to the wrapper's parent only for its own
				// refactor, so names resolve in the wrapper's context. The finally block detaches
				// it again even if the refactor throws.
				default:
					if (RuleElement != null)
						RuleElement.HandleRuleRefactor(e);
					foreach (var ruleVersion in Versions)
					{
						try
						{
							ruleVersion.RuleElement.SetParent(null);
							ruleVersion.RuleElement.SetParent(Parent);
							ruleVersion.HandleRuleRefactor(e);
						}
						finally
						{
							ruleVersion.RuleElement.SetParent(null);
						}
					}
					break;
			}
		}

		protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// Determine if something other than settings for 
			// versions has changed on the language rule.

			var thisCopy = (LanguageRuleDef)MemberwiseClone();
			// Shallow clones keep the originals untouched while the parent, security and
			// version-token attributes are stripped from the comparison.
			var editedCopy = (LanguageRuleDef)((LanguageRuleDef)editedDef).MemberwiseClone();

			thisCopy.SetParent(null);
			editedCopy.SetParent(null);
			thisCopy.SecurityPermissions = EmptySecurityPermissionCollection;
			editedCopy.SecurityPermissions = EmptySecurityPermissionCollection;
			// Ignore the version and condition placeholder settings since they are managed
			// through the VersionManager dialog
			thisCopy.Attributes = Attributes.Copy();
			thisCopy.Attributes.Remove(ReservedIxbeLixTokenKey);
			editedCopy.Attributes = editedDef.Attributes.Copy();
			editedCopy.Attributes.Remove(ReservedIxbeLixTokenKey);
			// Any difference in the remaining content string counts as modified.
			return (thisCopy.GetContentStringCode(forSecurity) != editedCopy.GetContentStringCode(forSecurity));
		}

		/// <summary>
		/// Specifies whether the element allows RuleElements to be parented as children of the element.
		/// </summary>
		public override bool IsAuthoringContainer => true;

		/// <summary>
		/// Gets the rule element type.
		/// </summary>
		[XmlAttribute]
		public override RuleElementType RuleElementType => RuleElementType.LanguageRule;

		/// <summary>
		/// The wrapper is accepted in any parent context.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public override bool IsAllowedInParentContext => true;

		/// <summary>
		/// Gets or sets the rule element wrapped by the current instance.&#160; Returns null if not set.
		/// </summary>
		[ModelProperty]
		public RuleElementDef RuleElement
		{
			get { return _ruleElement; }
			set
			{
				// A change notification fires only when the reference changes. A non-null value is
				// still reparented on every assignment.
				if (!ReferenceEquals(_ruleElement, value))
				{                   
					_ruleElement = value;
					OnPropertyChanged("RuleElement");
				}
				
				if (value != null)
				{
					value.SetParent(this);

					// wire name so it can be used for authoring and at runtime for serialization.
					if (string.IsNullOrEmpty(value.Name))
						value.Name = Name;
				}
			}
		}

		/// <summary>
		/// Specifies whether the rule has version settings.
		/// </summary>
		public bool HasContextVersionSettings
		{
			get { return _hasContextVersionSettings; }
			set { _hasContextVersionSettings = value; }
		}
		
		/// <summary>
		/// Gets or sets the field name that will be used to evaluate the effective date when resolving a version.
		/// </summary>
		public string VersionEffectiveDateFieldName
		{
			// A null or empty stored value reads as "Today()"; otherwise the value is converted
			// back from its invariant-culture storage form, and the setter stores that form.
			get { return string.IsNullOrEmpty(_versionEffectiveDateFieldName) ? "Today()" : GetStringFromInvariantCulture(this._versionEffectiveDateFieldName); }
			set { this._versionEffectiveDateFieldName = SetStringToInvariantCulture(value); }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionEffectiveDateFieldNameSpecified
		{
			// XmlSerializer omits the property when this is false, so both an unset value and a
			// literal "Today()" are left out of the XML.
			get { return this.VersionEffectiveDateFieldName != "Today()"; }
		}

		/// <summary>
		/// Gets or sets the field name that will be used to evaluate the created date when resolving a version.
		/// </summary>
		public string VersionCreatedDateFieldName
		{
			// Same defaulting and culture conversion as the effective-date field name.
			get { return string.IsNullOrEmpty(_versionCreatedDateFieldName) ? "Today()" : GetStringFromInvariantCulture(this._versionCreatedDateFieldName); }
			set { this._versionCreatedDateFieldName = SetStringToInvariantCulture(value); }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionCreatedDateFieldNameSpecified
		{
			get { return this.VersionCreatedDateFieldName != "Today()"; }
		}

		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			// Results from the wrapper and the wrapped element are combined with a bitwise OR;
			// recursion is passed through unchanged.
			var foundOn = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if (RuleElement == null)
				return foundOn;
			return foundOn | RuleElement.ContainsText(searchMode, searchText, recurseIntoChildren);
		}

		/// <summary>
		/// Constructs the language-specific rule element.&#160; If Unknown, returns NULL.  May throw exceptions.
		/// </summary>
		public RuleElementDef ConvertToSyntax()
		{
			return ConvertToSyntax(this);
		}

		private static RuleElementDef ConvertToSyntax(LanguageRuleDef languageRuleDef)
		{
			// Returns null when nothing is wrapped.
			RuleElementDef ret = null;

			if (languageRuleDef.RuleElement != null)
			{
				// This pass changes the wrapped tree itself before it is copied: each template
				// value that builds an action is replaced by that action.
				RecurseRuleElements(languageRuleDef.RuleElement, rule =>
				{
					if (rule.RuleElementType == RuleElementType.TemplateValue)
					{
						// Convert template value into action def
						var templateValueDef = (TemplateValueDef) rule;
						var actionDef = templateValueDef.BuildActionDef(null);
						if (actionDef != null)
						{
							rule.ReplaceWith(actionDef);

							// Stash TemplateValueDef as string on new action def for easy conversion back to TemplateValueDef later...
							string templateValueDefAsString = XmlSerializationUtility.ObjectToXMLEx(templateValueDef);
							// The serialized template value is stored under the conversion key so
							// the action can be turned back into a template value later.
							actionDef.Attributes[ReservedIxbeLixTemplateConversionKey][ReservedIxbeLixTemplateConversionKey.Name] = templateValueDefAsString;
						}
					}
				});

				// Metadata on the copy comes from the wrapper, not from the wrapped element.
				ret = (RuleElementDef) languageRuleDef.RuleElement.Copy();
				ret.Name = languageRuleDef.Name;
				ret.IsActive = languageRuleDef.IsActive;
				if (languageRuleDef.SecurityPermissionsSpecified)
				{
					// Labeling the security permissions collection as being new makes it
					// so that we can uniquely identify this information during the sync process.
					ret.SecurityPermissions = new SecurityPermissionCollection();
					ret.SecurityPermissions.AddRange(languageRuleDef.SecurityPermissions);
				}
				ret.AssignedCategories = languageRuleDef.AssignedCategories;

				// Preserve any template conversion entries contained in the transform.
				var reservedIxbeLixTokens = ret.Attributes[ReservedIxbeLixTemplateConversionKey];
				// Conversion entries on the copy are merged into the wrapper's attributes for keys
				// not already there. The wrapper's attributes are then assigned to the result, so
				// this merge is what carries those entries over.
				if (reservedIxbeLixTokens != null && reservedIxbeLixTokens.Count > 0)
				{
					foreach (XmlSerializableStringDictionary.XmlSerializableStringDictionaryItem xmlSerializableStringDictionaryItem in reservedIxbeLixTokens)
					{
						if (!languageRuleDef.Attributes[ReservedIxbeLixTemplateConversionKey].Contains(xmlSerializableStringDictionaryItem.Key))
							languageRuleDef.Attributes[ReservedIxbeLixTemplateConversionKey].Add(xmlSerializableStringDictionaryItem);
					}
				}
				ret.Attributes = languageRuleDef.Attributes;

				ret.Comments = languageRuleDef.Comments;

				// Preserve any versions defined on the transform.
				PreserveVersions(languageRuleDef, ret);
			}
			return ret;
		}

		private static void RecurseRuleElements(RuleElementDef rule, Action<RuleElementDef> itemAction)
		{
			// Visits elements pre-order, entering only RuleElementDefCollection children. Count is
			// read on every pass through the loop. A null action does nothing.
			if (itemAction == null)
				return;

			itemAction(rule);
			foreach (var nextCollection in rule.GetAllChildCollections())
			{
				if (nextCollection is RuleElementDefCollection)
				{
					var collection = (RuleElementDefCollection) nextCollection;
					for (int i = 0; i < collection.Count; i++)
					{
						RecurseRuleElements(collection[i], itemAction);
					}
				}
			}
		}

		private static void PreserveVersions(LanguageRuleDef languageRuleDef, RuleElementDef ruleElementDef)
		{
			// Versions are copied only when the wrapper explicitly specifies them.
			if (languageRuleDef.VersionsSpecified)
				ruleElementDef.Versions = languageRuleDef.Versions.Copy();
			
			// Preserve any versions defined for placeholder values contained on the transform
			if (languageRuleDef.Attributes[ReservedIxbeLixVersionConversionKey] != null && languageRuleDef.Attributes[ReservedIxbeLixVersionConversionKey].Count > 0 )
			{
				// XML stored under the version conversion key's name is deserialized into
				// versions. These go on the Condition of a simple rule or the Value of a set-value
				// action; other element types ignore them.
				string ruleElementDefAsString = languageRuleDef.Attributes[ReservedIxbeLixVersionConversionKey][ReservedIxbeLixVersionConversionKey.Name];
				if (ruleElementDefAsString != null)
				{
					var conditionRuleVersions = (RuleVersionCollection) XmlSerializationUtility.GetObjectFromXmlStringEx(ruleElementDefAsString, typeof (RuleVersionCollection));
					if (conditionRuleVersions != null && conditionRuleVersions.Count> 0)
					{
						var simpleRuleDef = ruleElementDef as SimpleRuleDef;
						if (simpleRuleDef != null)
						{
							simpleRuleDef.Condition.Versions = conditionRuleVersions;
						}
						else
						{
							var setValueActionDef = ruleElementDef as SetValueActionDef;
							if (setValueActionDef != null)
							{
								setValueActionDef.Value.Versions = conditionRuleVersions;
							}
						}
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnsureTemplateValueDefSourceTemplateGuid(RuleApplicationDef ruleApp)
		{
			// Any stops at the first template value that cannot be linked, and that failure
			// throws.
			if (GetChildDefsByType<TemplateValueDef>().Any((templateValue) => !EnsureTemplateValueDefSourceTemplateGuid(templateValue, ruleApp)))
				throw new Exception($"Could not find a matching vocabulary template for Language Rule '{this.Name}'.");
		}

		private bool EnsureTemplateValueDefSourceTemplateGuid(TemplateValueDef templateValue, RuleApplicationDef ruleApp)
		{
			// A GUID that still resolves needs no work; otherwise a template must match the
			// compiled type name and placeholder count.
			if (ruleApp.LookupItem(templateValue.SourceTemplateGuid) == null)
			{
				var templates = ruleApp.GetChildDefsByType<DefTemplateBaseDef>();

				foreach (var template in templates)
				{
					if (templateValue.CompiledTypeName == TemplateValueDef.StripStrongName(template.TemplateType.GetCompiledType().AssemblyQualifiedName)
						&& templateValue.PlaceholderValues.Count == template.Placeholders.Count)
					{
						bool placeholdersMatch = true;
						// Placeholder names are compared by position. A template whose
						// placeholders hold the same names in a different order does not match.
						var valuePlaceholders = templateValue.PlaceholderValues.Keys.ToList();
						for (int i = 0; i < valuePlaceholders.Count; i++)
						{
							var valuePlaceholderName = valuePlaceholders[i];
							var templatePlaceholder = template.Placeholders[i];
							if (valuePlaceholderName != templatePlaceholder.Name)
							{
								placeholdersMatch = false;
								break;
							}
						}

						if (placeholdersMatch)
						{
							// A match is rejected with an exception if another template also
							// passes the ambiguity check; otherwise its GUID is recorded.
							if (DoesAmbiguousTemplateDefExist(templates.Where((source) => source != template).ToList(), template))
								throw new Exception($"Could not disambiguate between two or more vocabulary templates for Language Rule '{this.Name}'.");

							templateValue.SourceTemplateGuid = template.Guid;
							return true;
						}
					}
				}
			}
			else
				return true;

			// Reached when no template matches; the public caller then throws.
			return false;
		}

		private bool DoesAmbiguousTemplateDefExist(List<DefTemplateBaseDef> templates, DefTemplateBaseDef template)
		{
			// True when another template has the same assembly-qualified compiled type and
			// placeholder count and its names pass the nested All comparison. Two same-type
			// templates with no placeholders count as ambiguous because All is true on an empty
			// list.
			return templates.Any(otherTemplate => otherTemplate.TemplateType.GetCompiledType().AssemblyQualifiedName == template.TemplateType.GetCompiledType().AssemblyQualifiedName
				&& otherTemplate.Placeholders.Count == template.Placeholders.Count
				&& otherTemplate.Placeholders.All((otph) => template.Placeholders.All((tph) => otph.Name == tph.Name)));
		}

		#region Schema stuff

		public static XmlQualifiedName GetXmlSchema(XmlSchemaSet xs)
		{
			// Both embedded schemas are added to the set, and the returned qualified name tells
			// XmlSerializer which schema type describes this class.
			xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName("Resources.GuidSimpleType.xsd"), null));
			xs.Add(XmlSchema.Read(Utility.GetResourceStreamByName("Resources.RuleApplicationDef.xsd"), null));
			return new XmlQualifiedName("LanguageRuleDef", "http://www.ixbelix.com/XmlSchema/Schema");
		}
		XmlSchema IXmlSerializable.GetSchema()
		{
			// Null is returned because the schema comes from the XmlSchemaProvider method above.
			return null;
		}
		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			// The factory hands the reader this existing instance as the target.
			var rs = new RuleXmlReader(reader);
			rs.Read_LanguageRuleDef(false, false, () => this);
		}
		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			// Writing is delegated to RuleXmlWriter, which writes this instance's contents.
			var ws = new RuleXmlWriter(writer);
			ws.Write_LanguageRuleDefContents(this);
		}
		#endregion
	}
}
