/*
 * Models one entity type in a rule application: its field tree, its rule elements and rule sets,
 * its classifications, an optional vocabulary and its cascaded references to parent entities.
 * Names are resolved by walking regular-expression-split paths. Each step looks first in field
 * collections, then in the data-type entity of an entity-typed field, then through cascaded parent
 * entities. The Guid setter keeps cascades and external endpoint bindings pointing at the entity
 * when its identity changes. Validation, circular-cascade and create-on-demand checks reach other
 * entities through the owning rule application, so most lookups return null or nothing found when
 * no rule application is attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Common.Utilities;
using System.ComponentModel;
using System.Reflection;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.Extensions.Salesforce.EndPoints;
using IxbeLix.Common.Attributes;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository
{
	// Entity definition that serializes to XML. Its child collections are created lazily on first
	// read, and each collection setter points the collection's item parent back at this entity so
	// that children can find their owner. The members ending in Specified follow the XmlSerializer
	// convention: they decide whether the matching member is written, and their empty setters let
	// deserialization run without changing state.
	[Serializable]
#pragma warning disable 0618
	[System.Xml.Serialization.XmlInclude(typeof(EntityDefInfo))]
	[DebuggerDisplay("{ToDebuggerDisplay()}")]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class EntityDef : RuleRepositoryDefBase, IContainsFields, INotifyPropertyChanged, IContainsRuleElements, INameResolver, IContainsContextVersionSettings, IContainsVocabulary
	{
		#region Events

		/// <summary>
		/// Change handlers are marked NonSerialized, so binary serialization never carries
		/// subscribers along with the definition.
		/// </summary>
		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _displayNameChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _classificationsChanged;

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _implicitCascadeChanged;

		#endregion

		#region Constructors

		public EntityDef()
		{
		}

		public EntityDef(string name) : base(name)
		{
		}

		#endregion

		#region Overrides

		[XmlAttribute]
		public override Guid Guid
		{
			get
			{
				return base.Guid;
			}
			set
			{
				// The old value is captured before assignment because every cascade and endpoint
				// reference still holds it and must be matched against it.
				Guid oldGuid = base.Guid;
				base.Guid = value;

				RuleApplicationDef ruleApp = GetRuleApp();
				if (ruleApp == null)
				{
					return;
				}

				// Every definition in the rule application is visited, and any entity or field
				// cascade whose parent or child id equals the old guid is rewritten. Without this,
				// renaming the identity would orphan cascades in other entities.
				ruleApp.VisitDefs(delegate(RuleRepositoryDefBase def)
				{
					CascadedReferenceDefCollection cascades = (def as EntityDef)?.CascadedReferences ?? (def as FieldDef)?.CascadedReferences;
					if (cascades == null)
					{
						return;
					}

					foreach (CascadedReferenceDef cascade in cascades)
					{
						if (cascade.ParentId == oldGuid)
						{
							cascade.ParentId = value;
						}

						if (cascade.ChildId == oldGuid)
						{
							cascade.ChildId = value;
						}
					}
				});

				// don't bother updating EP references as we go - it will be a lot easier to revert them in a batch at the end
				if (ruleApp.RuleAppSerializeInProgress)
				{
					return;
				}

				// Only Salesforce schema endpoints carry entity bindings. Within each endpoint,
				// only the first object bound to the old guid is rebound before the loop moves on
				// to the next endpoint.
				foreach (EndPointDef endPoint in ruleApp.EndPoints)
				{
					var spDef = endPoint as SalesforceSchemaDef;
					if (spDef == null)
					{
						continue;
					}

					foreach (SalesforceObjectMetadata salesForceObject in spDef.SalesforceObjects)
					{
						if (salesForceObject.IxbeLixEntityGuid != oldGuid)
						{
							continue;
						}

						salesForceObject.IxbeLixEntityGuid = value;
						break;
					}
				}
			}
		}

#pragma warning restore 0618
		[XmlIgnore]
		public AssemblyDef.ClassInfo BoundEntityTypeInfo
		{
			get
			{
                // Null whenever the entity has no selected external schema binding.
                return ExternalSchemaEntityDef?.BoundEntityTypeInfo;
			}
		}

		public RuleSetDef[] GetRuleSets()
		{
			return RuleElements.OfType<RuleSetDef>().ToArray();
		}

		public bool HasActiveAutoRuleSets
		{
			// Counts rule sets found anywhere under this entity's own rule elements, including
			// folders. It is true only if at least one is both active and set to fire
			// automatically.
			get { return GetAllRuleSets().Any(rs => rs.IsActive && rs.FireMode == RuleSetFireMode.Auto); }
		}

		#region RuleElements

		public RuleActionDef[] GetEntityScopeActions()
		{
			return RuleElements.OfType<RuleActionDef>().ToArray();
		}

		#endregion

		#region Base overrides

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// When the catalog state is read-only, classifications, fields and vocabulary are left
			// untouched. Rule elements below are refactored in every case.
			if (!CatalogState.IsReadOnly())
			{
				if (_classifications != null)
				{
					for (int x = 0; x < _classifications.Count; x++)
					{
						_classifications[x].HandleRuleRefactor(e);
					}
				}

				for (int x = 0; x < Fields.Count; x++)
				{
					Fields[x].HandleRuleRefactor(e);
				}

				Vocabulary?.HandleRuleRefactor(e);
			}

			// Rule elements are passed the refactor in order, before the context-free cases below
			// add this entity's own names.
			for (int x = 0; x < RuleElements.Count; x++)
			{
				RuleElements[x].HandleRuleRefactor(e);
			}

			// Context-free refactor types
			switch (e.RefactorType)
			{
				// Get invalid function names (user-defined functions)
				case RuleRefactorType.CollectInvalidFunctionNames:
					// The entity's name is reported as taken for every definition other than this
					// one, so a definition is never blocked by its own name.
					var cifnEea = (CollectInvalidFunctionNamesEventArgs)e;
					if (cifnEea.Def.Guid != Guid)
					{
						cifnEea.Add(Name, Guid);
					}
					break;

				// The display name blocks a template name only when the entity takes part in the
				// business language.
				case RuleRefactorType.CollectInvalidTemplateNames:
					var citnEea = (CollectInvalidTemplateNamesEventArgs)e;
					if (citnEea.Def.Guid != Guid)
					{
						if (IncludeInBusinessLanguage)
						{
							citnEea.Add(DisplayName, Guid, InvalidTemplateNameType.Entity);
						}
					}
					break;
			}
		}

		protected internal override bool CheckForModified(RuleRepositoryDefBase editedDef, bool forSecurity)
		{
			// MemberwiseClone is shallow, so replacing fields on the clones leaves the real entity
			// untouched. Parent, security, fields, rule elements and vocabulary are blanked on
			// both sides, and the content codes then differ only when the entity's own properties
			// differ.
			EntityDef thisEntity = (EntityDef)this.MemberwiseClone();
			EntityDef thatEntity = (EntityDef)((EntityDef)editedDef).MemberwiseClone();
			thisEntity.SetParent(null);
			thatEntity.SetParent(null);
			thisEntity.SecurityPermissions = RuleRepositoryDefBase.EmptySecurityPermissionCollection;
			thatEntity.SecurityPermissions = RuleRepositoryDefBase.EmptySecurityPermissionCollection;

			thisEntity._fields = EmptyFieldDefCollection;
			thatEntity._fields = EmptyFieldDefCollection;

			thisEntity._ruleElements = EmptyRuleElementDefCollection;
			thatEntity._ruleElements = EmptyRuleElementDefCollection;

			thisEntity._vocabulary = null;
			thatEntity._vocabulary = null;

			// Any difference in the content string code, computed with the same security flag on
			// both sides, counts as a modification.
			return thisEntity.GetContentStringCode(forSecurity) != thatEntity.GetContentStringCode(forSecurity);
		}

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool result = false;
			var thatEntity = (EntityDef)editedDef;

			// Display name is compared through the getter, so an entity with no explicit display
			// name compares by its Name.
			if (this.DisplayName != thatEntity.DisplayName)
			{
				result = true;
				this.AddStandardChangeMessage(messages, "Display Name", this.DisplayName, thatEntity.DisplayName);
			}
			// The independence flag is reported with readable labels. Old value first, new value
			// second: an entity going from independent to dependent yields "Independent" then
			// "Dependent".
			if (this.IsIndependent != thatEntity.IsIndependent)
			{
				result = true;
				if (this.IsIndependent)
				{
					this.AddStandardChangeMessage(messages, "type", "Independent", "Dependent");
				}
				else
				{
					this.AddStandardChangeMessage(messages, "type", "Dependent", "Independent");
				}
			}
			return result;
		}

		#endregion

		#endregion

		#region Rule Elements

		/// <summary>
		/// Backing store for the rule elements. It stays null until read, and RuleElementsSpecified
		/// relies on that to skip writing an empty list.
		/// </summary>
		private RuleElementDefCollection _ruleElements;

		public RuleElementDefCollection RuleElements
		{
			get
			{
				// Lazily creates the collection owned by this entity, so callers never see null.
				return _ruleElements ?? (_ruleElements = new RuleElementDefCollection(this));
			}
			set
			{
				_ruleElements = value;
				if (_ruleElements != null)
				{
					_ruleElements._itemParent = this;
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool RuleElementsSpecified
		{
			// Reads the backing field, not the property, so checking whether to serialize never
			// creates an empty collection.
			get { return _ruleElements != null && _ruleElements.Count != 0; }
			set { }
		}

		private RuleSetRootDef _ruleSetsRootDef;

		/// <summary>
		/// Entities default to independent. IsIndependentSpecified uses this so that only the
		/// non-default value, false, is written.
		/// </summary>
		private const bool IsIndependentDefault = true;
		private bool _isIndependent = IsIndependentDefault;

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Deprecated, instead use methods on EntityDef")]
		public RuleSetRootDef RuleSetsRoot
		{
			get
			{
				// Created on first use and parented to this entity. GetAllRootItems and disposal
				// read it through this property, so both can create it.
				return _ruleSetsRootDef ?? (_ruleSetsRootDef = new RuleSetRootDef(this));
			}
			set
			{
				_ruleSetsRootDef = value;
				_ruleSetsRootDef.SetParent(this);
			}
		}

		#endregion


		/// <summary>
		/// Backing store for the top-level fields. Deeper fields hang off each FieldDef's own
		/// Fields collection.
		/// </summary>
		private FieldDefCollection _fields;

		/// <summary>
		/// This is the collection of child fields for this entity def.  This is where the hierarchy of fields start.
		/// </summary>
		/// <value></value>
		/// <remarks></remarks>
		public FieldDefCollection Fields
		{
			[System.Diagnostics.DebuggerStepThrough()]
			get
			{
				return _fields ?? (_fields = new FieldDefCollection(this));
			}
			[System.Diagnostics.DebuggerStepThrough()]
			set
			{
				_fields = value;
				if (_fields != null)
				{
					_fields._itemParent = this;
				}
			}
		}

		public FieldDefCollection GetAddressableFields()
		{
			return Fields;
		}

		FieldDef IContainsFields.GetAddressableField(string fieldName, bool useNameCache)
		{
			// Name lookup in the top-level fields only, optionally through the collection's name
			// cache. Nested fields are not searched.
			return Fields[fieldName, useNameCache];
		}

		public string DataTypeEntityName
		{
			get { return Name; }
		}

		/// <summary>
		/// Shared empty collection that CheckForModified places on clones so that fields are left
		/// out of the comparison.
		/// </summary>
		private static readonly FieldDefCollection EmptyFieldDefCollection = new FieldDefCollection();

		/// <summary>
		/// Resolves a rule set by exact ordinal name within a context. For an entity, its own rule
		/// sets are tried first, then those of cascaded parent entities, recursively. For a field,
		/// the field's rule sets are tried first, then the rule sets of its entity data type. A
		/// null rule application limits the search to the context itself.
		/// </summary>
		internal static RuleSetDef GetRuleSet(IContainsFields ruleSetContext, string ruleSetName, IContainsEntities ruleAppDef)
		{
			var entity = ruleSetContext as EntityDef;
			if (entity != null)
			{
				foreach (RuleSetDef ruleSet in entity.GetAllRuleSets())
				{
					if (string.Equals(ruleSet.Name, ruleSetName, StringComparison.Ordinal))
					{
						return ruleSet;
					}
				}

				// Without a rule application the cascade parents cannot be resolved, so the search
				// stops here.
				if (ruleAppDef == null)
				{
					return null;
				}

				return entity.GetRuleSetViaCascadeRecurse(ruleSetName, ruleAppDef);
			}

			// Any context that is not an entity is treated as a field. The cast throws for any
			// other IContainsFields.
			var field = (FieldDef)ruleSetContext;
			foreach (RuleSetDef ruleSet in field.GetAllRuleSets())
			{
				if (string.Equals(ruleSet.Name, ruleSetName, StringComparison.Ordinal))
				{
					return ruleSet;
				}
			}

			if (ruleAppDef == null)
			{
				return null;
			}

			// Only entity-typed fields fall back to their type's rule sets. The type entity's
			// cascades are not followed here.
			if (field.DataType == DataType.Entity)
			{
				entity = ruleAppDef.Entities[field.DataTypeEntityName];
				foreach (RuleSetDef ruleSet in entity.GetAllRuleSets())
				{
					if (string.Equals(ruleSet.Name, ruleSetName, StringComparison.Ordinal))
					{
						return ruleSet;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// This allows you to find one of this entity's rule sets by a relative path specification
		/// including the rule set's name. Field dereferences are supported.
		/// </summary>
		/// <param name="relativeRuleSetPath">For example, request this def's rule set named "Utilities"
		/// would use the relative path "Utilities", while retrieving a rule set named "Valid" from
		/// child field "State" would use "State.Valid".</param>
		/// <returns></returns>
		/// <remarks></remarks>
		public RuleSetDef GetRuleSet(string relativeRuleSetPath)
		{
			// Null, empty or whitespace paths return null before any parsing.
			if (string.IsNullOrWhiteSpace(relativeRuleSetPath))
			{
				return null;
			}

			string ruleSetName;
			IContainsFields ruleSetContext;

			// RuleSetPathParse splits at the last dot, because its first group is greedy.
			// "State.Valid" gives context "State" and name "Valid"; "A.B.C" gives context "A.B"
			// and name "C".
			var match = RuleSetPathParse.Match(relativeRuleSetPath);
			if (match.Success)
			{
				ruleSetName = match.Groups[2].Value;
				ruleSetContext = GetRelativeContext(match.Groups[1].Value, this, ThisRuleApp);
				if (ruleSetContext == null)
				{
					return null;
				}
			}
			else
			{
				// A path with no dot names a rule set directly on this entity.
				ruleSetName = relativeRuleSetPath;
				ruleSetContext = this;
			}

			return GetRuleSet(ruleSetContext, ruleSetName, ThisRuleApp);
		}

		internal static IContainsFields GetRelativeContext(string relativeContextPath, IContainsFields currentContext, IContainsEntities ruleAppDef)
		{
			// An empty remaining path means the walk is finished, so the context reached so far is
			// the answer.
			if (currentContext == null || string.IsNullOrEmpty(relativeContextPath))
			{
				return currentContext;
			}

			// RelPathParse captures one segment: group 1 is the name, group 2 an optional
			// parenthesized indexer, and group 3 the dots after it. "Orders(1).Total" first yields
			// "Orders", "(1)" and ".".
			var match = RelPathParse.Match(relativeContextPath);            // Get the next bit up to a dot or indexer.
			if (!match.Success)
			{
				return null;
			}

			var isFieldDef = currentContext is FieldDef;
			// A segment followed by a dot must be dereferenced, so the rest of the path has to be
			// resolved against whatever this segment finds.
			var isDeReferenced = match.Groups[3].Length > 0;
			var currentName = match.Groups[1].Value;
			string nameRemaining = null;

			IContainsFields context;
			EntityDef entity;

			if (isDeReferenced)
			{
				// Prepare the rest of the path.
				var peek = match.NextMatch();
				if (peek.Success)
				{
					// The rest of the path starts at the next segment's name, searched from just
					// past the current name and a dot. For "Address.City", the next name "City" is
					// found from index 8, so the remaining path is "City".
					nameRemaining = relativeContextPath.Substring(relativeContextPath.IndexOf(peek.Groups[1].Value, currentName.Length + 1));
				}
			}

			// See if we can find a field.
			// If the context we're currently at is a field
			if (isFieldDef) // the current context is a field
			{
				// Lookup order for a field context: its own subfields, then the fields of its
				// entity data type, then the fields of the entity that owns the field.
				FieldDef fromField = (FieldDef)currentContext;
				// Check subfields of this field
				context = fromField.Fields[currentName];

				if (context == null && fromField.DataType == DataType.Entity)
				{
					// Check subfields of this field's data type entity if need be...
					context = ruleAppDef.Entities[fromField.DataTypeEntityName].Fields[currentName];
				}

				if (context == null)
				{
					// Check parent entity else.
					context = fromField.ThisEntity.Fields[currentName];
				}
			}
			else
			{   // the current context is an entity (the top-level, this.whatever)
				// A segment equal to the entity's own name qualifies the path and resolves to the
				// entity itself. "Invoice.Total" on entity Invoice therefore stays on Invoice for
				// "Total".
				if (currentName == currentContext.Name)
				{
					// This entity, because the qualitifer matches the entity def's name, 
					//	so just move right along.
					context = currentContext;
				}
				else
				{
					// Check this entity's fields
					context = ((EntityDef)currentContext).Fields[currentName];
				}
			}

			// If found, get the next bit or return it if it's all spent.
			if (context != null)
			{
				// An undereferenced segment is the last one, so the match is returned directly.
				// Otherwise the walk continues from it with the remaining path.
				if (!isDeReferenced)
				{
					return context;
				}
				return GetRelativeContext(nameRemaining, context, ruleAppDef);
			}

			// If unfound, check the cascades of this field or parent entity
			foreach (var cascade in isFieldDef ? ((FieldDef)currentContext).CascadedReferences : ((EntityDef)currentContext).CascadedReferences)
			{
				// When nothing matched locally, each cascaded parent entity is tried. Either the
				// segment names the parent entity itself, or the segment is resolved as a path
				// inside that parent. The first hit stops the loop.
				entity = ruleAppDef.Entities[cascade.ParentId];
				if (entity != null)
				{
					if (string.Equals(entity.Name, currentName, StringComparison.Ordinal))
					{
						context = entity;
					}
					else
					{
						context = GetRelativeContext(currentName, entity, ruleAppDef);
					}
					if (context != null)
					{
						break;
					}
				}
			}
			{
				// A context found through a cascade continues the walk just as a local match
				// would. An undereferenced hit falls through to the final return.
				if (context != null)
				{
					if (isDeReferenced)
					{
						return GetRelativeContext(nameRemaining, context, ruleAppDef);
					}
				}
				else
				{
					// The last fallback covers only entity-typed fields: the cascades declared on
					// the field's data-type entity are tried in the same way.
					if (isFieldDef)
					{
						FieldDef fieldContext = (FieldDef)currentContext;
						if (fieldContext.DataType == DataType.Entity)
						{
							foreach (CascadedReferenceDef cascade in ruleAppDef.Entities[fieldContext.DataTypeEntityName].CascadedReferences)
							{
								entity = ruleAppDef.Entities[cascade.ParentId];
								if (entity != null)
								{
									if (string.Equals(entity.Name, currentName, StringComparison.Ordinal))
									{
										context = entity;
									}
									else
									{
										context = GetRelativeContext(currentName, entity, ruleAppDef);
									}
									if (context != null)
									{
										break;
									}
								}
							}
							// The non-short-circuit & evaluates both operands, which is harmless
							// here because both are plain booleans.
							if ((context != null & isDeReferenced))
							{
								return GetRelativeContext(nameRemaining, context, ruleAppDef);
							}
						}
					}
				}
			}
			// Null when no step found the segment.
			return context;
		}

		private RuleSetDef GetRuleSetViaCascadeRecurse(string ruleSetName, IContainsEntities ruleAppDef)
		{
			// Walks cascade parents depth-first: each parent's own rule sets first, then that
			// parent's ancestors, before the next cascade. String equality here is ordinal.
			foreach (var cascade in CascadedReferences)
			{
				var entity = ruleAppDef.Entities[cascade.ParentId];
				if (entity != null)
				{
					foreach (var ruleSet in entity.GetAllRuleSets())
					{
						if (ruleSet.Name == ruleSetName)
						{
							return ruleSet;
						}
					}
					// Reaching up the cascade chain lets rule sets declared on grandparent
					// entities resolve by name from a child.
					var inheritedRuleSet = entity.GetRuleSetViaCascadeRecurse(ruleSetName, ruleAppDef);
					if (inheritedRuleSet != null)
					{
						return inheritedRuleSet;
					}
				}
			}
			return null;
		}

		public FieldDef GetField(string relName)
		{
			return (FieldDef)GetFieldOrEntityPrivate(relName, false);
		}

		public IContainsFields GetFieldOrEntity(string relName)
		{
			return GetFieldOrEntityPrivate(relName, true);
		}

		private IContainsFields GetFieldOrEntityPrivate(string relName, bool returnEntityIfDataTypeField)
		{
			// The first segment may be this entity's name or a top-level field name. A string that
			// does not match the pattern at all gives null.
			var match = RelPathParse.Match(relName);
			// Get the first bit, quite possibly our entity name.
			if (!match.Success)
			{
				return null;
			}
			// When the first segment is the entity name it is skipped and the next segment must
			// name a top-level field. "Invoice" alone returns null, while "Invoice.Lines" and
			// "Lines" both start at the field Lines.
			FieldDef startContext;

			Match nextMatch;

			// If this is not our entity name, start with our entity name, otherwise, skip it.
			if (match.Groups[1].Value == this.Name)
			{
				nextMatch = match.NextMatch();
				if (!nextMatch.Success)
				{
					return null;
				}
				startContext = this.Fields[nextMatch.Groups[1].Value];
			}
			else
			{
				nextMatch = match;
				startContext = this.Fields[match.Groups[1].Value];
			}

			if (startContext == null)
			{
				return null;
			}

			return GetFieldOrEntityRecurse(nextMatch, startContext, returnEntityIfDataTypeField);
		}
	

	/// <summary>
	/// Walks the remaining segments field by field. At the last segment, group 2 (the indexer)
	/// decides the result. An indexer on a non-collection gives null. An indexed collection gives
	/// null for a plain field request, or the entity of an entity-typed collection when entities
	/// are wanted.
	/// </summary>
	internal static IContainsFields GetFieldOrEntityRecurse(Match match, FieldDef startContext, bool returnEntityIfDataTypeField)
		{
			// No further segment means startContext is the field named by the last match, and only
			// the indexer and data-type rules remain to decide the result.
			var nextMatch = match.NextMatch();
			if (!nextMatch.Success)
			{
				// The only way we would end up here is if we had a successful parse of a previous match AND 
				//	there are no more valid matches.
				if (startContext.IsCollection)
				{
					// Example: "Lines(1)" on a collection of entity type Line returns the Line
					// entity when entities are wanted. For a plain field request it returns null;
					// without the indexer it returns the field Lines.
					if (returnEntityIfDataTypeField)
					{
						if (startContext.IsAnEntityDataType && match.Groups[2].Value != string.Empty)
						{
							return startContext.ThisRuleApp.Entities[startContext.DataTypeEntityName];
						}
					}
					else if (match.Groups[2].Value != string.Empty)
					{
						return null;
					}
				}
				else
				{
					// A non-collection field named without an indexer resolves to the field, or to
					// its data-type entity when entities are wanted.
					if (match.Groups[2].Value != string.Empty) // We don't want a field, we want a collection
					{
						return null;
					}
					else if (returnEntityIfDataTypeField && startContext.IsAnEntityDataType)
					{
						return startContext.ThisRuleApp.Entities[startContext.DataTypeEntityName];
					}
				}

				return startContext;
			}
			// Any missing intermediate segment ends the walk with null.
			var next = startContext.GetAddressableFields()?[nextMatch.Groups[1].Value];
			if (next != null)
			{
				return GetFieldOrEntityRecurse(nextMatch, next, returnEntityIfDataTypeField);
			}
			return null;
		}

		/// <summary>
		/// Finds every field with the specified name
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public FieldDef[] FindFields(string name)
		{
			return FindFields(name, false);
		}

		/// <summary>
		/// Finds every field with the specified name
		/// </summary>
		/// <param name="name"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public FieldDef[] FindFields(string name, bool ignoreCase)
		{
			// Depth-first: each top-level field is checked before its descendants, so results come
			// in tree order.
			List<FieldDef> fields = new List<FieldDef>();
			foreach (FieldDef field in Fields)
			{
				if (string.Equals(field.Name, name, (ignoreCase) ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
				{
					fields.Add(field);
				}
				// Descendants are searched whether or not their parent matched, so nested fields
				// with the same name are all returned.
				fields.AddRange(field.FindFields(name, ignoreCase));
			}
			return fields.ToArray();
		}

		/// <summary>
		/// Methods collection in this entity def
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool MethodsSpecified
		{
			// Always false, so no methods element is ever written.
			get { return false; }
			set { }
		}

		public bool HasInstanceMethods()
		{
			return false;
		}

		[Obsolete("Please use ReservedWordProvider.ConvertToValidName() instead.", true)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static string ConvertToValidName(string candidateName)
		{
			// Obsolete with error set, so any compiled call fails to build. A reflective call
			// throws.
			throw new NotSupportedException();
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsEmpty
		{
			// Lazily creates both collections when read, and is true only when both are empty.
			get { return (Fields.Count == 0) && (RuleElements.Count == 0); }
		}


		/// <summary>
		/// Signifies if this entity definition is a stand-alone entity or a dependent/related
		/// </summary>
		/// <value></value>
		/// <remarks></remarks>
		[ModelProperty]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsIndependent
		{
			get { return _isIndependent; }
			set { _isIndependent = value; }
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsIndependentSpecified
		{
			// Written only when false, the non-default value.
			get { return !_isIndependent; }
			set { }
		}

		[NonSerialized]
		private EntityDefInfo _externalBoundEntityDefInfo;

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public EntityDefInfo ExternalSchemaEntityDef
		{
			get
			{
				// Returns the cached binding once one has been found. A miss is not cached, so the
				// endpoint search runs again on every later read.
				if (_externalBoundEntityDefInfo != null)
				{
					return _externalBoundEntityDefInfo;
				}

				// Without an owning rule application no endpoints can be searched.
				var ruleApp = ThisRuleApp;
				if (ruleApp == null)
				{
					return null;
				}

				// the IEndPoint/ISchemaEndPoint implementations should ensure some rigor for the assertion that only one EndPoint will specify a different bound def for a single bound def guid
				foreach (ISchemaEndPoint ep in ruleApp.GetSchemaEndPoints())
				{
					// Endpoint infos are looked up by this entity's Name. The first endpoint that
					// holds a selected info for it wins.
					EntityDefInfo entityInfo = ep.EntityDefsInfo.EntityDefInfos[Name];
					if (entityInfo == null || !entityInfo.IsSelected)
					{
						continue;
					}

					// The circular-reference support of the chosen endpoint is copied onto the
					// shared info object while it is cached.
					_externalBoundEntityDefInfo = entityInfo;
					_externalBoundEntityDefInfo.SchemaSupportsCircularReferences = ep.SupportCircularReferences;
					break;
				}

				return _externalBoundEntityDefInfo;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetExternalSchemaDef()
		{
			// Clearing the cache makes the next read of ExternalSchemaEntityDef search the
			// endpoints again, for example after bindings change.
			_externalBoundEntityDefInfo = null;
		}

		public string GetSchemaSourceInfo()
		{
			var entityInfo = ExternalSchemaEntityDef;
			// Yields "Internal" for unbound entities, or "External: " followed by the name of the
			// definition that owns the endpoint's entity info.
			return entityInfo == null ? "Internal" : "External: " + entityInfo.ThisEntityDefsInfo.Parent.TheRuleRepositoryDefBase.Name;
		}

		[XmlIgnore]
		public override bool IsTestableNode
		{
			get
			{
				return true;
			}
		}

		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection
		{
			get
			{
				if (Parent == null)
				{
					// Throws instead of returning null, and assumes the parent is a rule
					// application whose Entities collection holds this entity.
					throw new RuleException("Parent has not been set for '" + Name + "'");
				}
				return ((RuleApplicationDef)Parent).Entities;
			}
		}

		#region Helper methods

		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType)
		{
			// Maps a member type to the matching child collection, including subclasses. Field
			// types and IFieldOrParameterDef map to Fields, rule element types map to
			// RuleElements, classifications map to Classifications, and anything else throws.
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(FieldDef), collectionMemberType)
				|| ReflectionUtils.IsOrIsSubclassOf(typeof(IFieldOrParameterDef), collectionMemberType))
			{
				return Fields;
			}
			else if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef), collectionMemberType)
				|| ReflectionUtils.IsOrIsSubclassOf(typeof(IRuleElementDef), collectionMemberType))
			{
				return RuleElements;
			}
			else if (ReflectionUtils.IsOrIsSubclassOf(typeof(ClassificationDef), collectionMemberType))
			{
				return Classifications;
			}
			throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
		}

		public override RuleRepositoryDefCollection[] GetAllChildCollections()
		{
			// Wraps every rule set reachable through the rule elements, folders included, in a
			// collection built from the array.
			var x = new RuleRepositoryDefCollection(GetAllRuleSets(), false);

			return Vocabulary != null
				? new RuleRepositoryDefCollection[] { Vocabulary.GetAllChildren(), Fields, RuleElements, x, Classifications }
				: new RuleRepositoryDefCollection[] { Fields, RuleElements, x, Classifications };
		}

		public override RuleRepositoryDefBase[] GetAllRootItems()
		{
			// The lazily created rule set root is the only root item.
			return new RuleRepositoryDefBase[] { RuleSetsRoot };
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return "Entity"; }
		}

		internal override void CheckForValidationErrors(List<CompileError> errors)
		{
			base.CheckForValidationErrors(errors);
			RepositoryValidation.CheckFor_BlankOrInvalidName(this, Name, false, errors);

			// Entity-typed fields get their children from their data-type entity, so any child
			// fields of their own are reported as errors with their count.
			foreach (var entityTypeField in GetAllFields().Where(field => field.IsAnEntityDataType && field.Fields.Count != 0))
			{
				errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, $"Entity-type Field {entityTypeField.Name} may not have child fields (has {entityTypeField.Fields.Count})"));
			}

			// The cascade conflict check runs last, after the base checks and the name check.
			CheckForCascadeConflicts(this, CascadedReferences, errors);
		}

		private static void CheckForCascadeConflicts(EntityDef childEntity, CascadedReferenceDefCollection cascades, List<CompileError> errors)
		{
			// Only implicit cascades with this entity as child are checked. Each parent entity
			// with a direct child field of the same name is an error, because GetRelativeContext
			// finds the field before it ever tries cascades, hiding the parent's name.
			foreach (var cascade in cascades.Where(cascade => cascade.ChildId == childEntity.Guid && cascade.IsImplicit))
			{
				bool entityFound = false;
				foreach (EntityDef parentEntity in childEntity.ThisRuleApp.Entities.Cast<EntityDef>().Where(entity => entity.Guid == cascade.ParentId))
				{
					entityFound = true;
					// Only top-level fields are compared against the parent entity's name.
					foreach (FieldDef field in childEntity.Fields.Where(field => string.Equals(field.Name, parentEntity.Name, StringComparison.Ordinal)))
					{
						errors.Add(RepositoryValidationErrors.AdhocErrorMessage(
							childEntity, $"Cascaded entity context name '{parentEntity.Name}' conflicts with child fieldname '{field.AuthoringElementPath}'"));
					}
				}

				// An implicit cascade whose parent guid matches no entity is also reported.
				if (!entityFound)
				{
					errors.Add(RepositoryValidationErrors.AdhocErrorMessage(
						childEntity, $"Cascade child guid not found: {cascade.ChildId}"));
				}
			}
		}

		/// <summary>
		/// Returns whether one entity references any other entities or the entity explicitly.
		/// </summary>
		/// <param name="checkExtSchemaEntitiesOnly"></param>
		public bool GetReferencesOtherEntities(bool checkExtSchemaEntitiesOnly)
		{
			return GetAllFields().Any(field => field.StateLocation == StateLocation.EntityState
				| checkExtSchemaEntitiesOnly && field.IsAnEntityDataType && !string.Equals(field.DataTypeEntityName, Name, StringComparison.Ordinal));
		}

		/// <summary>
		/// Returns whether one entity is referenced by any other entity.
		/// </summary>
		/// <param name="checkExtSchemaEntitiesOnly"></param>
		public bool GetIsReferencedByOtherEntities(bool checkExtSchemaEntitiesOnly)
		{
			RuleApplicationDef ruleApp = ThisRuleApp;
			if (ruleApp == null)
			{
				return false;
			}

			foreach (EntityDef entityDef in ruleApp.Entities)
			{
				if (entityDef != this)
				{
					// Fields inside this entity are skipped. Each other entity's active fields are
					// searched for the first one typed as this entity.
					var field = entityDef.GetAllFields().FirstOrDefault(f => f.IsAnEntityDataType && string.Equals(f.DataTypeEntityName, Name, StringComparison.Ordinal));
					if (field != null)
					{
						// The first referencing field found decides the answer. With the
						// external-schema flag set, that field must also be bound to an external
						// schema field.
						return (!checkExtSchemaEntitiesOnly || (field.ExternalSchemaFieldDef != null));
					}
				}
			}
			return false;
		}

		public FieldDef[] GetFieldsThatReferenceThis()
		{
			RuleApplicationDef ruleApp = GetRuleApp();

			List<FieldDef> fields = new List<FieldDef>();
			if (ruleApp != null)
			{
				foreach (EntityDef entityDef in ruleApp.Entities)
				{
					// Fields inside this entity itself are never included, even when they are
					// typed as this entity.
					if (entityDef != this)
					{
						foreach (FieldDef field in entityDef.GetAllFields().Where(f => f.IsAnEntityDataType && string.Equals(f.DataTypeEntityName, Name, StringComparison.Ordinal)))
						{
							fields.Add(field);
						}
					}
				}
			}
			return fields.ToArray();
		}

		public FieldDef[] GetFieldsThatReferenceThis(EntityDef fromEntity)
		{
			FieldDef[] fieldRefs = GetFieldsThatReferenceThis();
			List<FieldDef> fields = new List<FieldDef>();
			foreach (FieldDef fieldDef in fieldRefs)
			{
				// Entities are matched by guid, so only references whose owning entity is
				// fromEntity remain.
				if (fieldDef.ThisEntity.Guid == fromEntity.Guid)
				{
					fields.Add(fieldDef);
				}
			}
			return fields.ToArray();
		}

		public FieldDef[] GetAllFields()
		{
			return GetAllFields(false);
		}

		public FieldDef[] GetAllFields(bool includeInActive)
		{
			List<FieldDef> fieldList = new List<FieldDef>();
			GetAllFieldsRecurse(Fields, fieldList, includeInActive);
			return fieldList.ToArray();
		}

		internal static void GetAllFieldsRecurse(FieldDefCollection fields, List<FieldDef> ret, bool includeInActive)
		{
			for (int x = 0; x < fields.Count; x++)
			{
				// An inactive field is left out unless includeInActive is set, but its subfields
				// are still walked. An inactive A with an active child B yields only B.
				if (fields[x].IsActive | includeInActive)
				{
					ret.Add(fields[x]);
				}

				// Recursion runs on every field, so the list is in depth-first pre-order.
				GetAllFieldsRecurse(fields[x].Fields, ret, includeInActive);
			}
		}

		internal virtual bool EntitiesContains(string entityName)
		{
			// Both lookups go through the owning rule application; HasRecursiveCreateOnDemand
			// reaches other entities through GetEntityByName.
			return ThisRuleApp.Entities.Contains(entityName);
		}

		internal virtual EntityDef GetEntityByName(string entityName)
		{
			return ThisRuleApp.Entities[entityName];
		}

		#endregion


		/// <summary>
		/// This method is used during name resolution handling
		/// </summary>
		/// <param name="names"></param>
		/// <param name="startIndex"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		RuleRepositoryDefBase INameResolver.FindDef(string[] names, int startIndex)
		{
			// A null or empty name array, or a start index past its end, resolves to nothing.
			if (names == null || names.Length == 0 || startIndex >= names.Length)
			{
				return null;
			}

			// Only a full name gets the qualifiers. The rule application name is tried first by
			// delegating to the rule application. Then a leading entity name is consumed:
			// ["Invoice"] returns this entity, and ["Invoice","Lines"] continues at index 1.
			if (startIndex == 0)
			{
				RuleApplicationDef thisRuleApp = GetRuleApp();
				if (thisRuleApp != null && string.Equals(names[0], thisRuleApp.Name, StringComparison.Ordinal))
				{
					RuleRepositoryDefBase ruleAppRes = ((INameResolver)thisRuleApp).FindDef(names, 0);
					if (ruleAppRes != null)
					{
						return ruleAppRes;
					}
				}

				if (string.Equals(names[0], Name, StringComparison.Ordinal))
				{
					if (names.Length == 1)
					{
						return this;
					}

					startIndex += 1;
				}
			}

			// Clean the name of indexers...
			string result = RemoveIndexersRegex.Replace(names[startIndex], string.Empty);

			// Resolve fields
			FieldDef field = Fields[result];
			// The current segment, with any parenthesized indexer removed (so "Lines(1)" becomes
			// "Lines"), is tried first as a top-level field. The field resolves the remainder from
			// the same index.
			if (field != null)
			{
				RuleRepositoryDefBase subRes = ((INameResolver)field).FindDef(names, startIndex);
				if (subRes != null)
				{
					return subRes;
				}
			}

			// Resolve rule actions
			var targetRuleAction = SearchRuleElements(RuleElements, result);
			// Rule elements are then searched by the same segment, nested containers included. The
			// element itself is the answer only when it is the last name. Otherwise an element
			// that resolves names continues at the next index.
			if (targetRuleAction != null)
			{
				if (startIndex == names.Length - 1)
				{
					return targetRuleAction;
				}

				var nameResolver = targetRuleAction as INameResolver;

				if (nameResolver != null)
				{
					RuleRepositoryDefBase actionRes = nameResolver.FindDef(names, startIndex + 1);
					if (actionRes != null)
					{
						return actionRes;
					}
				}
			}

			// Names that fail locally are retried on the implicit cascade parent from the same
			// index, so a child entity can use its parent's fields and rules unqualified.
			var implicitEntity = GetImplicitParentEntity();
			if (implicitEntity != null)
			{
				RuleRepositoryDefBase entityRes = ((INameResolver)implicitEntity).FindDef(names, startIndex);
				if (entityRes != null)
				{
					return entityRes;
				}
			}

			return null;
		}

		internal static RuleElementDef SearchRuleElements(IEnumerable<RuleElementDef> ruleElements, string nameToCheck)
		{
			// Pre-order depth-first search with ordinal comparison. The first element or nested
			// descendant with the exact name wins.
			foreach (RuleElementDef ruleDef in ruleElements)
			{
				if (String.Equals(ruleDef.Name, nameToCheck, StringComparison.Ordinal))
				{
					return ruleDef;
				}

				IContainsRuleElements childrenContainer = ruleDef as IContainsRuleElements;
				if (childrenContainer != null)
				{
					var childRuleDef = SearchRuleElements(childrenContainer.RuleElements, nameToCheck);
					if (childRuleDef != null)
					{
						return childRuleDef;
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Returns a value indicating whether this entity contains any language rules.
		/// </summary>
		/// <value></value>
		public bool HasLanguageRules
		{
			get
			{
				// Any classification counts as a language rule, so the visitor is only needed when
				// there are none.
				if (Classifications.Count != 0)
				{
					return true;
				}

                // The callback sets the captured flag when it meets a LanguageRuleDef and returns
                // false at that point; the flag is read once Visit returns.
                RuleVisitor visitor = new RuleVisitor(this, true, true, true, true, false, true, true, false, true);
				bool found = false;
				visitor.Visit(delegate(RuleElementDef rule)
				{
					if (rule is LanguageRuleDef)
					{
						found = true;
						return false;
					}
					return true;
				});
				return found;
			}
		}

		/// <summary>
		/// Plain flag with no side effects.
		/// </summary>
		private bool _hasContextVersionSettings = false;
		public bool HasContextVersionSettings
		{
			get { return _hasContextVersionSettings; }
			set { _hasContextVersionSettings = value; }
		}

		private string _versionEffectiveDateFieldName;
		
		public string VersionEffectiveDateFieldName
		{
			get
			{
				// Unset or empty names read back as the expression "Today()". Stored values go
				// through invariant-culture conversion when set and read.
				if (!string.IsNullOrEmpty(_versionEffectiveDateFieldName))
				{
					return GetStringFromInvariantCulture(_versionEffectiveDateFieldName);
				}
				return "Today()";
			}
			set
			{
				_versionEffectiveDateFieldName = SetStringToInvariantCulture(value);
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionEffectiveDateFieldNameSpecified
		{
			// Compares the effective value, so an unset name and an explicit "Today()" are both
			// left unwritten.
			get { return VersionEffectiveDateFieldName != "Today()"; }
		}

		private string _versionCreatedDateFieldName;

		public string VersionCreatedDateFieldName
		{
			get
			{
				if (!string.IsNullOrEmpty(_versionCreatedDateFieldName))
				{
					return GetStringFromInvariantCulture(_versionCreatedDateFieldName);
				}
				return "Today()";
			}
			set
			{
				_versionCreatedDateFieldName = SetStringToInvariantCulture(value);
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VersionCreatedDateFieldNameSpecified
		{
			// Same rule as the effective-date flag: only a value other than "Today()" is written.
			get { return VersionCreatedDateFieldName != "Today()"; }
		}

		/// <summary>
		/// Adds an implicit cascade from the passed parent def to the entity.
		/// </summary>
		/// <param name="parent"></param>
		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void AssignImplicitCascade(RuleRepositoryDefBase parent)
		{
			var ruleApp = GetRuleApp();

			// Any implicit cascade to a different parent blocks the call with a RuleException. An
			// existing implicit cascade to the same parent does not block it.
			foreach (CascadedReferenceDef cascade in this.CascadedReferences)
			{
				// If we are trying to set a cascade, first look through existing implicit cascades to see if any will be problematic
				// for strict implicit cascading, we might look for any implicit cascade to the same parent entity as the child, and allow it without complaint;
				// but, current behavior is that we don't allow multiple inferred implicit cascades, and we don't allow explicit cascades
				if (cascade.ParentId != parent.Guid && cascade.IsImplicit)
				{
					string parentTargetName = null;
					RuleRepositoryDefBase parentTargetDef = null;

					if (ruleApp != null)
					{
						parentTargetDef = ruleApp.LookupItem(cascade.ParentId);
						if (parentTargetDef != null)
						{
							parentTargetName = parentTargetDef.AuthoringElementPath;
						}
					}
					// The message names the existing parent by its authoring path. It falls back
					// to "another field" when there is no rule application or the parent guid does
					// not resolve.
					if (parentTargetDef == null)
					{
						parentTargetName = "another field";
					}
					throw new IxbeLix.Common.Exceptions.RuleException("The type '" + this.Name + "' already has a parent context assigned from '" + parentTargetName + "'");
				}
			}

			// The new reference is created implicit, with parent and child set from the arguments.
			var implicitCascadeRef = new CascadedReferenceDef(parent, this, true);
			this.CascadedReferences.Add(implicitCascadeRef);

			this.OnImplicitCascadeChanged(new RuleRepositoryDefChangeEventArgs(this));
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void RemoveImplicitCascade(RuleRepositoryDefBase parentDef)
		{
			// Remove existing implicit cascades for the passed cascade guid
			for (int i = CascadedReferences.Count - 1; i > -1; i--)
			{
				// Iterates from the end so RemoveAt does not shift unvisited items. Explicit
				// cascades and cascades to other parents are kept.
				if (CascadedReferences[i].ParentId == parentDef.Guid && CascadedReferences[i].IsImplicit)
				{
					CascadedReferences.RemoveAt(i);
				}
			}

			// Raised whether or not any cascade was actually removed.
			OnImplicitCascadeChanged(new RuleRepositoryDefChangeEventArgs(this));
		}

		[TypeMemberDiscriminator(MemberDiscriminator.DisallowedForUdfs)]
		public void ClearInferredImplicitCascades()
		{
			foreach (FieldDef field in Fields)
			{
				// Delegates to top-level fields only; each field handles its own subtree.
				field.ClearInferredImplicitCascades();
			}
		}

		private CascadedReferenceDefCollection _cascadedReferences;

		public CascadedReferenceDefCollection CascadedReferences
		{
			get
			{
				// Created on first read with this entity as owner. The Guid setter and
				// CheckForCascadeConflicts both iterate it.
				return _cascadedReferences ?? (_cascadedReferences = new CascadedReferenceDefCollection(this));
			}
			set
			{
				_cascadedReferences = value;

				if (_cascadedReferences != null)
				{
					_cascadedReferences._itemParent = this;
				}
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CascadedReferencesSpecified
		{
			// Reads the backing field so the check never creates an empty collection.
			get { return _cascadedReferences != null && _cascadedReferences.Count != 0; }
			set { }
		}

		public EntityDef CheckForCircularReference()
		{
			Stack<Object> cascadeStack = new Stack<Object>();
			return CheckForImplicitCircularRecurse(cascadeStack);

		}

		internal EntityDef CheckForImplicitCircularRecurse(Stack<Object> cascadeStack)
		{
			// Follows only the single implicit cascade of each entity, so the walk is a chain. An
			// entity without one ends the walk with null.
			CascadedReferenceDef cascade = CascadedReferences.GetImplicitCascade();
			if (cascade == null)
			{
				return null;
			}
			// Pushed before its parent is checked, so the stack holds the whole chain so far.
			// Example A→B→A: A is pushed and B is not on the stack; then B is pushed, A is found
			// on the stack, and B is returned.
			cascadeStack.Push(this);

			EntityDef parentDef = GetRuleApp().Entities[cascade.ParentId];
			if (parentDef == null)
			{
				throw new RuleException("Parent could not be found for implicit cascade to '" + Name + "'");
			}

			// Containment on the stack uses object equality, so only the same entity instance
			// closes a cycle.
			if (cascadeStack.Contains(parentDef))
			{
				return this;
			}

			return parentDef.CheckForImplicitCircularRecurse(cascadeStack);
		}

		public EntityDef GetImplicitParentEntity()
		{
			// Null when there is no implicit cascade, no rule application, or the parent guid
			// matches no entity.
			var cascade = CascadedReferences.GetImplicitCascade();
			return cascade != null ? GetRuleApp()?.Entities[cascade.ParentId] : null;
		}

		internal bool HasRecursiveCreateOnDemand(List<CompileError> validationErrors)
		{
			Dictionary<string, string> checkedEntities = new Dictionary<string, string>();
			return HasRecursiveCreateOnDemand(Name, validationErrors, checkedEntities);
		}

		internal bool HasRecursiveCreateOnDemand(string entityName, List<CompileError> validationErrors, Dictionary<string, string> checkedEntities)
		{
			// Each entity is expanded once per check, which ends recursion through repeated types.
			// A name already checked adds no errors.
			if (checkedEntities.ContainsKey(Name))
			{
				return false;
			}
			checkedEntities.Add(Name, Name);

			FieldDef[] fields = GetAllFields();
			foreach (FieldDef field in fields)
			{
				// Only entity-typed fields with a default value count as create-on-demand links.
				// Example: A.x of type B with a default, and B.y of type A with a default, reports
				// "Field B.y has recursive create-on-demand reference to Entity A".
				if (field.DataType == DataType.Entity && field.DefaultValue != null)
				{
					if (field.DataTypeEntityName == entityName)
					{
						string message = "Field " + this.Name + "." + field.Name + " has recursive create-on-demand reference to Entity " + entityName;
						validationErrors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, message));
						return true;
					}
					else if (!String.IsNullOrEmpty(field.DataTypeEntityName))
					{
						// The chain is followed into the field's type entity, still looking for
						// the original entityName.
						EntityDef fieldEntity = GetEntityByName(field.DataTypeEntityName);
						if (fieldEntity != null && fieldEntity.HasRecursiveCreateOnDemand(entityName, validationErrors, checkedEntities))
						{
							return true;
						}
					}
				}
			}
			return false;
		}
		#region Returns a rule set (or rule sets)

		/// <summary>
		/// Recursively retrieves all rule sets for this entity (type [Note that getting rule sets for fields is not supported, since you cannot single out in which field a rule set would fire]) and all child types.
		/// </summary>
		public RuleSetDef[] GetAllRuleSets(bool includeChildContexts)
		{
			var result = new List<RuleSetDef>();
			// The casts choose the static overload, since EntityDef implements both interfaces.
			// Own rule elements come first, then, if requested, rule sets from the whole field
			// tree.
			GetAllRuleSetsRecurse((IContainsRuleElements)this, result);
			if (includeChildContexts)
			{
				GetAllRuleSetsRecurse((IContainsFields)this, result);
			}
			return result.ToArray();
		}

		private static void GetAllRuleSetsRecurse(IContainsFields fieldContainer, List<RuleSetDef> result)
		{
			// Each field's own rule sets are added before its subfields are walked.
			foreach (FieldDef fieldDef in fieldContainer.Fields)
			{
				GetAllRuleSetsRecurse((IContainsRuleElements)fieldDef, result);
				GetAllRuleSetsRecurse((IContainsFields)fieldDef, result);
			}
		}

		private static void GetAllRuleSetsRecurse(IContainsRuleElements ruleElementContainer, List<RuleSetDef> result)
		{
			var ruleElements = ruleElementContainer.RuleElements;
			if (ruleElements == null)
			{
				return;
			}

			foreach (RuleElementDef ruleElement in ruleElements)
			{
				// A rule set is added but not searched inside, so rule sets nested within rule
				// sets are not returned by this path.
				var ruleSet = ruleElement as RuleSetDef;
				if (ruleSet != null)
				{
					result.Add( ruleSet);
					continue;
				}

				// Folders are searched recursively. Any other element type is skipped together
				// with its children.
				var ruleSetFolder = ruleElement as RuleSetFolderDef;
				if (ruleSetFolder != null)
				{
					GetAllRuleSetsRecurse(ruleSetFolder, result);
				}
			}
		}

		#endregion

		/// <summary>
		/// Overload of RuleRepositoryDefBase ContainsText to search display name and, when recursing, the children as well
		/// </summary>
		/// <param name="searchMode"></param>
		/// <param name="searchText"></param>
		/// <returns></returns>
		/// <remarks></remarks>
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			var rtsc = base.ContainsText(searchMode, searchText, recurseIntoChildren);
			// The display-name flag is added only when the mode requests it and the lower-cased
			// display name contains the search text.
			if ((searchMode & RuleTextSearchContext.DisplayName) == RuleTextSearchContext.DisplayName
				&& this.DisplayName.ToLower().IndexOf(searchText) > -1)
			{
				rtsc |= RuleTextSearchContext.DisplayName;
			}
			if (recurseIntoChildren)
			{
				// Results from every child collection, vocabulary included, are OR-ed into one set
				// of flags.
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
					foreach (RuleRepositoryDefBase child in coll)
						rtsc |= child.ContainsText(searchMode, searchText, true);
			}

			return rtsc;
		}

		protected override void disposeOverride(bool Disposing)
		{
			if (Disposing)
			{
				foreach (RuleRepositoryDefCollection coll in GetAllChildCollections())
				{
					// Skips the rule element collection and the collection whose first item is a
					// rule set. Those items are reached through RuleElements and are disposed in
					// the next loop.
					if (!(coll is RuleElementDefCollection) && coll.Count > 0 && !(coll[0] is RuleSetDef))
					{
						foreach (object x in coll)
						{
							((RuleRepositoryDefBase)x).Dispose();
						}
					}
				}

				// Top-level rule elements are disposed here, then the rule set root.
				foreach (object x in RuleElements)
				{
					((RuleElementDef)x).Dispose();
				}
				this.RuleSetsRoot.Dispose();
			}
			base.disposeOverride(Disposing);
		}

		#region Vocabulary

		/// <summary>
		/// This supports a dependent entity type's vocabulary
		/// </summary>
		public VocabularyDef Vocabulary
		{
			get
			{
				return _vocabulary;
			}
			set
			{
				_vocabulary = value;
				if (_vocabulary == null)
				{
					return;
				}
				// The vocabulary is first detached, then attached to this entity.
				_vocabulary.SetParent(null);
				_vocabulary.SetParent(this);
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool VocabularySpecified
		{
			// A vocabulary with no content is not written.
			get { return _vocabulary != null && !_vocabulary.IsEmpty; }
			set { return; }
		}

		#endregion

		private VocabularyDef _vocabulary;

		private string _displayName;

		private ClassificationDefCollection _classifications;

		/// <SCM>
		/// Overrides the base class CatalogState property.
		/// </SCM>
		[Obfuscation]
		[XmlIgnore]
		public override CatalogState CatalogState
		{
			get
			{
				// An entity still marked Added keeps that state. Every other state comes from the
				// rule application's schema catalog state, which HandleRuleRefactor consults.
				return (base.CatalogState == CatalogState.Added) ? CatalogState.Added : ThisRuleApp.SchemaCatalogState;
			}
			set
			{
				base.CatalogState = value;
			}
		}

		/// <SCM>
		/// Overrides the base class CatalogSharingState property.
		/// </SCM>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public override CatalogSharingState CatalogSharingState
		{
			// Always taken from the rule application; assignments are ignored.
			get { return ThisRuleApp.SchemaCatalogSharingState; }
			set { return; }
		}

		public RuleElementDef[] GetAllRuleElements()
		{
			var ruleElements = new List<RuleElementDef>();
			// Top-level actions are left out, but children of the remaining elements are added
			// whatever their type, in pre-order.
			GetAllRuleElementsRecurse(RuleElements.Where(ruleElement => ruleElement.RuleElementType != RuleElementType.Action), ruleElements);

			return ruleElements.ToArray();
		}

		internal static void GetAllRuleElementsRecurse(IEnumerable<RuleElementDef> ruleElementsToSearch, IList<RuleElementDef> ruleElements)
		{

			if (ruleElementsToSearch == null)
			{
				return;
			}
			foreach (RuleElementDef ruleElement in ruleElementsToSearch)
			{
				// Each element is added before its children, found through its rule element child
				// collection.
				ruleElements.Add(ruleElement);
				var childRuleElements = ruleElement.GetChildCollection(typeof(RuleElementDef));
				if (childRuleElements != null)
				{
					GetAllRuleElementsRecurse(childRuleElements.Cast<RuleElementDef>(), ruleElements);
				}

			}
		}

		public RuleSetDef[] GetAllRuleSets()
		{
			// Builds on GetAllRuleElements, so rule sets in folders are included and top-level
			// actions are already gone.
			return GetAllRuleElements().Where(re => re.RuleElementType == RuleElementType.RuleSet).Cast<RuleSetDef>().ToArray();
		}

		#region Debugger Display

		internal virtual string ToDebuggerDisplay()
		{
			return "EntityDef: " + Name;
		}

		#endregion

		#region Sharepoint cached support

		internal override void InitAfterPaste(bool isCopy)
		{
            // A copy loses its rule elements and vocabulary; a move keeps them.
            if (isCopy)
            {
                RuleElements.Clear();
                Vocabulary = null;
            }

			// Each classification is detached and reattached so that it is parented to this entity
			// after the paste.
			foreach (var classificationDef in Classifications)
			{
				classificationDef.SetParent(null);
				classificationDef.SetParent(this);
			}

			// Paste handling continues into every top-level field, which passes on the copy flag.
			foreach (var fieldDef in Fields)
			{
				fieldDef.InitAfterPaste(isCopy);
			}
		}

		#endregion
		
		#region Events

		public event RuleRepositoryDefChangeEventHandler DisplayNameChanged
		{
			add { _displayNameChanged += value; }
			remove { _displayNameChanged -= value; }
		}
		protected virtual void OnDisplayNameChanged(RuleRepositoryDefChangeEventArgs e)
		{
			// Direct subscribers are notified first, then property-change listeners, then the
			// owning rule application if there is one.
			if (_displayNameChanged != null)
			{
				_displayNameChanged(this, e);
			}

			this.OnPropertyChanged("DisplayName");

			RuleApplicationDef ruleAppDef = GetRuleApp();
			if (ruleAppDef != null)
			{
				ruleAppDef.OnDefDisplayNameChanged(e);
			}
		}

		public event RuleRepositoryDefChangeEventHandler ClassificationsChanged 
		{
			add { _classificationsChanged += value; } 
			remove { _classificationsChanged -= value; } 
		}

		protected virtual void OnClassificationsChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_classificationsChanged?.Invoke(this, e);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireClassificationsChanged()
		{
			RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
			OnClassificationsChanged(e);
		}

		public event RuleRepositoryDefChangeEventHandler ImplicitCascadeChanged
		{
			add { _implicitCascadeChanged += value; }
			remove { _implicitCascadeChanged -= value; }
		}

		protected virtual void OnImplicitCascadeChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_implicitCascadeChanged?.Invoke(this, e);
		}

		#endregion


		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			// Only a Name change needs extra work here.
			if (!string.Equals(propertyName, "Name", StringComparison.Ordinal))
			{
				return;
			}

			// Without an explicit display name, DisplayName falls back to Name, so its change is
			// raised as well.
			if (!DisplayNameSpecified)
			{
				this.OnPropertyChanged("DisplayName");
			}
		}

		[XmlAttribute]
		public string DisplayName
		{
			get
			{
				// Falls back to Name when no display name is stored.
				if (!string.IsNullOrEmpty(_displayName))
				{
					return _displayName;
				}
				return Name;
			}

			set
			{
				// Compares against the effective value. With Name "Invoice" and nothing stored,
				// setting "Invoice" returns without storing or raising an event.
				if (DisplayName == value)
				{
					return;
				}
				_displayName = value;

				RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);
				this.OnDisplayNameChanged(e);
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]

		public virtual bool DisplayNameSpecified
		{
			get
			{
				// A display name equal to Name is not written, since reading it back gives the
				// same result.
				return !string.IsNullOrEmpty(_displayName) && _displayName != Name;
			}
			set { }
		}

		public ClassificationDefCollection Classifications
		{
			get
			{
				return _classifications ?? (_classifications = new ClassificationDefCollection(this));
			}
			set
			{
				// Assigning the same instance again neither re-parents nor raises
				// ClassificationsChanged.
				if (_classifications == value)
				{
					return;
				}
				_classifications = value;
				if (_classifications != null)
				{
					_classifications._itemParent = this;
				}

				// Raised for any new value, null included, after the parent is set.
				RuleRepositoryDefChangeEventArgs e = new RuleRepositoryDefChangeEventArgs(this);

				this.OnClassificationsChanged(e);
			}
		}

		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool ClassificationsSpecified
		{
			get
			{
				// Reads the backing field, so checking does not create a collection.
				return (_classifications != null && this._classifications.Count != 0);
			}

			set { }
		}

		#region INameResolver Members

		/// <summary>
		/// Removes a parenthesized indexer from a name segment; "Lines(1)" becomes "Lines".
		/// </summary>
		internal static readonly Regex RemoveIndexersRegex = new Regex(@"\(.+\)",
			RegexOptions.CultureInvariant | RegexOptions.Compiled);
		/// <summary>
		/// Matches one path segment at a time. Group 1 is the name, group 2 the indexer, and group
		/// 3 the trailing dot that marks a dereference.
		/// </summary>
		internal static readonly Regex RelPathParse = new Regex(@"([^\.\(]+)(\(.+\))*(\.)*");
		/// <summary>
		/// Splits a rule set path into a context path and the final name after the last dot.
		/// </summary>
		internal static readonly Regex RuleSetPathParse = new Regex(@"(.*)\.([^\.]+)");

		#endregion
	}
}
