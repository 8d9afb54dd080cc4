/*
 * Validates a rule application definition and returns the problems found as compile errors, with
 * ValidateRuleApp as the entry point and ValidateName as a separate single-name check. Each def
 * runs its own CheckForValidationErrors while the helpers walk vocabularies, independent rule
 * sets, entities, decisions, data elements, end points, categories and UDF libraries. Names are
 * recorded in dictionaries that map a trimmed name to MetaDef entries (type, name, path); these
 * dictionaries are passed between the helpers. A name holding two or more entries becomes a
 * duplicate-name error only at the end, so the order in which scopes register names decides what
 * collides with what. Schema end point differences are gathered as plain strings and appended
 * after all other errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.SchemaOperations {
	/// <summary>
	/// Hidden from editor IntelliSense listings but still public; the members called from outside
	/// are ValidateRuleApp and ValidateName.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class RuleAppValidation {
		/// <summary>
		/// Maps each rule set name to one MetaDef whose path has the form "/app/entity/ruleset".
		/// When a later entity has a rule set with the same name but a different path, an ad hoc
		/// error is added to the rule set instead of a second entry. For example, "Calc" under
		/// entities A and B yields "/App/A/Calc" and then "/App/B/Calc", which reports B's rule
		/// set. The same rule set seen twice has the same path and is not reported.
		/// </summary>
		static Dictionary<string, List<MetaDef>> GetEntityRuleSetNamesList(RuleApplicationDef ra, List<CompileError> otherDefIssuesList) {
			Dictionary<string, List<MetaDef>> entityRuleSetNamesList = new Dictionary<string, List<MetaDef>>();

			foreach (EntityDef ent in ra.Entities) {
				// Inactive items are skipped only when the rule app allows inactivation; otherwise
				// inactive entities and rule sets are still checked.
				if (ra.AllowRuleInactivation && !ent.IsActive) {
					continue;
				}

				foreach (RuleSetDef ruleSetDef in ent.GetAllRuleSets()) {
					if (ra.AllowRuleInactivation && !ruleSetDef.IsActive) {
						continue;
					}

					string xpath = "/" + ra.Name + "/" + ent.Name + "/" + ruleSetDef.Name;
					// The dictionary uses the default string comparer, so names that differ only
					// in case count as different keys.
					if (entityRuleSetNamesList.ContainsKey(ruleSetDef.Name)) {
						if (!StringCompare.AreEqual(entityRuleSetNamesList[ruleSetDef.Name][0].XPath, xpath, true)) {
							string message = "Duplicate ruleset name across entities: " + ruleSetDef.Name;
							otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ruleSetDef, message));
						}
					}
					else {
						entityRuleSetNamesList.Add(ruleSetDef.Name, new List<MetaDef>(new[] { new MetaDef(DefType.RuleSet, ruleSetDef.Name, xpath) }));
					}
				}
			}

			return entityRuleSetNamesList;
		}

		/// <summary>
		/// Walks a data element tree depth first. Each element runs its own checks and has its name
		/// registered in the rule-app "other" dictionary. Folders are name-checked and walked with
		/// their own authoring path as the new current path, so their children are registered under
		/// the folder's path.
		/// </summary>
		private static void ProcessDataElementsFolder(DataElementDefCollection dataElements, string currentXPath, IDictionary<string, List<MetaDef>> uniqueRuleAppEntityList, IDictionary<string, List<MetaDef>> uniqueRuleAppOtherList, List<CompileError> otherDefIssuesList) {
			foreach (DataElementDef dsDef in dataElements) {
				// The uniqueness call that follows passes nonPeerDupsOk only for folders. A folder
				// name already on record is appended only when an existing entry has exactly the
				// same path, while data sets and views are always appended. Because the entity
				// dictionary is also passed, a name that already names an entity, decision or rule
				// set pulls that entry's first MetaDef into this list, and the clash is reported.
				dsDef.CheckForValidationErrors(otherDefIssuesList);

				// DataFolders aren't always unique, but DataSets and Views are.
				CheckUniqueness(new MetaDef(DefType.DataElement, dsDef.Name, currentXPath), uniqueRuleAppOtherList, dsDef is DataFolderDef, true, uniqueRuleAppEntityList);

				// SchemaElements require certain naming conventions and don't need any more validation - skip them
				if (dsDef is SqlQueryDef || dsDef is TableDef)
					continue;

				// Query and table elements have already left the loop with continue, so only
				// folders and inline value lists reach this chain; any other kind falls through
				// without further checks.
				if (dsDef is DataFolderDef) {
					RepositoryValidation.CheckFor_BlankOrInvalidName(dsDef, dsDef.Name, false, otherDefIssuesList);
					ProcessDataElementsFolder(((DataFolderDef)dsDef).DataElements, dsDef.AuthoringElementPath, uniqueRuleAppEntityList, uniqueRuleAppOtherList, otherDefIssuesList);
				}
				else if (dsDef is InlineValueListDef) {
					// no validation necessary at this level
				}
				else {
					// unexpected case
				}
			}
		}

		/// <summary>
		/// Validates one level of fields and then recurses into each active field's children,
		/// filling the caller's name and display-name dictionaries. Names are counted locally
		/// first. A name contributes one entry the first time the caller's dictionary sees it and
		/// one more when it repeats within this level, so the same name under two different parents
		/// does not collide. Display names reach the caller only when they repeat within the same
		/// level.
		/// </summary>
		private static void ProcessFieldList(RuleApplicationDef ra, FieldDefCollection defList, string currentXPath, IDictionary<string, List<MetaDef>> uniqueNamesList, IDictionary<string, List<MetaDef>> uniqueDisplayNamesList, List<CompileError> otherDefIssuesList) {
			Dictionary<string, int> localUniqueNames = new Dictionary<string, int>();
			Dictionary<string, List<MetaDef>> localUniqueDisplayNames = new Dictionary<string, List<MetaDef>>();

			foreach (FieldDef fDef in defList) {
				if (ra.AllowRuleInactivation && !fDef.IsActive) {
					continue;
				}

				fDef.CheckForValidationErrors(otherDefIssuesList);

				// Counts occurrences per exact name; fields "Amount", "Amount", "Tax" give
				// Amount=2 and Tax=1, and Amount later gets a second entry.
				if (localUniqueNames.ContainsKey(fDef.Name)) {
					localUniqueNames[fDef.Name] += 1;
				}
				else {
					localUniqueNames.Add(fDef.Name, 1);
				}

				// Fields without a display name take no part in the display-name comparison.
				if (!string.IsNullOrEmpty(fDef.DisplayName)) {
					if (!localUniqueDisplayNames.ContainsKey(fDef.DisplayName)) {
						localUniqueDisplayNames.Add(fDef.DisplayName, new List<MetaDef>(new[] { new MetaDef(DefType.Field, fDef.Name, currentXPath) }));
					}
					else {
						localUniqueDisplayNames[fDef.DisplayName].Add(new MetaDef(DefType.Field, fDef.Name, currentXPath));
					}
				}

				// EntityReference fields are still processed by every check below; this only adds
				// an authoring error.
				if (fDef.DataType == DataType.EntityReference) {
					// display authoring error on this field
					string message = "Datatype EntityReference has been deprecated in version 2.9 and later. Please use datatype Entity for field '" + fDef.AuthoringElementPath + "'";
					otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
				}

				// Both ends of each cascade are resolved by id through the rule app. The direct
				// cast means a found def must be a FieldDef, and a missing one shows up as null.
				foreach (CascadedReferenceDef cascade in fDef.CascadedReferences) {
					FieldDef parent = (FieldDef) fDef.GetRuleApp().LookupItem(cascade.ParentId);
					FieldDef child = (FieldDef) fDef.GetRuleApp().LookupItem(cascade.ChildId);

					if (parent == null) {
						string message = "Parent field does not exist for cascade on '" + fDef.Name + "'";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
					}
					if (child == null) {
						string message = "Child field does not exist for cascade on '" + fDef.Name + "'";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
					}
					// Only one of the three checks is reported per cascade: a type or entity-type
					// mismatch first, then a cascade to itself, and only then the
					// circular-reference search.
					if (parent != null && child != null) {
						if (parent.DataType != child.DataType || parent.DataTypeEntityName != child.DataTypeEntityName) {
							string message = "Parent datatype on field '" + parent.Name + "' does not match datatype of child field '" + child.Name + "' on cascade from field '" + fDef.Name + "'";
							otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
						}
						else if (parent.Guid == child.Guid) {
							string message = "Cannot cascade to self. Bad cascade defined on field '" + fDef.Name + "'";
							otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
						}
						else {
							// Check for a circular reference
							FieldDef dupeField = child.CheckForCircularReference();
							// A non-null result is a field that closes a loop of cascades starting
							// at the child; the error is attached to the child rather than to the
							// field that declares the cascade.
							if (dupeField != null) {
								string message = "Circular reference detected between '" + child.AuthoringElementPath + "' and '" + dupeField.AuthoringElementPath + "'. An explicit field value cascade must be removed.";
								otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(child, message));
							}
						}
					}
				}

				// Only complex, collection and entity-typed fields may hold context rule sets; a
				// field of any other type that has rule elements gets one error, whatever the
				// count.
				bool isComplexNode = fDef.DataType == DataType.Complex || fDef.DataType == DataType.collection || fDef.DataType == DataType.Entity || fDef.DataType == DataType.EntityReference;

				if (fDef.RuleElements.Count != 0 && !isComplexNode) {
					string message = string.Format("Context rule sets are not valid under the field '{0}' because it has data type '{1}'", fDef.AuthoringElementPath, fDef.DataType);
					otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
				}

				ValueListReferenceDef valueListDef = fDef.ValueList;
				if (valueListDef == null) {
					// no need to do anything further
				}
				else {
					// The value list is resolved by name among the rule app's data elements. The
					// "as" cast also turns an element of some other kind into null, so that case
					// gets the "does not exist" message as well.
					ValueListDef vld = ra.DataElements.FindElement(valueListDef.SourceValueListName) as ValueListDef;
					if (vld == null) {
						string message = "The field '" + fDef.GetFullName() + "' refers to value list '" + valueListDef.SourceValueListName + "', which does not exist.";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
					}
					else if (vld is SqlValueListDef) {
						SqlValueListDef sqlValueList = (SqlValueListDef)vld;
						// Counts the SQL list's passthru parameters; for example, parameters A
						// (passthru), B and C (passthru) give 2, so the field's reference must
						// define exactly 2 parameters.
						int expectedNumberOfPassthroughParameters = 0;
						for (int parameterIndex = 0; parameterIndex < sqlValueList.Parameters.Count; parameterIndex++) {
							if (sqlValueList.Parameters[parameterIndex].Passthru) {
								expectedNumberOfPassthroughParameters++;
							}
						}

						if (valueListDef.Parameters.Count == expectedNumberOfPassthroughParameters) {
							for (int parameterIndex = 0; parameterIndex < valueListDef.Parameters.Count; parameterIndex++) {
								var parameterDef = valueListDef.Parameters[parameterIndex];
								// Only an empty formula text is rejected; a formula of two double
								// quotes is a non-empty expression that yields an empty value.
								if (parameterDef.Expression.FormulaText == string.Empty) {
									string message = "The value list reference parameter " + parameterDef.Name + " on field " + fDef.GetFullName() + " does not have a value. Double quotes (\"\") may be used to specify an empty value.";
									otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
								}
							}
						}
						else {
							// When the counts differ, no per-parameter check is done; only this
							// count mismatch is reported.
							string message = String.Format("Field {0}'s value list reference has {1} parameters defined, but the value list has {2} passthru parameters. These numbers must match.", fDef.GetFullName(), valueListDef.Parameters.Count, expectedNumberOfPassthroughParameters);
							otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
						}
					}
					else if (vld is InlineValueListDef) {
						// Reads the EnumTypeEquivalentAttribute from the enum member that matches
						// the field's DataType to get a CLR type for the item values. Each
						// non-null item is then test-converted with Convert.ChangeType; with a
						// null format provider the conversion uses the current culture.
						var typeEquivalentAttribute = (EnumTypeEquivalentAttribute)fDef.DataType.GetType().GetField(fDef.DataType.ToString()).GetCustomAttribute(typeof(EnumTypeEquivalentAttribute));
						InlineValueListDef inlineValueListVld = (InlineValueListDef)vld;
						for (int i = 0; i < inlineValueListVld.Items.Count; i++) {
							if (inlineValueListVld.Items[i].Value != null) {
								try {
									// Any exception thrown inside the try, including while its
									// arguments are evaluated, is caught and reported as an
									// invalid value. For example, "abc" on an integer field fails
									// here.
									Convert.ChangeType(inlineValueListVld.Items[i].Value, typeEquivalentAttribute.TypeEquivalent, null);
								}
								catch {
									string message = String.Format("Value '{0}' is not valid for the field's datatype '{1}'."
										, inlineValueListVld.Items[i].Value, fDef.DataType);
									// This error is attached to the value list, not the field, so
									// one list used by several fields can repeat it.
									otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(vld, message));
								}
							}
						}
					}
					else {
						// Reached only for a ValueListDef that is neither the SQL kind nor the
						// inline kind.
						string message = "The field '" + fDef.GetFullName() + "' expects '" + valueListDef.SourceValueListName + "' to be a value list, but it is not.";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(fDef, message));
					}
				}

				// Each rule set under the field is checked for its own errors; the walk of their
				// rule elements for names happens elsewhere.
				foreach (RuleSetDef rsd in fDef.GetAllRuleSets()) {
					rsd.CheckForValidationErrors(otherDefIssuesList);
				}

				// Vocabularies attached to fields are checked here; rule-app-wide template name
				// checks are done in ProcessVocabularyGlobals.
				if (fDef.Vocabulary != null) {
					ProcessVocabulary(fDef.Vocabulary, otherDefIssuesList);
				}

				Validate_Classifications(fDef, otherDefIssuesList);
				Validate_FieldConstraints(fDef, otherDefIssuesList);
			}

			// The first time the caller's dictionary sees a name, it gets one entry with this
			// level's path. A name that repeats within this level gets one more entry, which is
			// enough for BuildDuplicateErrorMessages. A name seen once here but already present
			// from another level adds nothing.
			foreach (string name in localUniqueNames.Keys) {
				if (!uniqueNamesList.ContainsKey(name)) {
					uniqueNamesList.Add(name, new List<MetaDef>(new[] { new MetaDef(DefType.Field, name, currentXPath) }));
				}
				if (localUniqueNames[name] > 1) {
					uniqueNamesList[name].Add(new MetaDef(DefType.Field, name, currentXPath));
				}
			}

			// Only display names that repeat within this level are passed up, with every field
			// that uses them. Several levels can add to the same key.
			foreach (string displayName in localUniqueDisplayNames.Keys) {
				if (localUniqueDisplayNames[displayName].Count > 1) {
					if (!uniqueDisplayNamesList.ContainsKey(displayName)) {
						uniqueDisplayNamesList.Add(displayName, new List<MetaDef>());
					}
					uniqueDisplayNamesList[displayName].AddRange(localUniqueDisplayNames[displayName]);
				}
			}

			// Children are handled after the whole level has been counted, so each nested level
			// gets its own count and uses its parent's authoring path.
			foreach (FieldDef fDef in defList) {
				if (ra.AllowRuleInactivation && !fDef.IsActive) {
					continue;
				}
				ProcessFieldList(ra, fDef.Fields, fDef.AuthoringElementPath, uniqueNamesList, uniqueDisplayNamesList, otherDefIssuesList);
			}
		}

		/// <summary>
		/// Validates one peer level of rule elements, then recurses into nested levels. Each active
		/// element runs its own checks and name check and is compared against the scope dictionary.
		/// Peer duplicates are tracked separately by trimmed name. When any are found, an entry
		/// keyed by currentXPath with one MetaDef per duplicated name is added to
		/// uniqueEntityFolderListNames.
		/// </summary>
		private static void ProcessRuleElementsList(RuleApplicationDef ruleAppDef, IEnumerable<RuleElementDef> combinedPeerLevelList, string currentXPath, IDictionary<string, List<MetaDef>> uniqueEntityFolderListNames, IDictionary<string, List<MetaDef>> uniqueEntityNamesList, List<CompileError> otherDefIssuesList) {
			Dictionary<string, MetaDef> localUniquenessList = new Dictionary<string, MetaDef>();
			Dictionary<string, int> localUniquenessCountList = new Dictionary<string, int>();
			bool dupesFound = false;
			foreach (RuleElementDef def in combinedPeerLevelList) {
				if (ruleAppDef.AllowRuleInactivation && !def.IsActive) {
					continue;
				}

				def.CheckForValidationErrors(otherDefIssuesList);

				MetaDef newMetaDef = new MetaDef(GetRuleElementDefType(def), def.Name, def.AuthoringElementPath);
				RepositoryValidation.CheckFor_BlankOrInvalidName(def, def.Name, false, otherDefIssuesList);

				// Rule sets are added to the scope dictionary when new. Other elements are only
				// appended to an existing name, so a rule never registers itself but does collide
				// with a rule set, field or other name already in the scope.
				if (newMetaDef.Type == DefType.RuleSet) {
					CheckUniqueness(newMetaDef, uniqueEntityNamesList, false, true);
				}
				else {
					CheckUniqueness(newMetaDef, uniqueEntityNamesList, false, false);
				}

				// Blank or whitespace names are skipped here because CheckFor_BlankOrInvalidName
				// above has already reported them; names are trimmed, so "R1 " and "R1" count as
				// duplicates.
				if (!string.IsNullOrWhiteSpace(def.Name)) {
					string name = def.Name.Trim();
					if (localUniquenessList.ContainsKey(name)) {
						localUniquenessCountList[name]++;
						dupesFound = true;
					}
					else {
						localUniquenessList.Add(name, newMetaDef);
						localUniquenessCountList.Add(name, 1);
					}
				}
			}

			// For example, peers "R1", "R1", "R2" give counts R1=2 and R2=1, so the list for this
			// path holds only R1's first MetaDef.
			if (dupesFound) {
				List<MetaDef> uniqueList = new List<MetaDef>();
				uniqueEntityFolderListNames.Add(currentXPath, uniqueList);

				foreach (string name in localUniquenessCountList.Keys) {
					if (localUniquenessCountList[name] > 1) {
						uniqueList.Add(localUniquenessList[name]);
					}
				}
			}

			// The second pass descends into nested lists. Language rules are unwrapped to their
			// inner element for the type dispatch, but activity and child paths come from the
			// wrapper def. Inactive or empty wrappers contribute no children.
			foreach (RuleElementDef def in combinedPeerLevelList) {
				RuleElementDef re;
				if (def is LanguageRuleDef) {
					re = ((LanguageRuleDef)def).RuleElement;
				}
				else {
					re = def;
				}
				if (re == null) {
					continue;
				}

				if (ruleAppDef.AllowRuleInactivation && !def.IsActive) {
					continue;
				}

				if (re is SimpleRuleDef) {
					ProcessRuleElementsList(ruleAppDef, ((SimpleRuleDef)re).SubRules, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (re is ExclusiveRuleDef) {
					ProcessRuleElementsList(ruleAppDef, ((ExclusiveRuleDef)re).Conditions, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
					// Conditions are walked with the rule's own path, while default sub-rules use
					// the path of their own root, so duplicates in each are grouped under separate
					// keys.
					ProcessRuleElementsList(ruleAppDef, ((ExclusiveRuleDef)re).DefaultSubRules, ((ExclusiveRuleDef)re).DefaultSubRulesRoot.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (re is ForEachActionDef) {
					ForEachActionDef forEach = (ForEachActionDef)re;
					IEnumerable<RuleElementDef> reC;
					// A declared iterator variable is checked as a peer of the loop body, so its
					// name must differ from the body's element names. A blank variable name is
					// reported and the body is not walked at all.
					if (forEach.DeclaredIteratorVariable != null) {
						if (string.IsNullOrWhiteSpace(forEach.DeclaredIteratorVariable.Name)) {
							otherDefIssuesList.Add(RepositoryValidationErrors.CreateCompileError(forEach, AuthoringErrorMessages.Factory.ForEachDeclaredVariableNameRequired()));
							continue;
						}

						reC = new RuleElementDef[] { forEach.DeclaredIteratorVariable }.Union(forEach.RuleElements.ToArray());
					}
					else {
						reC = forEach.RuleElements;
					}

					ProcessRuleElementsList(ruleAppDef, reC, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (re is RuleActionDef || re is DecisionTableDef || re is LanguageRuleDef || re is TemplateValueDef) {
					continue;
				}
				else if (re is RuleSetFolderDef) {
					ProcessRuleElementsList(ruleAppDef, ((RuleSetFolderDef)re).RuleSets, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (re is RuleSetDef) {
					RuleSetDef ruleSetDefinition = (RuleSetDef)re;

                    if (ruleSetDefinition.Vocabulary != null) {
                        ProcessVocabulary(ruleSetDefinition.Vocabulary, otherDefIssuesList);
                    }

                    ProcessRuleElementsList(ruleAppDef, ruleSetDefinition.Rules, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else {
					// Any other element type throws and aborts the whole validation instead of
					// being recorded as an error.
					throw new RuleException(string.Format("Unsupported RuleElementDef type: {0}", re.GetType()));
				}
			}
		}

		/// <summary>
		/// Rule sets, rule set folders and parameters get their own DefType for duplicate messages;
		/// every other element falls back to the generic RuleElement type.
		/// </summary>
		private static DefType GetRuleElementDefType(RuleElementDef def) {
			if (def is RuleSetDef) {
				return DefType.RuleSet;
			}
			else if (def is RuleSetFolderDef) {
				return DefType.RuleSetFolder;
			}
			else if (def is RuleSetParameterDef) {
				return DefType.RuleSetParameter;
			}
			else {
				return DefType.RuleElement;
			}
		}

		/// <summary>
		/// Checks a vocabulary and then, in nested order, each template, each of its placeholders
		/// and each value those placeholders accept, adding errors to the same list.
		/// </summary>
		private static void ProcessVocabulary(VocabularyDef def, List<CompileError> otherDefIssuesList) {
			// Vocabulary can be specified at the RuleApp level, Entity level, Ruleset level and Field level
			def.CheckForValidationErrors(otherDefIssuesList);

			foreach (TemplateDef templateDefinition in def.Templates) {
				templateDefinition.CheckForValidationErrors(otherDefIssuesList);

				foreach (TemplatePlaceholderDef placeholderDefinition in templateDefinition.Placeholders) {
					placeholderDefinition.CheckForValidationErrors(otherDefIssuesList);

					foreach (PlaceholderValueDef placeholderValue in placeholderDefinition.Accepts) {
						placeholderValue.CheckForValidationErrors(otherDefIssuesList);
					}
				}
			}
		}

		/// <summary>
		/// Sends a collector through the rule app's refactor handling to gather template names.
		/// Each invalid or duplicate name it returns is reported once, attached to the def whose
		/// Guid it carries, or to a bare compile error built from that Guid when no def is found.
		/// </summary>
		private static void ProcessVocabularyGlobals(RuleApplicationDef ra, List<CompileError> errorList) {
			// validate vocabulary table definitions -- each field's template is checked in the 'Field' loops
			CollectInvalidTemplateNamesEventArgs errorCollector;

			errorCollector = new CollectInvalidTemplateNamesEventArgs(ra);
			ra.HandleRuleRefactor(errorCollector);

			List<Tuple<string, Guid>> collector;
			collector = errorCollector.GetDuplicates();

			int tilimit = collector.Count;
			for (int ti = 0; ti < tilimit; ti++) {
				// The tuple itself is formatted, so the message shows both the name and the Guid
				// in the tuple's "(item1, item2)" form.
				string message = string.Format("An invalid (or duplicate) template name '{0}' was found", collector[ti]);
				Guid guid = collector[ti].Item2;
				RuleRepositoryDefBase def = ra.LookupItem(guid);

				if (def != null) {
					errorList.Add(RepositoryValidationErrors.AdhocErrorMessage(def, message));
				}
				else {
					var errorMessage = AuthoringErrorMessages.Factory.AdhocErrorMessage(message);
					errorList.Add(RepositoryValidationErrors.CreateCompileError(guid, errorMessage));
				}
			}

			// overlap templates and field names (collisions)

			List<Pair<Tuple<string, Guid>>> colCollector = errorCollector.GetCollisions();

			// With no collisions there is nothing more to report.
			if (colCollector.Count <= 0) {
				return;
			}

			int collimit = colCollector.Count;
			for (int colidx = 0; colidx < collimit; colidx++) {
				// Each collision pairs a template name with a schema display name; the error is
				// attached to the def identified by the pair's second element.
				string message = string.Format("A 'display name' for a schema item may not also be used as a template name '{0}' was found overlapping with '{1}'", colCollector[colidx].First, colCollector[colidx].Second);
				Guid guid = colCollector[colidx].Second.Item2;
				RuleRepositoryDefBase def = ra.LookupItem(guid);

				if (def != null) {
					errorList.Add(RepositoryValidationErrors.AdhocErrorMessage(def, message));
				}
				else {
					var errorMessage = AuthoringErrorMessages.Factory.AdhocErrorMessage(message);
					errorList.Add(RepositoryValidationErrors.CreateCompileError(guid, errorMessage));
				}
			}
		}

		/// <summary>
		/// An immutable record of one registered name: its kind, its name and the path used in
		/// messages. Equals is not overridden, so list membership checks compare references.
		/// </summary>
		private sealed class MetaDef {
			public readonly DefType Type;
			public readonly string Name;
			public readonly string XPath;

			public MetaDef(DefType type, string name, string xPath) {
				this.Type = type;
				this.Name = name;
				this.XPath = xPath;
			}

			public override string ToString() {
				return this.Name;
			}
		}

		/// <summary>
		/// The same check without a second dictionary to compare against.
		/// </summary>
		private static void CheckUniqueness(MetaDef defToCheck, IDictionary<string, List<MetaDef>> uniqueNamesList, bool nonPeerDupsOk, bool addToUniqueListIfNew) {
			CheckUniqueness(defToCheck, uniqueNamesList, nonPeerDupsOk, addToUniqueListIfNew, null);
		}

		/// <summary>
		/// Registers defToCheck under its trimmed name, and whitespace names are ignored. If the
		/// name exists and nonPeerDupsOk is set, it is appended only when an existing entry has
		/// exactly the same path; otherwise it is always appended. A new name is added only when
		/// addToUniqueListIfNew is set. If the other dictionary also holds the name, its first
		/// entry is copied in once, so the clash appears as a duplicate.
		/// </summary>
		private static void CheckUniqueness(MetaDef defToCheck, IDictionary<string, List<MetaDef>> uniqueNamesList, bool nonPeerDupsOk, bool addToUniqueListIfNew, IDictionary<string, List<MetaDef>> otherUniqueNamesListToCheck) {
			string name = defToCheck.Name.Trim();

			if (string.IsNullOrWhiteSpace(name))
				return;

			if (uniqueNamesList.ContainsKey(name)) {
				bool localAddToUniqueListIfNew = false;

				if (nonPeerDupsOk) {
					foreach (MetaDef localDef in uniqueNamesList[name]) {
						// Exact, case-sensitive path comparison. For example, two folders named
						// "Shared" under different parents stay a single entry, while two under
						// the same parent both land in the list.
						if (localDef.XPath == defToCheck.XPath) {
							localAddToUniqueListIfNew = true;
						}
					}
				}
				else
					localAddToUniqueListIfNew = true;

				if (localAddToUniqueListIfNew)
					uniqueNamesList[name].Add(defToCheck);
			}
			else {
				if (addToUniqueListIfNew) {
					uniqueNamesList.Add(name, new List<MetaDef>(new[] { defToCheck }));
				}
			}

			if (otherUniqueNamesListToCheck == null || !otherUniqueNamesListToCheck.ContainsKey(name)) {
				return;
			}

			// Pulling in the other dictionary's entry needs the name to be present here, which the
			// flag guarantees. Reaching this point with the flag false throws instead.
			if (!addToUniqueListIfNew) {
				throw new ApplicationException(" ! addToUniqueListIfNew");
			}

			var thisDefList = uniqueNamesList[name];
			var otherDef = otherUniqueNamesListToCheck[name][0];
			// Contains compares references, so the other dictionary's entry is added only once
			// even if several defs with this name are checked.
			if (!thisDefList.Contains(otherDef)) {
				thisDefList.Add(otherDef);
			}
		}

		/// <summary>
		/// For an activated schema end point, function-library classes that are not entities are
		/// reported, and the end point's name is recorded. Only the first activated schema is
		/// reconciled field by field in both directions; later ones are just counted. For a
		/// deactivated assembly end point, any class marked as an entity is reported. All findings
		/// are plain strings added to schemaReconciliationList.
		/// </summary>
		private static void CheckActiveSchema(RuleApplicationDef ra, ISchemaEndPoint schemaEndPoint, ICollection<string> multActiveSchemasList, ICollection<string> schemaReconciliationList) {
			if (schemaEndPoint.SchemaIsActivated) {
				var assemblyDef = schemaEndPoint as AssemblyDef;
				if (assemblyDef != null) {
					foreach (AssemblyDef.ClassInfo classInfo in assemblyDef.ClassInfos) {
						if (classInfo.IsFunctionLibrary && !classInfo.IsEntity) {
							schemaReconciliationList.Add("Function library '" + classInfo.Name + "' cannot be bound to the schema. Use a function library end point instead.");
						}
					}
				}

				multActiveSchemasList.Add(schemaEndPoint.Name);

				// The count includes the name just appended, so a value of 1 means this is the
				// first activated schema found; ValidateRuleApp also uses that first name for its
				// summary.
				if (multActiveSchemasList.Count == 1) {
					foreach (EntityDefInfo compareEntDef in schemaEndPoint.EntityDefsInfo.EntityDefInfos) {
						if (!compareEntDef.IsSelected)
							continue;

						if (!ra.Entities.Contains(compareEntDef.Name)) {
							schemaReconciliationList.Add("Schema def " + schemaEndPoint.Name + " entity not in ruleapp: " + compareEntDef.Name);
						}
						else {
							EntityDef entityDefinition = ra.Entities[compareEntDef.Name];

							// Direction from the rule app to the schema. A field that is not
							// entity state must not appear in the schema. An active entity-state
							// field must appear there and be selected. The inactivation skip
							// applies only to entity-state fields.
							foreach (FieldDef flValidateRevision in entityDefinition.Fields) {
								if (flValidateRevision.StateLocation != StateLocation.EntityState) {
									if (compareEntDef.Fields.IndexOf(flValidateRevision.Name) >= 0) {
										schemaReconciliationList.Add(string.Format("RuleApp field {0}.{1} is in schema but not marked as EntityState - is instead: {2}", compareEntDef.Name, flValidateRevision.Name, flValidateRevision.StateLocation));
									}
								}
								else {
									if (ra.AllowRuleInactivation && !flValidateRevision.IsActive) {
										continue;
									}

									if (compareEntDef.Fields.IndexOf(flValidateRevision.Name) < 0) {
										schemaReconciliationList.Add("RuleApp field " + compareEntDef.Name + "." + flValidateRevision.Name + " not in schema def " + schemaEndPoint.Name);
									}
									else if (!((FieldDefInfo)compareEntDef.Fields[flValidateRevision.Name]).IsSelected) {
										schemaReconciliationList.Add("RuleApp field " + compareEntDef.Name + "." + flValidateRevision.Name + " not selected in schema def " + schemaEndPoint.Name);
									}
								}
							}

							// Direction from the schema to the rule app: every selected schema
							// field must exist on the entity and match its type, state location,
							// read-only, fixed-length and XML-name settings.
							foreach (FieldDefInfo flCompareEntDef in compareEntDef.Fields) {
								if (flCompareEntDef.IsSelected) {
									FieldDef compareRevisionToEntityFieldDef = entityDefinition.Fields[flCompareEntDef.Name];

									if (compareRevisionToEntityFieldDef == null) {
										schemaReconciliationList.Add("Schema def " + schemaEndPoint.Name + " field not in ruleapp: " + compareEntDef.Name + "." + flCompareEntDef.Name);
									}
									else {
										if (!flCompareEntDef.FieldTypeMatchesWith(compareRevisionToEntityFieldDef, false, compareEntDef.SchemaSupportsDateAndDateTime)) {
											// A type mismatch is not reported when the rule app
											// field is calculated and the schema field is not;
											// every other mismatch is reported.
											if (!compareRevisionToEntityFieldDef.IsCalculated || flCompareEntDef.IsCalculated) {
												schemaReconciliationList.Add("Ruleapp field " + compareEntDef.Name + "." + flCompareEntDef.Name + " type does not match that in schema def: " + schemaEndPoint.Name);
											}
										}

										if (compareRevisionToEntityFieldDef.StateLocation != StateLocation.EntityState) {
											schemaReconciliationList.Add(string.Format("Ruleapp field {0} is selected as an external schema field in '{1}' but is set to Temporary or other state location", compareRevisionToEntityFieldDef.AuthoringElementPath, schemaEndPoint));
										}

										if (flCompareEntDef.ReadOnly != compareRevisionToEntityFieldDef.ReadOnly) {
											schemaReconciliationList.Add("Ruleapp field " + compareRevisionToEntityFieldDef.AuthoringElementPath + " ReadOnly setting differs from that specified by schema endpoint: " + schemaEndPoint.Name);
										}

										if (flCompareEntDef.FixedLengthCollection != compareRevisionToEntityFieldDef.FixedLengthCollection) {
											schemaReconciliationList.Add("Ruleapp field " + compareRevisionToEntityFieldDef.AuthoringElementPath + " FixedLengthCollection setting differs from that specified by schema endpoint: " + schemaEndPoint.Name);
										}

										// The entity-type check runs only when the custom XML
										// names match, so at most one of these two messages
										// appears per field.
										if (flCompareEntDef.CustomXmlName != compareRevisionToEntityFieldDef.CustomXmlName) {
											schemaReconciliationList.Add("Ruleapp field " + compareEntDef.Name + "." + flCompareEntDef.Name + "' CustomXmlName '" + compareRevisionToEntityFieldDef.CustomXmlName + "' does not match '" + flCompareEntDef.CustomXmlName + "' from schema def: " + schemaEndPoint.Name);
										}
										else if (flCompareEntDef.IsAnEntityDataType && !flCompareEntDef.IsEntityTypeValid(compareRevisionToEntityFieldDef.DataTypeEntityName)) {
											schemaReconciliationList.Add("Ruleapp field " + compareEntDef.Name + "." + flCompareEntDef.Name + " entity type '" + compareRevisionToEntityFieldDef.DataTypeEntityName + "' is not allowed by schema def: " + schemaEndPoint.Name);
										}

										//--Check XSD restrictions
										if (schemaEndPoint is XmlSchemaDef) {
											// XSD restriction checks apply only to XML schema end
											// points, and each returned issue becomes its own
											// line.
											foreach (string xsdRestrictionCheckError in flCompareEntDef.GetRestrictionSyncIssues(compareRevisionToEntityFieldDef, schemaEndPoint)) {
												schemaReconciliationList.Add("Ruleapp field " + compareEntDef.Name + "." + flCompareEntDef.Name + " " + xsdRestrictionCheckError);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			else {
				//--Check if a schema has been deactivated
				var assemblyDef = schemaEndPoint as AssemblyDef;
				if (assemblyDef != null) {
					foreach (object classInfo in assemblyDef.ClassInfos) {
						if (((AssemblyDef.ClassInfo)classInfo).IsEntity) {
							schemaReconciliationList.Add("It is not valid to bind entities from function library '" + schemaEndPoint.Name + "'. Use a schema end point instead.");
						}
					}
				}
			}
		}

		/// <summary>
		/// Reports constraints only on collections or complex fields; a field with no constraints,
		/// or one that is neither a collection nor Complex, returns at once.
		/// </summary>
		private static void Validate_FieldConstraints(FieldDef def, List<CompileError> otherDefIssuesList) {
			if (def.Constraints.Count == 0 || (!def.IsCollection && def.DataType != DataType.Complex)) {
                return;
            }

			string message = "Constraints found on field '" + def.AuthoringElementPath + "'. Constraints are not allowed on collections or complex types.";
			otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(def, message));
		}

		/// <summary>
		/// Only entities and fields carry classifications; other defs return without checks.
		/// Display names are compared pairwise with j starting after i, so each equal pair is
		/// reported once. Three classifications sharing one display name produce three errors:
		/// (0,1), (0,2) and (1,2).
		/// </summary>
		private static void Validate_Classifications(RuleRepositoryDefBase def, List<CompileError> otherDefIssuesList) {
			ClassificationDefCollection classifications;
			if (def is EntityDef) {
				classifications = ((EntityDef)def).Classifications;
			}
			else if (def is FieldDef) {
				classifications = ((FieldDef)def).Classifications;
			}
			else {
				return;
			}
			if (classifications.Count <= 0) {
				return;
			}

			for (int i = 0; i < classifications.Count; i++) {
				var classification = classifications[i];
				classification.CheckForValidationErrors(otherDefIssuesList);

				string displayName = classification.DisplayName;
				if (!string.IsNullOrEmpty(displayName)) {
					for (int j = i; j < classifications.Count; j++) {
						if (i != j && displayName == classifications[j].DisplayName) {
							otherDefIssuesList.Add(RepositoryValidationErrors.ClassificationDisplayNameIsNotUnique(def, displayName));
						}
					}
				}
				else {
					// A classification with no display name skips the uniqueness comparison and
					// gets a "required" error instead.
					otherDefIssuesList.Add(RepositoryValidationErrors.ClassificationDisplayNameIsRequired(def, def.Name));
				}
				if (string.IsNullOrEmpty(classifications[i].Expression)) {
					otherDefIssuesList.Add(RepositoryValidationErrors.ClassificationRuleExpressionIsRequired(def, def.Name, classifications[i].DisplayName));
				}
				// Exact comparison with the owning entity's or field's name.
				if (classifications[i].Name == def.Name) {
					otherDefIssuesList.Add(RepositoryValidationErrors.ClassificationNameMustNotMatchTargetName(def, def.Name));
				}
			}
		}

		/// <summary>
		/// Turns every name with two or more entries into one error listing each entry as "Type
		/// (path)", separated by commas. The flag named first becomes true after the first entry,
		/// so a comma is written before every later entry. The error is attached to whichever def
		/// the name lookup finds first.
		/// </summary>
		private static void BuildDuplicateErrorMessages(List<CompileError> errors, RuleApplicationDef ra, Dictionary<string, List<MetaDef>> duplicateList) {
			foreach (string name in duplicateList.Keys) {
				List<MetaDef> defList = duplicateList[name];
				if (defList.Count <= 1) {
					continue;
				}

				StringBuilder xpaths = new StringBuilder();
				bool first = false;
				foreach (MetaDef def in defList) {
					if (first) {
						xpaths.Append(", ");
					}
					xpaths.Append(string.Format("{0} ({1})", def.Type, def.XPath));
					first = true;
				}

				var errorMessage = AuthoringErrorMessages.Factory.DuplicateNameInSameContext(name, xpaths.ToString());
				errors.Add(CreateCompileErrorForTargetElementName(ra, name, errorMessage));
			}
		}

		/// <summary>
		/// Runs the full validation and returns every error found. Independent rule sets are
		/// registered before entities and decisions so those can be checked against them. Data
		/// elements and end points follow, then categories and UDF libraries, and only then each
		/// entity's contents, which compare against names registered earlier. Duplicate-name errors
		/// come first in the result, then all other issues, then the schema summary and its
		/// individual differences.
		/// </summary>
		public static List<CompileError> ValidateRuleApp(RuleApplicationDef ruleAppDef) {
			List<CompileError> otherDefIssuesList = new List<CompileError>();
			Dictionary<string, List<MetaDef>> ruleSetNames = new Dictionary<string, List<MetaDef>>();
			Dictionary<string, List<MetaDef>> uniqueRuleAppOtherList = new Dictionary<string, List<MetaDef>>();
			Dictionary<string, List<MetaDef>> uniqueRuleAppEntityList = new Dictionary<string, List<MetaDef>>();
			Dictionary<string, List<MetaDef>> uniqueEntityRuleSetNamesList = new Dictionary<string, List<MetaDef>>();
			Dictionary<string, List<MetaDef>> uniqueCategoryList = new Dictionary<string, List<MetaDef>>();

			// Endpoint validation here
			List<string> multActiveSchemasList = new List<string>();
			List<string> schemaReconciliationList = new List<string>();
            // Unlike the other dictionaries, UDF library names are compared without regard to
            // case.
            Dictionary<string, List<MetaDef>> uniqueUDFLibraryList = new Dictionary<string, List<MetaDef>>(StringComparer.InvariantCultureIgnoreCase);

			ruleAppDef.CheckForValidationErrors(otherDefIssuesList);

			ProcessVocabularyGlobals(ruleAppDef, otherDefIssuesList);

			// process controlled vocabulary at the RuleApp level
			if (ruleAppDef.Vocabulary != null) {
				ProcessVocabulary(ruleAppDef.Vocabulary, otherDefIssuesList);
			}

			List<Dictionary<string, List<MetaDef>>> entityNameCollectionsList = new List<Dictionary<string, List<MetaDef>>>();

			// Build a dictionary of entity xpaths for error reporting later used in the validate rulesets call.
			Dictionary<string, List<MetaDef>> entityXPathDictionary = new Dictionary<string, List<MetaDef>>();
			foreach (EntityDef entityDef in ruleAppDef.Entities) {
				List<MetaDef> item;
				if (!entityXPathDictionary.TryGetValue(entityDef.Name, out item)) {
					item = new List<MetaDef>();
				}

				item.Add(new MetaDef(DefType.Entity, entityDef.Name, ruleAppDef.Name));
			}

			// Validate_IndependentRulesets and Validate_Entity append one scope dictionary each to
			// this list, and every dictionary in it is checked for duplicates at the end.
			entityNameCollectionsList = new List<Dictionary<string, List<MetaDef>>> { entityXPathDictionary };

			// The fifth argument is null and the sixth is uniqueEntityRuleSetNamesList, so that
			// dictionary receives, keyed by path, the peer-level duplicates found under
			// independent rule sets. Validate_Entity later adds its own to it.
			Validate_IndependentRulesets(ruleAppDef, otherDefIssuesList, uniqueRuleAppOtherList, entityNameCollectionsList, null, uniqueEntityRuleSetNamesList);

			HashSet<string> independentRuleSetNames = new HashSet<string>();
			// Check independent rule set names
			foreach (RuleSetDef rsDef in ruleAppDef.GetAllRuleSets()) {
				independentRuleSetNames.Add(rsDef.Name);
				if (ruleAppDef.AllowRuleInactivation && !rsDef.IsActive) {
					continue;
				}

				// Registered in the rule-app entity dictionary, where entities and decisions are
				// added next, so an entity or decision with the same name shows up as a duplicate.
				CheckUniqueness(new MetaDef(DefType.RuleSet, rsDef.Name, ruleAppDef.Name), uniqueRuleAppEntityList, false, true);
			}

			Validate_Entities(ruleAppDef, otherDefIssuesList, uniqueRuleAppEntityList, independentRuleSetNames);
			Validate_Decisions(ruleAppDef, otherDefIssuesList, uniqueRuleAppEntityList, independentRuleSetNames);

			// data source and fields
			ProcessDataElementsFolder(ruleAppDef.DataElements, ruleAppDef.DataElementsRoot.AuthoringElementPath, uniqueRuleAppEntityList, uniqueRuleAppOtherList, otherDefIssuesList);

			// end points
			Validate_Endpoints(
				ruleAppDef,
				otherDefIssuesList,
				uniqueRuleAppEntityList,
				uniqueRuleAppOtherList,
				multActiveSchemasList,
				schemaReconciliationList);

			// categories
			Validate_Categories(ruleAppDef, otherDefIssuesList, uniqueCategoryList);

			// UDF libraries
			Validate_UdfLibs(ruleAppDef, otherDefIssuesList, uniqueUDFLibraryList);

			//Validate inside each entity - which is a lot like validating independent RuleSour
			foreach (EntityDef ent in ruleAppDef.Entities) {
				// Runs after data elements and end points have been registered, because each
				// entity copies the names in uniqueRuleAppOtherList into its own scope.
				Validate_Entity(ruleAppDef, ent, otherDefIssuesList, uniqueRuleAppOtherList, entityNameCollectionsList, uniqueEntityRuleSetNamesList);
			}

			List<CompileError> dupeErrors = new List<CompileError>();

			// Handle duplicates which now need to be checked at the end.
			BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, uniqueRuleAppEntityList);
			BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, uniqueRuleAppOtherList);
			BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, uniqueCategoryList);
			BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, uniqueUDFLibraryList);
			// An entry with two or more MetaDefs in any of these dictionaries produces one
			// duplicate-name error.
			BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, ruleSetNames);
			foreach (var uniqueEntityNames in entityNameCollectionsList) {
				BuildDuplicateErrorMessages(dupeErrors, ruleAppDef, uniqueEntityNames);
			}

			// Each key here is the path of a peer level that held duplicates. The message lists
			// the duplicated names after it, for example "path : R1 ", and is attached to whatever
			// def the key finds when looked up as a name.
			foreach (string name in uniqueEntityRuleSetNamesList.Keys) {
				string message = name + " : ";
				foreach (MetaDef item in uniqueEntityRuleSetNamesList[name]) {
					message = message + item.Name + " ";
				}
				var errorMessage = AuthoringErrorMessages.Factory.DuplicateNameInSameContext(name, message);
				dupeErrors.Add(CreateCompileErrorForTargetElementName(ruleAppDef, name, errorMessage));
			}

			foreach (CompileError ce in otherDefIssuesList) {
				dupeErrors.Add(ce);
			}

			// A summary appears only when there are differences and an activated schema exists.
			// The variable named plural is true for a single difference, so 1 gives "There is 1
			// difference" and 3 gives "There are 3 differences".
			if (schemaReconciliationList.Count > 0 && multActiveSchemasList.Count > 0) {
				bool plural = schemaReconciliationList.Count == 1;

				var errorMessage = AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Concat(
					"There " + (plural ? "is" : "are") + " " + schemaReconciliationList.Count + " difference" + (plural ? "" : "s") + " with the ", multActiveSchemasList[0], " schema endpoint. Please resynchronize the endpoint to resolve:"));

				dupeErrors.Add(CreateCompileErrorForTargetElementName(ruleAppDef, multActiveSchemasList[0], errorMessage));
			}

			foreach (string errorText in schemaReconciliationList) {
				var errorMessage = AuthoringErrorMessages.Factory.AdhocErrorMessage(errorText);
				// Each difference becomes its own error created with a default Guid rather than a
				// def.
				dupeErrors.Add(RepositoryValidationErrors.CreateCompileError(new Guid(), errorMessage));
			}

			return dupeErrors;
		}

		/// <summary>
		/// Gives the entity its own scope dictionary, which is also added to the list checked at
		/// the end. Fields are validated first and their names pushed into the scope. Display-name
		/// and in-level field duplicates are reported right away. Top-level rule sets and folders
		/// are registered next, and then the full rule element walk runs against the same scope.
		/// </summary>
		private static void Validate_Entity(RuleApplicationDef ruleAppDef, EntityDef entityDef, List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueRuleAppOtherList, List<Dictionary<string, List<MetaDef>>> entityNameLists, Dictionary<string, List<MetaDef>> uniqueEntityFolderListNames) {
			Dictionary<string, List<MetaDef>> uniqueEntityNamesList = new Dictionary<string, List<MetaDef>>();
			entityNameLists.Add(uniqueEntityNamesList);

			// add the independent 'ruleset' names to check against
			foreach (string indepRS in uniqueRuleAppOtherList.Keys) {
				// Seeds the scope with the first entry of each name registered earlier in the
				// rule-app "other" dictionary, such as data elements and end points, so entity
				// fields or rule sets with those names are flagged.
				uniqueEntityNamesList.Add(indepRS, new List<MetaDef>(new[] { uniqueRuleAppOtherList[indepRS][0] }));
			}

			Dictionary<string, List<MetaDef>> localUniqueNames = new Dictionary<string, List<MetaDef>>();
			Dictionary<string, List<MetaDef>> localUniqueDisplayNames = new Dictionary<string, List<MetaDef>>();

			Validate_Classifications(entityDef, otherDefIssuesList);
			ProcessFieldList(ruleAppDef, entityDef.Fields, entityDef.AuthoringElementPath, localUniqueNames, localUniqueDisplayNames, otherDefIssuesList);

			// Each entry is pushed with append semantics, so a field name that repeats within one
			// level also has two entries in the entity scope.
			foreach (string name in localUniqueNames.Keys) {
				foreach (MetaDef def in localUniqueNames[name]) {
					CheckUniqueness(def, uniqueEntityNamesList, false, true);
				}
			}

			foreach (string displayName in localUniqueDisplayNames.Keys) {
				// The message lists each field as path.name, for example "Duplicate display name
				// 'Amt' in: Ent.A, Ent.B".
				if (localUniqueDisplayNames[displayName].Count >= 2) {
					StringBuilder dupedXPaths = new StringBuilder("Duplicate display name '" + displayName + "' in: ");
					bool first = false;
					foreach (MetaDef def in localUniqueDisplayNames[displayName]) {
						if (first) {
							dupedXPaths.Append(", ");
						}
						dupedXPaths.Append(def.XPath + "." + def.Name);
						first = true;
					}

					var errorMessage = AuthoringErrorMessages.Factory.AdhocErrorMessage(dupedXPaths.ToString());
					otherDefIssuesList.Add(CreateCompileErrorForTargetElementName(ruleAppDef, displayName, errorMessage));
				}
			}

			BuildDuplicateErrorMessages(otherDefIssuesList, ruleAppDef, localUniqueNames);

			foreach (RuleElementDef def in entityDef.RuleElements) {
				if (ruleAppDef.AllowRuleInactivation && !def.IsActive) {
					continue;
				}

				def.CheckForValidationErrors(otherDefIssuesList);

				// Rule sets and folders are registered as new names in the scope. A top-level rule
				// action throws and ends validation. Any other type is recorded as an unexpected
				// element.
				if (def is RuleSetDef) {
					CheckUniqueness(new MetaDef(DefType.RuleSet, def.Name, def.AuthoringElementPath), uniqueEntityNamesList, false, true);
					RepositoryValidation.CheckFor_InvalidName(def, false, def.Name, false, otherDefIssuesList);
				}
				else if (def is RuleActionDef) {
					// no longer allowed -- deprecated in 2.5 GA
					throw new ApplicationException(String.Format("RuleActions are no longer supported as top level items under Entity.RuleElements. Please author ExplicitRuleSets under the entity, wrapping the RuleAction.{0}: {1}", def.AuthoringElementPath, def.GetType()));
				}
				else if (def is RuleSetFolderDef) {
					CheckUniqueness(new MetaDef(DefType.RuleSetFolder, def.Name, def.AuthoringElementPath), uniqueEntityNamesList, false, true);
					RepositoryValidation.CheckFor_InvalidName(def, false, def.Name, false, otherDefIssuesList);
				}
				else {
					otherDefIssuesList.Add(RepositoryValidationErrors.UnexpectedLogicElementType(entityDef, def.GetType().Name));
				}
			}

			// This deep walk needs the scope already filled with field and top-level names so
			// nested elements can collide with them.
			ValidateRuleElements(ruleAppDef, entityDef.RuleElements, otherDefIssuesList, uniqueEntityFolderListNames, uniqueEntityNamesList);

			// validate vocabulary
			if (entityDef.Vocabulary != null) {
				ProcessVocabulary(entityDef.Vocabulary, otherDefIssuesList);
			}
		}

		/// <summary>
		/// Walks the active top-level elements of an entity or decision. For a rule set, its
		/// parameters and rules form one peer list, so a parameter and a rule cannot share a name.
		/// Folders descend into their rule sets, and any other type throws.
		/// </summary>
		private static void ValidateRuleElements(RuleApplicationDef ruleAppDef, RuleElementDefCollection ruleElementDefs,
			List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueEntityFolderListNames,
			Dictionary<string, List<MetaDef>> uniqueEntityNamesList) {
			foreach (RuleElementDef def in ruleElementDefs) {
				if (ruleAppDef.AllowRuleInactivation && !def.IsActive) {
					continue;
				}

				if (def is RuleSetDef) {
					List<RuleElementDef> combinedPeerLevelList = new List<RuleElementDef>(((RuleSetDef)def).Parameters);
					combinedPeerLevelList.AddRange(((RuleSetDef)def).Rules);
					ProcessRuleElementsList(ruleAppDef, combinedPeerLevelList, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (def is RuleSetFolderDef) {
					ProcessRuleElementsList(ruleAppDef, ((RuleSetFolderDef)def).RuleSets, def.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else {
					throw new ApplicationException(string.Format("Unknown type at level {0}: {1}", def.AuthoringElementPath, def.GetType()));
				}
			}
		}

		/// <summary>
		/// Each active independent rule set or folder gets its own scope dictionary, which is added
		/// to entityNameLists. The element is appended to the rule-app "other" list only if that
		/// name already exists there, and is added as new to its own scope. Then its contents are
		/// walked. The loop's cast to RuleSetDefBase means only rule sets and folders are handled;
		/// others just run their own checks.
		/// </summary>
		private static void Validate_IndependentRulesets(RuleApplicationDef ruleAppDef, List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueRuleAppOtherList, List<Dictionary<string, List<MetaDef>>> entityNameLists, Dictionary<string, List<MetaDef>> uniqueEntityRuleSetNamesList, Dictionary<string, List<MetaDef>> uniqueEntityFolderListNames) {
			foreach (RuleSetDefBase rsd in ruleAppDef.RuleSets) {
				if (ruleAppDef.AllowRuleInactivation && !rsd.IsActive) {
					continue;
				}

				Dictionary<string, List<MetaDef>> uniqueEntityNamesList = new Dictionary<string, List<MetaDef>>();
				entityNameLists.Add(uniqueEntityNamesList);

				rsd.CheckForValidationErrors(otherDefIssuesList);
				if (rsd is RuleSetDef) {
					MetaDef metaDef = new MetaDef(DefType.RuleSet, rsd.Name, rsd.AuthoringElementPath);
					CheckUniqueness(metaDef, uniqueRuleAppOtherList, false, false);
					CheckUniqueness(metaDef, uniqueEntityNamesList, false, true);
					RepositoryValidation.CheckFor_InvalidName(rsd, true, rsd.Name, false, otherDefIssuesList);

					ProcessRuleElementsList(ruleAppDef, ((RuleSetDef)rsd).Rules, rsd.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
				else if (rsd is RuleSetFolderDef) {
					MetaDef metaDef = new MetaDef(DefType.RuleSetFolder, rsd.Name, rsd.AuthoringElementPath);
					CheckUniqueness(metaDef, uniqueRuleAppOtherList, false, false);
					CheckUniqueness(metaDef, uniqueEntityNamesList, false, true);
					RepositoryValidation.CheckFor_InvalidName(rsd, true, rsd.Name, false, otherDefIssuesList);

					ProcessRuleElementsList(ruleAppDef, ((RuleSetFolderDef)rsd).RuleSets, rsd.AuthoringElementPath, uniqueEntityFolderListNames, uniqueEntityNamesList, otherDefIssuesList);
				}
			}
		}

		/// <summary>
		/// For each end point: name and self checks, and for assemblies any access-restriction
		/// violations. The name is registered in the "other" list and cross-checked against the
		/// entity list. Schema end points are then reconciled. For a non-activated assembly, each
		/// function-library class alias is registered the same way, so aliases collide with end
		/// point, data element and entity names.
		/// </summary>
		private static void Validate_Endpoints(
			RuleApplicationDef ruleAppDef,
			List<CompileError> otherDefIssuesList,
			Dictionary<string, List<MetaDef>> uniqueRuleAppEntityList,
			Dictionary<string, List<MetaDef>> uniqueRuleAppOtherList,
			List<string> multActiveSchemasList,
			List<string> schemaReconciliationList) {
			foreach (EndPointDef ep in ruleAppDef.EndPoints) {
				RepositoryValidation.CheckFor_BlankOrInvalidName(ep, ep.Name, false, otherDefIssuesList);

				ep.CheckForValidationErrors(otherDefIssuesList);

				if (ep is AssemblyDef) {
					AssemblyDef assemblyEndPoint = (AssemblyDef)ep;
					foreach (EndPointAssemblyAccessViolation entry in EndPointAssemblyAccessRestriction.GetViolations(assemblyEndPoint)) {
						otherDefIssuesList.Add(entry.ToCompileError(assemblyEndPoint));
					}
				}

				CheckUniqueness(new MetaDef(ep.IsSchemaElement ? DefType.SchemaEndPoint : DefType.EndPoint, ep.Name, ruleAppDef.EndPointsRoot.AuthoringElementPath), uniqueRuleAppOtherList, false, true, uniqueRuleAppEntityList);

				if (ep is ISchemaEndPoint) {
					CheckActiveSchema(ruleAppDef, (ISchemaEndPoint)ep, multActiveSchemasList, schemaReconciliationList);
				}

				var assemblyDef = ep as AssemblyDef;

				if (assemblyDef != null && !assemblyDef.SchemaIsActivated) {
					foreach (AssemblyDef.ClassInfo classInfo in assemblyDef.ClassInfos) {
						if (classInfo.IsFunctionLibrary) {
							CheckUniqueness(new MetaDef(DefType.AssemblyDefClassInfo, classInfo.Alias, assemblyDef.AuthoringElementPath), uniqueRuleAppOtherList, false, true, uniqueRuleAppEntityList);
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks each entity, whether active or not, against independent rule set names and the
		/// rule app name, and registers it in the rule-app entity list. Then cascades are checked:
		/// at most one implicit cascade, the implicit cascade's parent must exist, and no cascade
		/// to self. A circular-reference search follows whenever any cascades exist.
		/// </summary>
		private static void Validate_Entities(RuleApplicationDef ruleAppDef, List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueRuleAppEntityList, HashSet<string> independentRuleSetNames) {
			foreach (EntityDef ent in ruleAppDef.Entities) {
				// this has to be done after inner-rule-sets have been validated since we are just looking for a RuleSet type
				foreach (RuleSetDef rsd in ent.GetAllRuleSets()) {
					if (independentRuleSetNames.Contains(rsd.Name)) {
						string message = "Entity rule set '" + rsd.Name + "' cannot have same name as independent rule set";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
					}
				}
				if (ent.Name == ruleAppDef.Name) {
					string message = "Entity name '" + ent.Name + "' cannot match the rule application name";
					otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
				}
				CheckUniqueness(new MetaDef(DefType.Entity, ent.Name, ruleAppDef.Name), uniqueRuleAppEntityList, false, true);

				ent.CheckForValidationErrors(otherDefIssuesList);

				if (ent.CascadedReferences.Count != 0) {
					bool implicitCascadeFound = false;
					foreach (CascadedReferenceDef cascade in ent.CascadedReferences) {
						if (cascade.IsImplicit) {
							if (implicitCascadeFound) {
								string message = "More than one implicit cascade was found on entity '" + ent.Name + "'";
								otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
								// The break stops the cascade loop, so the remaining cascades are
								// not checked for self-reference either.
								break;
							}
							implicitCascadeFound = true;

							if (ruleAppDef.Entities[cascade.ParentId] == null) {
								string message = "Parent entity could not be located for implicit cascade on entity '" + ent.Name + "'";
								otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
							}
						}
						if (cascade.ParentId == cascade.ChildId) {
							string message = "Cannot cascade to self on entity '" + ent.Name + "'";
							otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
						}
					}

					// Check for a circular reference
					EntityDef dupeEntity = ent.CheckForCircularReference();
					if (dupeEntity != null) {
						string message = "Circular reference detected between '" + ent.Name + "' and '" + dupeEntity.Name + "'. A parent context must be removed.";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(ent, message));
					}
				}

				ent.HasRecursiveCreateOnDemand(otherDefIssuesList);
			}
		}

		/// <summary>
		/// Handles decisions like entities: names are checked against independent rule sets and the
		/// rule app, and each decision is registered and self-checked. Its fields are counted into
		/// local dictionaries before its rule sets are walked, so the walk can compare rule set
		/// contents with field names. Field-name duplicates are then rebuilt into a fresh
		/// dictionary and reported for each decision.
		/// </summary>
		private static void Validate_Decisions(RuleApplicationDef ruleAppDef, List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueRuleAppEntityList, HashSet<string> independentRuleSetNames) {
			foreach (IxbeLix.Repository.Decisions.DecisionDef dec in ruleAppDef.Decisions) {
				// this has to be done after inner-rule-sets have been validated since we are just looking for a RuleSet type
				foreach (RuleSetDef rsd in dec.RuleSets) {
					if (independentRuleSetNames.Contains(rsd.Name)) {
						string message = "Decision rule set '" + rsd.Name + "' cannot have same name as independent rule set";
						otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(dec, message));
					}
				}
				if (dec.Name == ruleAppDef.Name) {
					string message = "Decision name '" + dec.Name + "' cannot match the rule application name";
					otherDefIssuesList.Add(RepositoryValidationErrors.AdhocErrorMessage(dec, message));
				}
				CheckUniqueness(new MetaDef(DefType.Decision, dec.Name, ruleAppDef.Name), uniqueRuleAppEntityList, false, true);

				dec.CheckForValidationErrors(otherDefIssuesList);

				Dictionary<string, List<MetaDef>> localUniqueFieldNames = new Dictionary<string, List<MetaDef>>();
				Dictionary<string, List<MetaDef>> localUniqueFieldDisplayNames = new Dictionary<string, List<MetaDef>>();
				Validate_DecisionFields(ruleAppDef, dec.Fields, dec.AuthoringElementPath, localUniqueFieldNames, localUniqueFieldDisplayNames, otherDefIssuesList);

				// Here the decision's field-name dictionary acts as the scope, and peer-level
				// duplicates are added to the rule-app entity list, keyed by path, to be reported
				// at the end.
				ValidateRuleElements(ruleAppDef, dec.RuleSets, otherDefIssuesList, uniqueRuleAppEntityList, localUniqueFieldNames);

				Dictionary<string, List<MetaDef>> uniqueEntityNamesList = new Dictionary<string, List<MetaDef>>();
				foreach (string name in localUniqueFieldNames.Keys) {
					foreach (MetaDef def in localUniqueFieldNames[name]) {
						CheckUniqueness(def, uniqueEntityNamesList, false, true);
					}
				}

				BuildDuplicateErrorMessages(otherDefIssuesList, ruleAppDef, uniqueEntityNamesList);

				// validate vocabulary
				if (dec.Vocabulary != null) {
					ProcessVocabulary(dec.Vocabulary, otherDefIssuesList);
				}
			}
		}

		/// <summary>
		/// Same counting scheme as ProcessFieldList for decision fields: each name gets one entry
		/// and a second when it repeats within the list, and display names pass up only when
		/// repeated. There is no nesting and no value-list or cascade checking.
		/// </summary>
		private static void Validate_DecisionFields(RuleApplicationDef ruleAppDef, DefCollection<DecisionFieldDef> fields, string currentXPath, IDictionary<string, List<MetaDef>> uniqueDecisionFieldNamesList, IDictionary<string, List<MetaDef>> uniqueDecisionFieldDisplayNamesList, List<CompileError> otherDefIssuesList) {
			Dictionary<string, int> localUniqueNames = new Dictionary<string, int>();
			Dictionary<string, List<MetaDef>> localUniqueDisplayNames = new Dictionary<string, List<MetaDef>>();

			foreach (DecisionFieldDef dfDef in fields) {
				if (ruleAppDef.AllowRuleInactivation && !dfDef.IsActive) {
					continue;
				}

				dfDef.CheckForValidationErrors(otherDefIssuesList);

				if (localUniqueNames.ContainsKey(dfDef.Name)) {
					localUniqueNames[dfDef.Name] += 1;
				}
				else {
					localUniqueNames.Add(dfDef.Name, 1);
				}

				if (!string.IsNullOrEmpty(dfDef.DisplayName)) {
					if (!localUniqueDisplayNames.ContainsKey(dfDef.DisplayName)) {
						localUniqueDisplayNames.Add(dfDef.DisplayName, new List<MetaDef>(new[] { new MetaDef(DefType.Field, dfDef.Name, currentXPath) }));
					}
					else {
						localUniqueDisplayNames[dfDef.DisplayName].Add(new MetaDef(DefType.Field, dfDef.Name, currentXPath));
					}
				}
			}

			foreach (string name in localUniqueNames.Keys) {
				if (!uniqueDecisionFieldNamesList.ContainsKey(name)) {
					uniqueDecisionFieldNamesList.Add(name, new List<MetaDef>(new[] { new MetaDef(DefType.Field, name, currentXPath) }));
				}
				if (localUniqueNames[name] > 1) {
					uniqueDecisionFieldNamesList[name].Add(new MetaDef(DefType.Field, name, currentXPath));
				}
			}

			foreach (string displayName in localUniqueDisplayNames.Keys) {
				if (localUniqueDisplayNames[displayName].Count > 1) {
					if (!uniqueDecisionFieldDisplayNamesList.ContainsKey(displayName)) {
						uniqueDecisionFieldDisplayNamesList.Add(displayName, new List<MetaDef>());
					}
					uniqueDecisionFieldDisplayNamesList[displayName].AddRange(localUniqueDisplayNames[displayName]);
				}
			}
		}

		/// <summary>
		/// Library names are checked across the rule app and UDF names within each library, both
		/// without regard to case. UDF duplicates are reported for each library right away.
		/// </summary>
		private static void Validate_UdfLibs(RuleApplicationDef ra, List<CompileError> errors, Dictionary<string, List<MetaDef>> uniqueUDFLibraryList) {
			foreach (UdfLibraryDef udfLib in ra.UdfLibraries) {
				udfLib.CheckForValidationErrors(errors);
				CheckUniqueness(new MetaDef(DefType.UdfLibrary, udfLib.Name, ra.Name), uniqueUDFLibraryList, false, true);
				RepositoryValidation.CheckFor_BlankOrInvalidName(udfLib, udfLib.Name, false, errors);

				Dictionary<string, List<MetaDef>> uniqueUDFs = new Dictionary<string, List<MetaDef>>(StringComparer.InvariantCultureIgnoreCase);
				foreach (UdfDef udf in udfLib.UserDefinedFunctions) {
					RepositoryValidation.CheckFor_BlankOrInvalidName(udf, udf.Name, false, errors);
					udf.CheckForValidationErrors(errors);

					CheckUniqueness(new MetaDef(DefType.Udf, udf.Name, udf.AuthoringElementPath), uniqueUDFs, false, true);
				}

				BuildDuplicateErrorMessages(errors, ra, uniqueUDFs);
			}
		}

		/// <summary>
		/// Category names share one dictionary, and its duplicates are reported by ValidateRuleApp
		/// at the end.
		/// </summary>
		private static void Validate_Categories(RuleApplicationDef ra, List<CompileError> otherDefIssuesList, Dictionary<string, List<MetaDef>> uniqueCategoryList) {
			foreach (CategoryDef category in ra.Categories) {
				RepositoryValidation.CheckFor_BlankOrInvalidName(category, category.Name, false, otherDefIssuesList);
				category.CheckForValidationErrors(otherDefIssuesList);
				CheckUniqueness(new MetaDef(DefType.Category, category.Name, ra.AuthoringElementPath), uniqueCategoryList, false, true);
			}
		}

		/// <summary>
		/// Finds a def to attach an error to, searching in this order: the rule app, then each
		/// entity and its rule set folders, categories, data elements and their folders, end
		/// points, and independent rule sets and their folders. The first match wins, and null is
		/// returned when nothing matches.
		/// </summary>
		private static class GetDefByNameHelper {
			internal static RuleRepositoryDefBase GetDefbyName(RuleApplicationDef ruleAppDef, string name) {
				List<RuleRepositoryDefBase> defList = new List<RuleRepositoryDefBase>();
				// FindDef is called a second time to return the result once the first call shows a
				// match.
				if (ruleAppDef.FindDef(name) != null) {
					return ruleAppDef.FindDef(name);
				}

				foreach (EntityDef ed in ruleAppDef.Entities) {
					if (ed.FindDef(name) != null) {
						return ed.FindDef(name);
					}

					// Only folders are searched in depth. Results go into the shared defList, and
					// the first entry added is returned.
					foreach (RuleElementDef red in ed.RuleElements) {
						CheckRuleElements(defList, red, name);

						if (defList.Count > 0) {
							return defList[0];
						}
					}
				}

				if (ruleAppDef.Categories.Contains(name)) {
					return ruleAppDef.Categories[ruleAppDef.Categories.IndexOf(name)];
				}

				foreach (DataElementDef dsrdd in ruleAppDef.DataElements) {

					// Checks the top-level collection by name; this runs inside the loop, so it is
					// reached only when the collection has at least one element.
					if (ruleAppDef.DataElements.Contains(name)) {
						return ruleAppDef.DataElements[ruleAppDef.DataElements.IndexOf(name)];
					}

					if (dsrdd.FindDef(name) != null) {
						return dsrdd.FindDef(name);
					}

					CheckDataElements(defList, dsrdd, name);

					if (defList.Count > 0) {
						return defList[0];
					}
				}

				if (ruleAppDef.EndPoints.Contains(name)) {
					return ruleAppDef.EndPoints[ruleAppDef.EndPoints.IndexOf(name)];
				}

				foreach (RuleSetDefBase rsdd in ruleAppDef.RuleSets) {
					if (ruleAppDef.RuleSets.Contains(name)) {
						return ruleAppDef.RuleSets[ruleAppDef.RuleSets.IndexOf(name)];
					}

					if (rsdd.FindDef(name) != null) {
						return rsdd.FindDef(name);
					}

					CheckRuleElements(defList, rsdd, name);

					if (defList.Count > 0) {
						return defList[0];
					}
				}
				return null;
			}

			/// <summary>
			/// Recursively collects rule sets with a matching name from folders at any depth; a
			/// direct match in a folder is added before matches found deeper.
			/// </summary>
			private static void CheckRuleElements(ICollection<RuleRepositoryDefBase> defList, RuleElementDef def, string name) {
				if (def.RuleElementType == RuleElementType.RuleSetFolder) {
					RuleSetFolderDef rsfd = (RuleSetFolderDef)def;
					if (rsfd.RuleSets.Contains(name)) {
						defList.Add(rsfd.RuleSets[rsfd.RuleSets.IndexOf(name)]);
					}
					for (int i = 0; i < rsfd.RuleSets.Count; i++) {
						CheckRuleElements(defList, rsfd.RuleSets[i], name);
					}
				}
			}

			/// <summary>
			/// The data element counterpart of CheckRuleElements, searching folders recursively and
			/// adding direct matches first.
			/// </summary>
			private static void CheckDataElements(ICollection<RuleRepositoryDefBase> defList, DataElementDef def, string name) {
				if (def.DataElementType == DataElementType.DataFolder) {
					DataFolderDef dfd = (DataFolderDef)def;
					if (dfd.DataElements.Contains(name)) {
						defList.Add(dfd.DataElements[dfd.DataElements.IndexOf(name)]);
					}
					for (int i = 0; i < dfd.DataElements.Count; i++) {
						CheckDataElements(defList, dfd.DataElements[i], name);
					}
				}
			}
		}

		/// <summary>
		/// Attaches the message to the def found by name; when none is found, the error is created
		/// with a default Guid instead.
		/// </summary>
		private static CompileError CreateCompileErrorForTargetElementName(RuleApplicationDef ruleAppDef, string name, BuildErrorMessage errorMessage) {
			var localDefinition = GetDefByNameHelper.GetDefbyName(ruleAppDef, name);

			CompileError compileError;
			if (localDefinition != null) {
				compileError = RepositoryValidationErrors.CreateCompileError(localDefinition, errorMessage);
			}
			else {
				compileError = RepositoryValidationErrors.CreateCompileError(new Guid(), errorMessage);
			}
			return compileError;
		}

		/// <summary>
		/// Returns null when the name is acceptable, or else a message. A blank name is accepted
		/// when not required. A required empty string is rejected as blank. Otherwise the name is
		/// run through the reserved-word converter: a null result means invalid, and any change
		/// means the name broke the naming rule, and the converted form is offered as a suggestion.
		/// </summary>
		public static string ValidateName(string name, bool required) {
			if (string.IsNullOrWhiteSpace(name) && !required)
				return null;

			// Only the exact empty string gets the blank message; a required whitespace-only name
			// goes on to the converter.
			if(name == string.Empty)
				return "Blank name not allowed.";

			string validatedName = ReservedWordProvider.ConvertToValidNameNullRet(name);

			if (validatedName == null)
				return "Invalid name.";

			if(validatedName != name)
				return "Name must begin with a letter or underscore and contain only letters, numbers, and underscores. Suggested name: " + validatedName;
			
			return null;
		}
	}
}
