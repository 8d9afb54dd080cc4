/*
 * Turns decision definitions into build-time container info in two passes. LoadDecisionDataType
 * validates a definition and, only if the rule app has no errors so far, registers a decision
 * container with its vocabulary. LoadDecisionContents later finds that container by the
 * definition's Guid and fills in its fields and rulesets, each under its own task frame.
 * Load_Field sends each field to a primitive, entity or entity-collection loader, all of which
 * append through AppendNewFieldInfoFromDef, then sets display, metric and input/output flags.
 * Separate helpers add a parent back-reference field to a child container and copy XML naming onto
 * fields recursively.
 */
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Infos.Loaders {
	internal static class DecisionDefLoader {

		/// <summary>
		/// Records every problem it finds instead of stopping at the first one. Example: a field
		/// with IsCollection true and DataType Complex gets at least two errors, one from the
		/// complex-collection check and one from the complex-field check.
		/// </summary>
		public static void LoadDecisionDataType(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, DecisionDef decisionDef) {

			BuildErrorMessage errorMessage;
			if(!RepositoryValidation.IsValidElementName(decisionDef.Name, false, true, out errorMessage)) {
				engine.RecordAuthoringError(decisionDef, errorMessage);
			}

			foreach(RuleSetDef ruleSet in decisionDef.RuleSets) {
				if(ruleSet.FireMode != RuleSetFireMode.Explicit) {
					engine.RecordAuthoringError(decisionDef, AuthoringErrorMessages.Factory.DecisionsOnlySupportExplictRulesets(ruleSet.Name));
				}
			}

			foreach(var decisionFieldDef in decisionDef.Fields) {

				if(decisionFieldDef.DecisionFieldType == DecisionFieldType.None) {
					engine.RecordAuthoringError(decisionDef, AuthoringErrorMessages.Factory.DecisionFieldTypeNoneIsNotSupported(decisionFieldDef.Name));
				}

				if(decisionFieldDef.IsCollection) {
					if(decisionFieldDef.DataType.IsPrimitive() || decisionFieldDef.DataType == DataType.None) {
						engine.RecordAuthoringError(decisionFieldDef, "DataType", AuthoringErrorMessages.Factory.DecisionsDoNotSupportPrimitiveCollections());
					}
				}

				if(decisionFieldDef.IsCollection && decisionFieldDef.DataType == DataType.Complex) {
					engine.RecordAuthoringError(decisionFieldDef, "DataType", AuthoringErrorMessages.Factory.DecisionsDoNotSupportComplexCollections());
				}

				if(decisionFieldDef.DataType == DataType.Complex) {
					engine.RecordAuthoringError(decisionFieldDef, "DataType", AuthoringErrorMessages.Factory.DecisionsDoNotSupportComplexFields());
				}
			}

			// HasErrors covers the whole rule app, so an error recorded earlier for any element
			// also skips this container. If LoadDecisionContents then runs for this decision, its
			// Guid lookup finds nothing and it throws CriticalBuildException.
			if(engine.RuleAppInfo.HasErrors) {
				return;
			}

			// Exceptions here are passed to the task frame's ProcessException and not rethrown.
			try {
				var containerInfo = engine.AddNewContainer<ContainerInfo>();

				// Links the container to the definition; LoadDecisionContents finds the container
				// later through the definition's Guid.
				engine.CreateSourceDefInfo(decisionDef, containerInfo);

				containerInfo.Name = decisionDef.Name;
				containerInfo.ValueClass = ValueClass.DecisionContainer;
				// Unlike entity containers, which set IsAuthoredEntity to true, decision
				// containers are neither authored entities nor referenced by other entities.
				containerInfo.IsAuthoredEntity = false;
				containerInfo.IsReferencedByOtherEntities = false;
				containerInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
				containerInfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, containerInfo.FullName, decisionDef);

			} catch(Exception ex) {
				currentTaskFrame.ProcessException(ex);
			}
		}

		public static void LoadDecisionContents(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, DecisionDef decisionDef) {

			// Returns without loading anything when the checker rejects invalid or duplicate child
			// elements.
			if(engine.AuthoringErrorCheckers.Ensure_DecisionForInvalidAndDuplicateChildren(decisionDef) == false) {
				return;
			}

			var decisionInfo = engine.RuleAppInfo.GetDecisionBySourceDef(decisionDef.Guid);

			// A missing container is reported as an internal critical failure, not as an authoring
			// error on the definition.
			if(decisionInfo == null) {
				throw new CriticalBuildException(currentTaskFrame, AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal error loading decision '" + decisionDef.Name + "'"));
			}

			using(var fieldsTaskFrame = currentTaskFrame.BeginFrame("Load Fields")) {

				foreach(var field in decisionDef.Fields) {
					using(var fieldTaskFrame = fieldsTaskFrame.BeginFrame("Load Field", field)) {
						// Each field runs through InvokeWithErrorCheck in its own frame named with
						// the field.
						fieldTaskFrame.InvokeWithErrorCheck(Load_Field, fieldTaskFrame, engine, decisionInfo, field);
					}
				}
			}

			using(var logicTaskFrame = currentTaskFrame.BeginFrame("Load Logic")) {
				foreach(RuleSetDef ruleSet in decisionDef.RuleSets) {
					// Every ruleset goes through the shared container ruleset loader. Non-explicit
					// fire modes were already reported by LoadDecisionDataType.
					logicTaskFrame.InvokeWithErrorCheck(RuleSetInfo.RuleSetDefLoader.Load_ContainerRulesetDef, logicTaskFrame, engine, decisionInfo, ruleSet);
				}
			}
		}

		/// <summary>
		/// Rejects an invalid name, labelled "Collection" or "Field", before creating anything.
		/// Supported primitives become primitive fields. Entity types must name an existing entity
		/// container. Any other type, such as Complex, records UnsupportedFieldDatatype and adds no
		/// field.
		/// </summary>
		internal static void Load_Field(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo containerDataType, DecisionFieldDef fieldDef) {

			if(!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(fieldDef.Name, fieldDef.IsCollection, fieldDef, fieldDef.IsCollection ? "Collection" : "Field", null)) {
				return;
			}

			FieldInfo info;

			if(engine.DataTypes.IsSupportedPrimitiveRepositoryDataType(fieldDef.DataType)) {
				info = Load_Primitive_Field(engine, containerDataType, fieldDef);

			} else if(fieldDef.DataType == DataType.Entity) {
				ContainerInfo targetEntityDataType;
				if(!engine.AuthoringErrorCheckers.Ensure_Property_DataTypeEntityName(fieldDef, fieldDef.DataTypeEntityName, out targetEntityDataType)) {
					return;
				}

				if(fieldDef.IsCollection) {
					info = Load_Entity_Collection(engine, containerDataType, fieldDef, targetEntityDataType);
				} else {
					info = Load_Entity_Field(engine, containerDataType, fieldDef, targetEntityDataType);
				}
			} else {
				engine.RecordAuthoringError(fieldDef, "DataType", AuthoringErrorMessages.Factory.UnsupportedFieldDatatype(fieldDef.DataType.ToString()));
				return;
			}

			if(info == null) {
				return;
			}

			info.DisplayDuringTesting = true;
			info.ExecutionModel = ExecutionModel.None;
			info.DisplayName = fieldDef.DisplayName;
			// Metric applies only to primitive fields, so an entity field marked metric in its
			// definition ends up with IsMetric false.
			info.IsMetric = fieldDef.IsMetric && info.IsPrimitive;



			// ContainsMetricValues is only ever set to true here, so a single metric field marks
			// the whole container.
			if(info.IsMetric) {
				containerDataType.ContainsMetricValues = info.IsMetric;
			}

			// DecisionFieldType is tested as flags: a field with both Input and Output gets both
			// properties, and None sets neither.
			if(fieldDef.DecisionFieldType.HasFlag(DecisionFieldType.Input)) {
				info.IsDecisionInput = true;
			}
			
			if(fieldDef.DecisionFieldType.HasFlag(DecisionFieldType.Output)) {
				info.IsDecisionOutput = true;
			}
		}

		/// <summary>
		/// Appends the field with default read/write flags and links it to its definition before
		/// saving provider changes. Callers set DataType only after this returns.
		/// </summary>
		static FieldInfo AppendNewFieldInfoFromDef(InfoLoadEngine engine, ContainerInfo containerInfo, DecisionFieldDef fieldDef) {
			var fieldInfo = containerInfo.Values.AddNewField();
			fieldInfo.Name = fieldDef.Name;
			fieldInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
			
			fieldInfo.StateValueIsReadOnly = false;
			fieldInfo.StateValueIsWriteOnly = false;
			fieldInfo.HasAuthoredReadOnlyFlag = false;

			engine.CreateSourceDefInfo(fieldDef, fieldInfo);
			engine.InfoProvider.SaveChanges();
			return fieldInfo;
		}

		static FieldInfo Load_Primitive_Field(InfoLoadEngine engine, ContainerInfo parentContainerInfo, DecisionFieldDef fieldDef) {
			var fieldInfo = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
			// The definition's type is resolved to the repository's primitive data type, and the
			// change is saved again afterwards.
			fieldInfo.DataType = engine.DataTypes.ResolveToPrimitiveDataType(fieldDef.DataType);
			engine.BuildEngine.InfoProvider.SaveChanges();
			return fieldInfo;
		}

		/// <summary>
		/// Finds the child container from the referencing field's type: the member type for a
		/// collection, otherwise the type itself. The direct cast throws InvalidCastException if
		/// that type is not a ContainerInfo. The "_parentContainer" field is created once per
		/// child, and later calls reuse it. Every call adds the referencing field to
		/// AnchoredParentFields.
		/// </summary>
		public static void CreateImplicitParentField(FieldInfo referencingFieldOnParentContainer) {
			var parentContainerInfo = referencingFieldOnParentContainer.ParentContainer;
			var isParentCollection = referencingFieldOnParentContainer.DataType.IsCollection;
			ContainerInfo targetChildContainer;

			if(isParentCollection) {
				targetChildContainer = referencingFieldOnParentContainer.DataType.ToCollectionInfo().MemberDataType.ToContainerInfo();
			} else {
				targetChildContainer = (ContainerInfo) referencingFieldOnParentContainer.DataType;
			}

			// parentField not present, add it now
			if(targetChildContainer.ParentContainerFieldInfo == null) {
				// The back-reference field's type is the referencing field's own container. Its
				// implicit name-resolution priority is set to 10.
				var parentField = AppendNewFieldInfo(targetChildContainer, "_parentContainer", parentContainerInfo);
				parentField.IsImplicitNameResolutionContext = true;
				parentField.ImplicitNameResolutionPriority = 10;
				parentField.SystemFieldType = SystemFieldType.ParentContainerField;
				parentField.IsSystemField = true;
				targetChildContainer.ParentContainerFieldInfo = parentField;
			}

			// Remember that this parent field is anchored
			referencingFieldOnParentContainer.AutoCascadeParentContext = true;
			targetChildContainer.AnchoredParentFields.Add(referencingFieldOnParentContainer);
			// Only the first collection reference is kept. Example: a single field referencing the
			// child sets nothing here; a later collection field becomes
			// AnchoredParentCollectionField; a second collection field does not replace it.
			if(isParentCollection && targetChildContainer.AnchoredParentCollectionField == null) {
				targetChildContainer.AnchoredParentCollectionField = referencingFieldOnParentContainer;
			}
		}

		static FieldInfo Load_Entity_Field(InfoLoadEngine engine, ContainerInfo parentContainerInfo, DecisionFieldDef fieldDef, DataTypeInfo targetEntityDataType) {
			var fieldInfo = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
			fieldInfo.DataType = targetEntityDataType;
			fieldInfo.DisplayDuringTesting = true;
			return fieldInfo;
		}

		/// <summary>
		/// The field's type is the array type for the member entity, obtained through
		/// EnsureArrayDataTypeFor.
		/// </summary>
		static FieldInfo Load_Entity_Collection(InfoLoadEngine engine, ContainerInfo parentContainerInfo, DecisionFieldDef fieldDef, DataTypeInfo memberEntityDataType) {
			var fieldInfo = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
			fieldInfo.DataType = engine.EnsureArrayDataTypeFor(memberEntityDataType);
			fieldInfo.DisplayDuringTesting = true;
			return fieldInfo;
		}

		/// <summary>
		/// Creates a bare field with only a name and type: no source definition, no activation
		/// setting and no save.
		/// </summary>
		public static FieldInfo AppendNewFieldInfo(ContainerInfo containerInfo, string fieldName, DataTypeInfo fieldDataType) {
			var fieldInfo = containerInfo.Values.AddNew<FieldInfo>();
			fieldInfo.Name = fieldName;
			fieldInfo.DataType = fieldDataType;
			return fieldInfo;
		}

		#region -- Xml Mapping Support ------------------------

		/// <summary>
		/// Matches definition fields to built fields by name and skips names with no FieldInfo. XML
		/// name, namespace and attribute flag are copied only for EntityState fields that have
		/// mapping info, and the namespace falls back to the container's. Complex fields recurse
		/// into the child container, or into the member container for collections, passing that
		/// field's own mapping info.
		/// </summary>
		internal static void AssignXsdBoundFieldXmlInfo(InfoLoadEngine engine, SchemaEndPointXmlInfo schemaEndPointXmlInfo, IContainsFieldsCore parentDef, IContainsFieldsCore parentDefInfo, ContainerInfo containerInfo) {
			containerInfo.SchemaEndPointXmlInfo = schemaEndPointXmlInfo;

			foreach(FieldDef field in parentDef.Fields) {
				var fieldInfo = containerInfo.GetField(field.Name);

				if(fieldInfo != null) {
					// Null when there is no parent mapping info or it has no entry for this field
					// name. Nested fields then get no mapped XML names, but recursion still
					// continues.
					var fieldDefInfo = parentDefInfo == null ? null : ( parentDefInfo.Fields.Contains(field.Name) ? (FieldDefInfo) parentDefInfo.Fields[field.Name] : null );

					if(field.StateLocation == StateLocation.EntityState && fieldDefInfo != null) {
						fieldInfo.XmlName = fieldDefInfo.MappedSourceFieldName;
						fieldInfo.XmlNamespace = fieldDefInfo.Namespace ?? containerInfo.XmlNamespace;
						fieldInfo.XmlIsAttribute = fieldDefInfo.IsAttribute;
					}

					if(field.DataType == DataType.Complex) {
						if(field.IsCollection) {
							var collInfo = (CollectionInfo) fieldInfo.DataType;
							AssignXsdBoundFieldXmlInfo(engine, schemaEndPointXmlInfo, field, fieldDefInfo, (ContainerInfo) collInfo.MemberDataType);
						} else {
							AssignXsdBoundFieldXmlInfo(engine, schemaEndPointXmlInfo, field, fieldDefInfo, (ContainerInfo) fieldInfo.DataType);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unbound fields use their definition name and an empty namespace. Collection members are
		/// indented only for entity collections when the rule app's IndentUnboundCollectionXml is
		/// on. Complex fields recurse the same way as in the bound version.
		/// </summary>
		internal static void AssignUnboundFieldXmlInfo(SchemaEndPointXmlInfo schemaEndPointXmlInfo, IContainsFieldsCore parentDef, ContainerInfo containerInfo) {
			containerInfo.SchemaEndPointXmlInfo = schemaEndPointXmlInfo;

			foreach(FieldDef field in parentDef.Fields) {
				var fieldInfo = containerInfo.GetField(field.Name);

				if(fieldInfo != null) {
					fieldInfo.XmlName = field.Name;
					fieldInfo.XmlNamespace = string.Empty;
					fieldInfo.XmlIsAttribute = field.CustomXmlNameIsAttribute;
					fieldInfo.XmlIndentCollectionMembers = field.ThisRuleApp.IndentUnboundCollectionXml && fieldInfo.IsEntityCollection;

					if(field.DataType == DataType.Complex) {
						if(field.IsCollection) {
							var collInfo = (CollectionInfo) fieldInfo.DataType;
							AssignUnboundFieldXmlInfo(schemaEndPointXmlInfo, field, (ContainerInfo) collInfo.MemberDataType);
						} else {
							AssignUnboundFieldXmlInfo(schemaEndPointXmlInfo, field, (ContainerInfo) fieldInfo.DataType);
						}
					}
				}
			}
		}

		#endregion
	}
}
