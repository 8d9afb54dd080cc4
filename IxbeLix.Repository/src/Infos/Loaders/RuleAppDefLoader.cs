/*
 * Builds the runtime RuleApplicationInfo from the rule application definition held by the
 * InfoLoadEngine, in the fixed sequence of phases run by Load. Whole-app validation, the app name
 * and root-level names are checked first, and Load returns early whenever RuleAppInfo.HasErrors is
 * set after a checkpoint. Settings, version formulas, categories, vocabulary and the data types of
 * entities and independent rule sets are loaded next, then endpoints, data elements (which
 * reference endpoints), UDF libraries and decision data types. Entity, decision and rule set
 * contents follow, then metric flags, entity cascades and the schema endpoint XML info. Most
 * per-element failures are recorded through BuildTaskFrame frames, so the run continues past them.
 */
namespace IxbeLix.Repository.Infos.Loaders
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using IxbeLix.Repository.EndPoints;
	using IxbeLix.Repository.RuleElements;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.SchemaOperations;
	using IxbeLix.Repository.ValueLists;
	using IxbeLix.Repository.Extensions.Salesforce.EndPoints;

	/// <summary>
	/// Holds no state of its own; every method works through the InfoLoadEngine passed in, which
	/// carries both the source definition (RuleAppDef) and the info being built (RuleAppInfo).
	/// </summary>
	internal static class RuleAppDefLoader
	{
		private static void Load_Settings(InfoLoadEngine engine)
		{
			// The definition's Timeout is a count of milliseconds, so a Timeout of 30000 becomes a
			// 30-second ExecutionTimeout.
			engine.RuleAppInfo.ExecutionTimeout = TimeSpan.FromMilliseconds(engine.RuleAppDef.Timeout);
			engine.RuleAppInfo.MaxCycleCount = engine.RuleAppDef.RunawayCycleCount;
			engine.RuleAppInfo.EnableXsdValidationOnInternalSchema = engine.RuleAppDef.EnableXsdValidationOnInternalSchema;
			engine.RuleAppInfo.RuntimeErrorHandlingPolicy = engine.RuleAppDef.RuntimeErrorHandlingPolicy;
		}

		private static bool ValidateRuleAppName(InfoLoadEngine engine)
		{
			// On an invalid name the error is recorded against the inner definition and false is
			// returned, which makes Load stop before source info or anything else is created.
			if(RepositoryValidation.IsValidElementName(engine.RuleAppDef.Name, false, false, out var errorMessage) == false)
			{
				engine.RecordAuthoringError(engine.RuleAppDef.InnerRuleAppDef, errorMessage);
				return false;
			}
			return true;
		}

		/// <summary>
		/// The same reserved-name list and the same name map are handed to all five checks, so
		/// whatever one call puts into them is present when the next call runs.
		/// </summary>
		private static void CheckForInvalidAndDuplicateRootNames(InfoLoadEngine engine)
		{
			// Start with reserved names.
			var reservedRootNames = new List<string>(engine.GetAllActiveRootNames());

			// Build a map of names to detect duplicats within the same root (e.g. two tables with the same name)
			var rootNamesToElementMap = new Dictionary<string, RuleRepositoryDefBase>();

			engine.AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(engine.RuleAppDef.ActiveEntities.Cast<RuleRepositoryDefBase>(), rootNamesToElementMap, "Entity", reservedRootNames);
			engine.AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(engine.RuleAppDef.ActiveRulesets.Cast<RuleRepositoryDefBase>(), rootNamesToElementMap, "RuleSet", reservedRootNames);
			engine.AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(engine.RuleAppDef.ActiveDataElements.Cast<RuleRepositoryDefBase>(), rootNamesToElementMap, "DataElement", reservedRootNames);
			engine.AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(engine.RuleAppDef.ActiveEndPoints.Cast<RuleRepositoryDefBase>(), rootNamesToElementMap, "EndPoint", reservedRootNames);
			engine.AuthoringErrorCheckers.Ensure_NoInvalidOrDuplicateNames(engine.RuleAppDef.ActiveUdfLibraries.Cast<RuleRepositoryDefBase>(), rootNamesToElementMap, "UdfLib", reservedRootNames);
		}

		private static void LoadVersionDateSettings(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, RuleApplicationInfo ruleAppInfo)
		{
			// The out value is required by the call but is not used afterwards.
			bool defaultSet;
			ruleAppInfo.VersionSelectionFormulas = VersionSelectionFormulasInfo.VersionDefLoader.CreateVersionSelectionFormulas(parentTaskFrame, engine, engine.RuleAppDef.InnerRuleAppDef, out defaultSet);
		}

		private static void Load_Categories(InfoLoadEngine engine)
		{
			// Any failure is rethrown as a new Exception with a fixed message and the original as
			// its inner exception; nothing here catches it per category, so it reaches the catch
			// in Load and goes to ProcessException there.
			try
			{
				var ruleAppDef = engine.RuleAppDef;
				var ruleAppInfo = engine.RuleAppInfo;
				foreach(var categoryDef in ruleAppDef.ActiveCategories)
				{
					// A category whose name fails the check is skipped here and never added.
					if(engine.AuthoringErrorCheckers.Ensure_IsValidElementName(categoryDef.Name, false, categoryDef, "Category"))
					{
						// The first category with a given name wins; for two categories named
						// "Pricing", the first is added and the second only gets a
						// DuplicateNameInSameContext error, with an empty context string.
						if(ruleAppInfo.GetCategory(categoryDef.Name) != null)
						{
							var errorRecord = AuthoringErrorMessages.Factory.DuplicateNameInSameContext(categoryDef.Name, "");
							engine.RecordAuthoringError(categoryDef, errorRecord);
						}
						else
						{
							var categoryInfo = ruleAppInfo.Categories.AddNew<CategoryInfo>();
							categoryInfo.CategoryName = categoryDef.Name;
							// Links the new category info to the definition it came from.
							engine.CreateSourceDefInfo(categoryDef, categoryInfo);
						}
					}
				}
			}
			catch(Exception ex)
			{
				throw new Exception("Failed to load rule application categories", ex);
			}
		}

		private static void Load_EntityDataTypes(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			// The try wraps the whole loop, so an exception from one entity stops the data types
			// of every later entity from loading and is handed to the parent frame.
			try
			{
				foreach(var entityDef in engine.RuleAppDef.ActiveEntities)
				{
					EntityDefLoader.LoadEntityDataType(parentTaskFrame.BeginFrame("LoadDataType", entityDef), engine, entityDef);
				}
			}
			catch(Exception ex)
			{
				parentTaskFrame.ProcessException(ex);
			}
		}

		private static void Load_IndependentRuleSetDataTypes(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, IEnumerable<RuleSetDef> ruleSetDefs)
		{
			// Each rule set is loaded inside its own frame that names the rule set, and the frame
			// is disposed when that rule set is done.
			foreach(var ruleSetDef in ruleSetDefs)
			{
				using(var taskFrame = currentTaskFrame.BeginFrame("LoadIndependentRuleSetDataType", ruleSetDef))
				{
					taskFrame.InvokeWithErrorCheck(LogicDefLoader.Load_IndependentRuleSetDataType, taskFrame, engine, ruleSetDef);
				}
			}
		}

		private static void Load_EntityContents(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			// Runs only after the data types, endpoints, data elements, UDF libraries and decision
			// data types, and only when none of those phases left errors.
			foreach(var entityDef in engine.RuleAppDef.ActiveEntities)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load Entity Contents", entityDef))
				{
					taskFrame.InvokeWithErrorCheck(EntityDefLoader.LoadEntityContents, taskFrame, engine, entityDef);
				}
			}
		}

		private static void Load_IndependentRuleSetContents(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, IEnumerable<RuleSetDef> ruleSetDefs)
		{
			foreach(var ruleSetDef in ruleSetDefs)
			{
				using(var childTaskFrame = parentTaskFrame.BeginFrame("Load", ruleSetDef))
				{
					// Looks up, by the definition's Guid, the rule set info that
					// Load_IndependentRuleSetDataTypes created earlier; this is why that phase
					// must run first.
					var independentRulesetInfo = engine.RuleAppInfo.GetIndependentRulesetBySourceDef(ruleSetDef.Guid);
					childTaskFrame.InvokeWithErrorCheck(RuleSetInfo.RuleSetDefLoader.Load_IndependentRulesetDefContents, childTaskFrame, engine, independentRulesetInfo, ruleSetDef);
				}
			}
		}

		private static void LoadEntityCascades(InfoLoadEngine engine, BuildTaskFrame parentTaskFrame)
		{
			// Every active entity shares the one parent frame; Load calls this through the "Entity
			// Cascades" frame.
			foreach(var entityDef in engine.RuleAppDef.ActiveEntities)
			{
				EntityDefLoader.LoadEntityCascades(engine, parentTaskFrame, entityDef);
			}
		}

		private static void Load_UdfLibraries(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			foreach(var udfLibraryDef in engine.RuleAppDef.ActiveUdfLibraries)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", udfLibraryDef))
				{
					// The definition is cast to IPlatformSupport to ask whether the current build
					// platform is supported; when it is not, the error is recorded and the library
					// is skipped, and the using block still disposes its frame.
					if(((IxbeLix.Repository.Platforms.IPlatformSupport)udfLibraryDef).SupportsPlatform(engine.BuildEngine.Platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}
					taskFrame.InvokeWithErrorCheck(UdfLibraryInfo.UdfLibraryDefLoader.LoadUdfLibraryDef, taskFrame, engine, udfLibraryDef);
				}
			}
		}

		/// <summary>
		/// Sorts the flat list into six lists by runtime type, keeping source order within each
		/// list. Types are tested in the order shown, so a definition matching more than one test
		/// lands in the first matching list.
		/// </summary>
		private static void AppendDataElementsRecurse(IEnumerable<DataElementDef> activeFlatListOfDataElementDefs, List<TableDef> tables, List<SqlQueryDef> queries, List<ValueListDef> valueLists, List<XmlDocumentDef> xmlDocs, List<XPathQueryDef> xPathQueries, List<RestOperationDef> restResources)
		{
			foreach(var de in activeFlatListOfDataElementDefs)
			{
				if(de is TableDef)
				{
					tables.Add((TableDef)de);
				}
				else if(de is SqlQueryDef)
				{
					queries.Add((SqlQueryDef)de);
				}
				else if(de is ValueListDef)
				{
					valueLists.Add((ValueListDef)de);
				}
				else if(de is XmlDocumentDef)
				{
					xmlDocs.Add((XmlDocumentDef)de);
				}
				else if(de is XPathQueryDef)
				{
					xPathQueries.Add((XPathQueryDef)de);
				}
				else if(de is RestOperationDef)
				{
					restResources.Add((RestOperationDef)de);
				}
				else
				{
					// Any other data element type aborts the sort; Load_DataElementDefs has no
					// catch, so the exception reaches the catch in Load.
					throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedDataElementType(de.Name));
				}
			}
		}

		/// <summary>
		/// Public entry point. Each early return leaves RuleAppInfo only partly filled, holding
		/// whatever the phases before it built.
		/// </summary>
		public static void Load(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			try
			{
				engine.RuleAppInfo.Name = engine.RuleAppDef.Name;

				// Check for validation errors. RuleAppInfo never records errors; record in engine, then check engine's construction-time error info
				// for errors that would prevent further loading
				using(var taskFrame = parentTaskFrame.BeginFrame("Validate Rule Application"))
				{
					// Errors from this step are recorded on the engine's BuildEngine, which is
					// what the HasErrors check below reads.
					taskFrame.InvokeWithErrorCheck(ValidateRuleAppAndRecordErrors, engine);
				}

				if(engine.RuleAppInfo.HasErrors)
					return;

				if(ValidateRuleAppName(engine) == false)
					return;

				var ruleAppInfo = engine.RuleAppInfo;

				// Source info for the application itself is created only after validation and the
				// name check pass.
				engine.CreateSourceDefInfo(engine.RuleAppDef.InnerRuleAppDef, ruleAppInfo);

				// Only the exact value "1" sets the flag; any other value leaves
				// Skip_The_Consumption_Sort unchanged.
				if(engine.RuleAppDef.InnerRuleAppDef.Attributes.Default["SKIP_CONSUMPTION_SORT"] == "1")
				{
					ruleAppInfo.Skip_The_Consumption_Sort = true;
				}

				// The errors recorded here are read by the next HasErrors check, so a bad or
				// duplicate root name stops the load before any types are built.
				CheckForInvalidAndDuplicateRootNames(engine);

				if(engine.RuleAppInfo.HasErrors)
					return;

				// System data types are put in place before any entity or rule set data type is
				// loaded.
				DataTypesAccessor.EnsureSystemDataTypes(ruleAppInfo, engine.InfoProvider);

				Load_Settings(engine);
				LoadVersionDateSettings(parentTaskFrame, engine, ruleAppInfo);
				Load_Categories(engine);
				ruleAppInfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, ruleAppInfo.Name, engine.RuleAppDef.InnerRuleAppDef);
				Load_EntityDataTypes(parentTaskFrame, engine);

				Load_IndependentRuleSetDataTypes(parentTaskFrame, engine, engine.RuleAppDef.ActiveRulesets);
				Load_EndPointDefs(parentTaskFrame, engine);
				// Called between endpoints and data elements, before the data elements that
				// reference endpoints are loaded.
				ruleAppInfo.SaveChanges();

				// Data Elements (they reference endpoints)
				Load_DataElementDefs(parentTaskFrame, engine);

				// UDF libraries
				Load_UdfLibraries(parentTaskFrame, engine);

				// Decisions
				Load_Decisions(parentTaskFrame, engine);


				// Contents are loaded only when every definition and data type phase above
				// finished without recorded errors.
				if(engine.RuleAppInfo.HasErrors)
					return;

				Load_EntityContents(parentTaskFrame, engine);

				Load_DecisionContents(parentTaskFrame, engine);

				Load_IndependentRuleSetContents(parentTaskFrame, engine, engine.RuleAppDef.ActiveRulesets);

				// Runs after all contents are loaded, since it reads the container fields and
				// their data types.
				Load_MetricReferences(engine);

				if(engine.RuleAppInfo.HasErrors)
					return;

				// must be done after entity/ruleset values are loaded
				using(var taskFrame = parentTaskFrame.BeginFrame("Entity Cascades"))
				{
					taskFrame.InvokeWithErrorCheck(LoadEntityCascades, engine, taskFrame);
				}
				// Called once after cascades and again after the schema endpoint XML info is
				// created.
				ruleAppInfo.SaveChanges();
				EntityDefLoader.CreateSchemaEndPointXmlInfo(engine);
				ruleAppInfo.SaveChanges();
			}
			catch(Exception ex)
			{
				// Any exception escaping a phase ends the load here and is handed to the parent
				// frame.
				parentTaskFrame.ProcessException(ex);
			}
		}

		private static void Load_MetricReferences(InfoLoadEngine engine)
		{
			var containers = engine.RuleAppInfo.Containers;
			// Seeded with containers that hold metric values directly. Containers are then visited
			// in the order of Containers. A container that is marked here joins the set, and the
			// pass is repeated until no container is newly marked, so a container that references
			// one marked later in the list is marked as well.
			var containersWithMetricChildren = new HashSet<ContainerInfo>(containers.Where((container) => container.ContainsMetricValues));

			bool markedContainer;
			// Worked example with containers A, B, C in that order, where C holds metric values, B
			// has a field of type C and A has a collection of B. Pass one: A is not marked because
			// B is not yet in the set, then B is marked. Pass two: A's collection member type B is
			// now in the set, so A is marked. Pass three marks nothing and the loop ends.
			do
			{
				markedContainer = false;
				foreach(var container in containers)
				{
					var referencesMetricContainer = false;
					foreach(var member in container.Values.NonSystemFields)
					{
						// Metric fields are skipped; only non-metric fields whose type is a
						// container, or a collection of containers, can mark their owner.
						if(member.IsMetric)
							continue;

						// The set is typed to ContainerInfo while the argument is a DataTypeInfo,
						// so LINQ's Contains compares the data type with each element of the set
						// using default equality.
						if((member.DataType.IsContainer && containersWithMetricChildren.Contains<DataTypeInfo>(member.DataType)) ||
							(member.DataType.IsCollection && containersWithMetricChildren.Contains<DataTypeInfo>(((CollectionInfo)member.DataType).MemberDataType)))
						{
							referencesMetricContainer = true;
						}
					}
					// A container is marked only while ContainsChildMetrics is false, so each one
					// can set markedContainer at most once and the do-while loop always ends.
					if(referencesMetricContainer && container.ContainsChildMetrics == false)
					{
						container.ContainsChildMetrics = true;
						containersWithMetricChildren.Add(container);
						markedContainer = true;
					}
				}
			} while(markedContainer);
		}

		private static void ValidateRuleAppAndRecordErrors(InfoLoadEngine engine)
		{
			// Every validation error is recorded; none of them stops the loop.
			foreach(var error in RuleAppValidation.ValidateRuleApp(engine.RuleAppDef.InnerRuleAppDef))
			{
				engine.BuildEngine.RecordAuthoringError(error);
			}
		}

		/// <summary>
		/// Data elements load grouped by kind, every table first, then queries, value lists, XML
		/// documents, XPath queries and REST operations, regardless of their order in the
		/// definition.
		/// </summary>
		private static void Load_DataElementDefs(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			var tables = new List<TableDef>();
			var queries = new List<SqlQueryDef>();
			var valueLists = new List<ValueListDef>();
			var xmlDocs = new List<XmlDocumentDef>();
			var xPathQueries = new List<XPathQueryDef>();
			var restResources = new List<RestOperationDef>();
			// The platform is read once and used for the support check on every data element.
			var platform = engine.BuildEngine.Platform;

			AppendDataElementsRecurse(engine.RuleAppDef.ActiveDataElements, tables, queries, valueLists, xmlDocs, xPathQueries, restResources);

			foreach(var tableDef in tables)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", tableDef))
				{
					// An element that does not support the platform gets its error recorded and is
					// skipped, while the remaining elements still load.
					if(tableDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(TableInfo.TableDefLoader.Load_TableDef, engine, tableDef);
				}
			}
			foreach(var queryDef in queries)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", queryDef))
				{
					if(queryDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(SqlQueryInfo.SqlQueryDefLoader.Load_SqlQueryDef, engine, queryDef);
				}
			}
			foreach(var valueListDef in valueLists)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", valueListDef))
				{
					if(valueListDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(ValueListInfo.ValueListDefLoader.Load_ValueListDef, engine, valueListDef);
				}
			}
			foreach(var xmlDocDef in xmlDocs)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", xmlDocDef))
				{
					if(xmlDocDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(XmlDocumentInfo.XmlDocumentDefLoader.Load_XmlDocumentDef, engine, xmlDocDef);
				}
			}
			foreach(var xPathQueryDef in xPathQueries)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", xPathQueryDef))
				{
					if(xPathQueryDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(XPathQueryInfo.XPathQueryDefLoader.Load_XPathQueryDef, engine, xPathQueryDef);
				}
			}
			foreach(var restOperationDef in restResources)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load", restOperationDef))
				{
					if(restOperationDef.SupportsPlatform(platform, out var platformError) == false)
					{
						taskFrame.RecordAuthoringError(platformError);
						continue;
					}

					taskFrame.InvokeWithErrorCheck(RestOperationInfo.RestOperationDefLoader.LoadRestResourceDef, engine, restOperationDef);
				}
			}
		}

		private static void Load_EndPointDefs(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			// Every endpoint frame is nested under one "Load Endpoints" frame.
			using(var taskFrameContainer = parentTaskFrame.BeginFrame("Load Endpoints"))
			{
				foreach(var endpointDef in engine.RuleAppDef.ActiveEndPoints)
				{
					using(var taskFrame = taskFrameContainer.BeginFrame("Load", endpointDef))
					{
						if(endpointDef.SupportsPlatform(engine.BuildEngine.Platform, out var platformError) == false)
						{
							taskFrame.RecordAuthoringError(platformError);
							continue;
						}

						// Dispatch is by runtime type, and the first matching test chooses the
						// loader.
						if(endpointDef is IxbeLix.Repository.EndPoints.DatabaseConnection)
						{
							taskFrame.InvokeWithErrorCheck(DatabaseConnectionInfo.DatabaseConnectionDefLoader.LoadDatabaseConnectionDef, engine, (IxbeLix.Repository.EndPoints.DatabaseConnection)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.AssemblyDef)
						{
							// Unlike the other endpoint loaders, the assembly loader is also given
							// the task frame.
							taskFrame.InvokeWithErrorCheck(ExternalAssemblyInfo.AssemblyDefLoader.LoadExternalAssemblyInfoDef, taskFrame, engine, (IxbeLix.Repository.EndPoints.AssemblyDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.XmlSchemaDef)
						{
							// XML schema definitions pass the platform check, but no info is
							// loaded for them in this loop.
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.SendMailServerDef)
						{
							taskFrame.InvokeWithErrorCheck(MailServerInfo.SendMailServerDefLoader.LoadMailServerDef, engine, (IxbeLix.Repository.EndPoints.SendMailServerDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.WebServiceDef)
						{
							taskFrame.InvokeWithErrorCheck(WebServiceInfo.WebServiceDefLoader.LoadWebServiceDef, engine, (IxbeLix.Repository.EndPoints.WebServiceDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.WorkflowDef)
						{
							taskFrame.InvokeWithErrorCheck(WorkflowInfo.WorkflowDefLoader.LoadWorkflowDef, engine, (IxbeLix.Repository.WorkflowDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.XmlDocumentPathDef)
						{
							taskFrame.InvokeWithErrorCheck(XmlDocumentPathInfo.XmlDocumentPathDefLoader.LoadXmlDocumentPathDef, engine, (IxbeLix.Repository.EndPoints.XmlDocumentPathDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.EndPoints.RestServiceDef)
						{
							taskFrame.InvokeWithErrorCheck(RestServiceInfo.RestServiceDefLoader.LoadRestServiceDef, engine, (IxbeLix.Repository.EndPoints.RestServiceDef)endpointDef);
							continue;
						}
						if(endpointDef is IxbeLix.Repository.Extensions.Salesforce.EndPoints.SalesforceSchemaDef)
						{
							taskFrame.InvokeWithErrorCheck(Data_Infos.SalesforceSchemaInfo.SalesforceSchemaDefLoader.LoadSalesforceSchemaDef, engine, (IxbeLix.Repository.Extensions.Salesforce.EndPoints.SalesforceSchemaDef)endpointDef);
							continue;
						}

						// PLATFORM - if/when we have platform specific endpoint defs, we will need to do platform checks here and the info types will have to be careful
						// to return useful error messages for unsupported platforms.
						taskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.UnexpectedRepositoryElement(endpointDef));
					}
				}
			}
		}

		private static void Load_Decisions(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			try
			{
				// As with entity data types, the try wraps the whole loop, so one failing decision
				// stops the data types of the later decisions from loading.
				foreach(var decisionDef in engine.RuleAppDef.ActiveDecisions)
				{
					DecisionDefLoader.LoadDecisionDataType(parentTaskFrame.BeginFrame("LoadDataType", decisionDef), engine, decisionDef);
				}
			}
			catch(Exception ex)
			{
				parentTaskFrame.ProcessException(ex);
			}
		}

		private static void Load_DecisionContents(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine)
		{
			// Runs after entity contents and before independent rule set contents, each decision
			// in its own frame.
			foreach(var decisionDef in engine.RuleAppDef.ActiveDecisions)
			{
				using(var taskFrame = parentTaskFrame.BeginFrame("Load Decision Contents", decisionDef))
				{
					taskFrame.InvokeWithErrorCheck(DecisionDefLoader.LoadDecisionContents, taskFrame, engine, decisionDef);
				}
			}
		}
	}
}
