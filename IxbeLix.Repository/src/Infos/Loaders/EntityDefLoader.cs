/*
 * Builds entity containers from entity definitions, then assigns XML serialization info to
 * entities, independent rulesets and decisions. LoadEntityDataType registers each entity's
 * container and its array type. LoadEntityContents later finds that container by Guid and loads
 * the active fields and the folder-flattened active rulesets. LoadEntityCascades runs the cascade
 * loader over the same active fields. The public CreateSchemaEndPointXmlInfo gives selected
 * entities the XML info of the first schema end point that claims them. Every other active entity,
 * independent ruleset and decision shares one internal XML info with no end point name.
 */
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Infos.Loaders {
	internal static class EntityDefLoader {

		/// <summary>
		/// Does nothing when the definition has no bound type. Otherwise it looks up the external
		/// class by the bound type's full name.
		/// </summary>
		static void CreateBoundTypeInfo(InfoLoadEngine engine, EntityDef entityDef, ContainerInfo entityInfo) {
			if(entityDef.BoundEntityTypeInfo == null) {
				return;
			}

			entityInfo.BoundClassInfo = engine.RuleAppInfo.GetExternalClassByTypeFullName(entityDef.BoundEntityTypeInfo.FullName);
		}

		/// <summary>
		/// Swallows any exception and returns the fallback value. At its one call below, a failure
		/// to compute cross-references leaves IsReferencedByOtherEntities false, so the container
		/// load does not fail.
		/// </summary>
		static T GetSafe<T>(Func<T> func, T valueIfException) {
			try {
				return func();
			} catch(Exception) {
				return valueIfException;
			}
		}

		public static void LoadEntityDataType(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, EntityDef entityDef) {
			try {
				var containerInfo = engine.AddNewContainer<ContainerInfo>();

				engine.CreateSourceDefInfo(entityDef, containerInfo);

				containerInfo.ActivationSetting = ActivationSetting.ActiveByDefault;

				containerInfo.Name = entityDef.Name;
				containerInfo.ValueClass = ValueClass.EntityContainer;
				containerInfo.IsAuthoredEntity = true;
				containerInfo.IsReferencedByOtherEntities = GetSafe(() => entityDef.GetIsReferencedByOtherEntities(false), false);
				containerInfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, containerInfo.FullName, entityDef);
				containerInfo.DisplayName = entityDef.DisplayName;
				engine.Load_Classifications(containerInfo, containerInfo, containerInfo.Name, entityDef, entityDef.Classifications);

				// Creates the array type for this entity up front. The decision loader calls the
				// same EnsureArrayDataTypeFor for entity collections.
				engine.EnsureArrayDataTypeFor(containerInfo);

			} catch(Exception ex) {
				currentTaskFrame.ProcessException(ex);
			}
		}

		public static void LoadEntityContents(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, EntityDef entityDef) {

			if(engine.AuthoringErrorCheckers.Ensure_EntityForInvalidAndDuplicateChildren(entityDef) == false) {
				return;
			}

			var entityInfo = engine.RuleAppInfo.GetEntityBySourceDef(entityDef.Guid);

			if(entityInfo == null) {
				throw new CriticalBuildException(currentTaskFrame, AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal error loading entity '" + entityDef.Name + "'"));
			}

			// Context version-date overrides are read from the definition through the version
			// loader before any fields load.
			entityInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, engine, entityDef);

			CreateBoundTypeInfo(engine, entityDef, entityInfo);

			using(var fieldsTaskFrame = currentTaskFrame.BeginFrame("Load Fields")) {

				// Only active fields get a FieldInfo. LoadEntityCascades iterates the same active
				// set.
				foreach(var field in entityDef.Fields.GetActiveFields(engine)) {
					using(var fieldTaskFrame = fieldsTaskFrame.BeginFrame("Load Field", field)) {
						fieldTaskFrame.InvokeWithErrorCheck(FieldDefLoader.Load_Field, fieldTaskFrame, engine, entityInfo, field);
					}
				}
			}

			using(var logicTaskFrame = currentTaskFrame.BeginFrame("Load Logic")) {
				// Rulesets are flattened out of their folders and handed over in a single call,
				// not one call per ruleset as for decisions.
				logicTaskFrame.InvokeWithErrorCheck(LogicDefLoader.Load_ContainerLogicElements, logicTaskFrame, engine, entityInfo, entityDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine));
			}
		}

		/// <summary>
		/// Relies on the container registered by LoadEntityDataType and loads each active field's
		/// cascades without a per-field task frame.
		/// </summary>
		public static void LoadEntityCascades(InfoLoadEngine engine, BuildTaskFrame currentTaskFrame, EntityDef entityDef) {
			var entityInfo = engine.RuleAppInfo.GetEntityBySourceDef(entityDef.Guid);

			foreach(var field in entityDef.Fields.GetActiveFields(engine)) {
				FieldDefLoader.Load_Cascades(engine, currentTaskFrame, entityInfo, field);
			}
		}

		/// <summary>
		/// The serializer defaults to the state-container XML serializer. Each flag is true only
		/// for the end point kinds that carry it. A DataSet XSD records an error, but its info is
		/// still registered and returned. Assembly end points then pick a serializer by comparing
		/// full type names and fall back to None.
		/// </summary>
		static SchemaEndPointXmlInfo CreateSchemaEndPointXmlInfo(InfoLoadEngine engine, EndPoints.ISchemaEndPoint schemaEndPoint) {
			var schemaEndPointXmlInfo = engine.InfoProvider.NewInfo<SchemaEndPointXmlInfo>();

			engine.RuleAppInfo.SchemaEndPointXmlInfos.Add(schemaEndPointXmlInfo);
			schemaEndPointXmlInfo.Serializer = ContainerSerializer.StateContainerXmlSerializer;
			schemaEndPointXmlInfo.EndPointName = schemaEndPoint.Name;
			schemaEndPointXmlInfo.EndPointValidateOnReadXml = schemaEndPoint is EndPoints.XmlSchemaDef && ((EndPoints.XmlSchemaDef) schemaEndPoint).EnableXsdValidation;
			// True for an assembly or XSD end point whose own AllowGetXmlWithDupInstances is set,
			// and false for every other kind.
			schemaEndPointXmlInfo.AllowDuplicateEntityRenderingOnWriteXml = ( schemaEndPoint is EndPoints.AssemblyDef && ((EndPoints.AssemblyDef) schemaEndPoint).AllowGetXmlWithDupInstances ) || ( schemaEndPoint is EndPoints.XmlSchemaDef && ((EndPoints.XmlSchemaDef) schemaEndPoint).AllowGetXmlWithDupInstances );
			schemaEndPointXmlInfo.CreateEntitiesForAnonymousComplexTypes = schemaEndPoint is EndPoints.XmlSchemaDef && ((EndPoints.XmlSchemaDef) schemaEndPoint).CreateEntitiesForAnonymousComplexTypes;
			schemaEndPointXmlInfo.BindFieldsToValueLists = schemaEndPoint.BindEnumerationFieldsToValueLists;
			schemaEndPointXmlInfo.CreateConstraints = schemaEndPoint.CreateConstraintsForEnumerationFields;
			schemaEndPointXmlInfo.IsDatabaseSchema = schemaEndPoint is EndPoints.DatabaseConnection;

			engine.CreateSourceDefInfo((RuleRepositoryDefBase) schemaEndPoint, schemaEndPointXmlInfo);

			if(schemaEndPoint is EndPoints.XmlSchemaDef && ((EndPoints.XmlSchemaDef) schemaEndPoint).IsDataSet) {
				engine.RecordAuthoringError(((EndPoints.XmlSchemaDef) schemaEndPoint), "DataType", AuthoringErrorMessages.Factory.DatasetXsdSchemaNotSupported(schemaEndPoint.Name));
			}

			if(!( schemaEndPoint is EndPoints.AssemblyDef )) {
				return schemaEndPointXmlInfo;
			}

			var assemblySep = ( (EndPoints.AssemblyDef) schemaEndPoint );

			if(assemblySep.SerializerFullName == typeof(XmlSerializer).FullName) {
				schemaEndPointXmlInfo.Serializer = ContainerSerializer.XmlSerializer;
			} else if(assemblySep.SerializerFullName == typeof(DataContractSerializer).FullName) {
				schemaEndPointXmlInfo.Serializer = ContainerSerializer.DataContractSerializer;
			} else if(assemblySep.SerializerFullName == "System.Runtime.Serialization.Formatters.Binary.BinaryFormatter") {
				schemaEndPointXmlInfo.Serializer = ContainerSerializer.BinaryFormatter;
			} else {
				schemaEndPointXmlInfo.Serializer = ContainerSerializer.None;
			}

			return schemaEndPointXmlInfo;
		}

		public static void CreateSchemaEndPointXmlInfo(InfoLoadEngine engine) {
			var boundEntityNames = new HashSet<string>();
			// ToDictionary throws ArgumentException if two active entities share a name.
			var activeEntitiesByName = engine.RuleAppDef.ActiveEntities.ToDictionary(entity => entity.Name);

			foreach(var schemaEndPoint in engine.RuleAppDef.ActiveEndPoints.Where(endPoint => endPoint.IsSchemaElement).Cast<EndPoints.ISchemaEndPoint>()) {
				var isAssemblySeps = ( schemaEndPoint is EndPoints.AssemblyDef );
				var isXmlSchemaSeps = ( schemaEndPoint is EndPoints.XmlSchemaDef );

				var schemaEndPointXmlInfo = CreateSchemaEndPointXmlInfo(engine, schemaEndPoint);

				engine.CreateSourceDefInfo((RuleRepositoryDefBase) schemaEndPoint, schemaEndPointXmlInfo);

				foreach(var entityDefInfo in schemaEndPoint.EntityDefsInfo.EntityDefInfos.Where(entity => entity.IsSelected)) {
					EntityDef entityDef;

					// Only selected end point entries whose name matches an active entity are
					// bound.
					if(activeEntitiesByName.TryGetValue(entityDefInfo.Name, out entityDef)) {
						var entityInfo = engine.RuleAppInfo.GetEntityByName(entityDefInfo.Name);

						// The first end point to claim an entity wins. A later end point that
						// selects the same entity skips it, and boundEntityNames keeps it out of
						// the internal schema below.
						if(entityInfo != null && entityInfo.SchemaEndPointXmlInfo == null) {
							entityInfo.SchemaEndPointXmlInfo = schemaEndPointXmlInfo;
							// Assembly end points use the entity name and other end points use the
							// mapped source name. Only XSD end points supply a namespace.
							entityInfo.XmlName = ( isAssemblySeps ) ? entityDefInfo.Name : entityDefInfo.MappedSourceEntityName;
							entityInfo.XmlNamespace = ( isXmlSchemaSeps ) ? entityDefInfo.Namespace : string.Empty;
							boundEntityNames.Add(entityInfo.Name);

							FieldDefLoader.AssignXsdBoundFieldXmlInfo(engine, schemaEndPointXmlInfo, entityDef, entityDefInfo, entityInfo);
						}
					}
				}
			}

			//Create a schemaEndPointXmlInfo for all unmapped entities
			var internalSchemaEndPointXmlInfo = engine.InfoProvider.NewInfo<SchemaEndPointXmlInfo>();
			internalSchemaEndPointXmlInfo.Serializer = ContainerSerializer.StateContainerXmlSerializer;
			internalSchemaEndPointXmlInfo.EndPointName = null;
			internalSchemaEndPointXmlInfo.EndPointValidateOnReadXml = engine.RuleAppDef.EnableXsdValidationOnInternalSchema;
			internalSchemaEndPointXmlInfo.AllowDuplicateEntityRenderingOnWriteXml = engine.RuleAppDef.AllowGetXmlWithDupInstancesOnInternalSchema;
			internalSchemaEndPointXmlInfo.CreateEntitiesForAnonymousComplexTypes = false;
			internalSchemaEndPointXmlInfo.BindFieldsToValueLists = false;
			internalSchemaEndPointXmlInfo.CreateConstraints = false;
			internalSchemaEndPointXmlInfo.IsDatabaseSchema = false;

			// Covers entities no end point bound, including ones an end point selected but that
			// had no built container.
			foreach(var entityDef in activeEntitiesByName.Values.Where(entity => !boundEntityNames.Contains(entity.Name))) {
				var entityInfo = engine.RuleAppInfo.GetEntityByName(entityDef.Name);

				if(entityInfo != null) {
					entityInfo.SchemaEndPointXmlInfo = internalSchemaEndPointXmlInfo;
					entityInfo.XmlName = entityInfo.Name;
					entityInfo.XmlNamespace = string.Empty;

					FieldDefLoader.AssignUnboundFieldXmlInfo(internalSchemaEndPointXmlInfo, entityDef, entityInfo);
				}
			}

			// Assign best effort XmlInfo for any independent rulesets
			foreach(var ruleSetDef in engine.RuleAppDef.ActiveRulesets.Where(ruleSet => ruleSet.IsIndependent)) {
				// Independent rulesets and decisions are matched by name, and any without built
				// info are skipped.
				var ruleSetInfo = engine.RuleAppInfo.GetIndependentRuleSetByName(ruleSetDef.Name);

				if(ruleSetInfo != null) {
					ruleSetInfo.SchemaEndPointXmlInfo = internalSchemaEndPointXmlInfo;
					ruleSetInfo.XmlName = ruleSetInfo.Name;
					ruleSetInfo.XmlNamespace = string.Empty;
				}
			}

			// Assign best effort XmlInfo for any decisions
			foreach(var decisionDef in engine.RuleAppDef.ActiveDecisions) {
				// Decisions get only container-level XML naming here, with no field-level pass.
				var decisionInfo = engine.RuleAppInfo.GetDecisionByName(decisionDef.Name);

				if(decisionInfo != null) {
					decisionInfo.SchemaEndPointXmlInfo = internalSchemaEndPointXmlInfo;
					decisionInfo.XmlName = decisionInfo.Name;
					decisionInfo.XmlNamespace = string.Empty;
				}
			}
		}
	}
}
