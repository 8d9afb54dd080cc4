using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Extensions.Salesforce.EndPoints;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;

namespace IxbeLix.Repository.Infos.Builders
{
	/// <summary>
	/// Centralizes the validation of ruleapp aspects.
	/// </summary>
	internal sealed class InfoLoadErrorChecker
	{
		private readonly InfoLoadEngine _engine;

		#region Private helpers

		/// <summary>
		/// Gets a list of all immediate active children on this entity
		/// </summary>
		private static IEnumerable<RuleRepositoryDefBase> GetFlattenedActiveEntityMembers(InfoLoadEngine engine, EntityDef entityDef)
		{
			return entityDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine).ToDefList().
				Union(entityDef.Fields.GetActiveFields(engine).ToDefList());
		}

		/// <summary>
		/// Gets a list of all immediate children on decisions
		/// </summary>
		private static IEnumerable<RuleRepositoryDefBase> GetFlattenedDecisionMembers(InfoLoadEngine engine, DecisionDef decisionDef)
		{
			return decisionDef.RuleSets.GetFolderFlattenedActiveRuleSets(engine).ToDefList().Union(decisionDef.Fields.ToDefList());
		}

		/// <summary>
		/// Gets a list of all active complex fields and rulesets on this field
		/// </summary>
		private static IEnumerable<RuleRepositoryDefBase> GetFlattenedActiveComplexFieldMembers(InfoLoadEngine engine, FieldDef fieldDef)
		{
			return fieldDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine).ToDefList().Union(fieldDef.Fields.GetActiveFields(engine).ToDefList());
		}

		#endregion

		/// <summary>
		/// Instantiates a new instance of the InfoLoadErrorChecker class
		/// </summary>
		public InfoLoadErrorChecker(InfoLoadEngine engine)
		{
			_engine = engine;
		}

		/// <summary>
		/// Validates that an action is eligible for execution by optimized rule execution
		/// </summary>
		public bool Ensure_ActionIsNotUnderOptimized(LogicDefLoadContext loadContext, RuleRepositoryDefBase actionDef)
		{
			// Returns false after recording the error so the caller can skip building the action.
			if (loadContext.ChildrenCanOwnDependencies)
			{
				loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, AuthoringErrorMessages.Factory.ConstructNotSupportedUnderOptimized());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validates that an action is eligible for sequential execution as a root of a ruleset
		/// </summary>
		public bool Ensure_ActionIsNotRootMemberOfSequentialRuleset(LogicDefLoadContext loadContext, RuleRepositoryDefBase actionDef)
		{
			// Rejects the action only as a direct root member; nested under another construct,
			// this check passes.
			if (loadContext.IsAutoSequentialRulesetRoot)
			{
				loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, AuthoringErrorMessages.Factory.ConstructNotSupportedAsRootAutoSequentialMember());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ensures that the datatype of the ruleset parameter definition is valid
		/// </summary>
		public bool Ensure_IsValidRulesetParameterDataType(RuleRepositoryDefBase defErrorOwner, DataType dataType, bool isCollection, string dataTypeEntityName)
		{
			// Primitive types pass with no further check; isCollection is not considered in any
			// branch.
			if (_engine.DataTypes.IsSupportedPrimitiveRepositoryDataType(dataType))
				return true;

			// Entity and entity reference parameters are valid only when the entity name resolves;
			// the resolved entity is discarded here.
			if (dataType == DataType.Entity || dataType == DataType.EntityReference)
			{
				ContainerInfo resolvedEntityDataType;
				if (!_engine.AuthoringErrorCheckers.Ensure_Property_DataTypeEntityName(defErrorOwner, dataTypeEntityName, out resolvedEntityDataType))
					return false;
				return true;
			}
			// Any other data type is unsupported and reported by its enum name.
			_engine.RecordAuthoringError(defErrorOwner, AuthoringErrorMessages.Factory.
				UnsupportedRulesetParameterDatatype(dataType.ToString()));
			return false;
		}

		/// <summary>
		/// Ensures the datatype entity name is not null and resolves to an actual entity
		/// </summary>
		public bool Ensure_Property_DataTypeEntityName(RuleRepositoryDefBase defErrorOwner, string dataTypeEntityName, out ContainerInfo resolvedEntityDataType)
		{
			// Blank or whitespace names fail before lookup, so the out value is null on every
			// failing path.
			if (string.IsNullOrWhiteSpace(dataTypeEntityName))
			{
				_engine.RecordAuthoringError(defErrorOwner, "DataTypeEntityName", AuthoringErrorMessages.Factory.PropertyIsBlank("DataTypeEntityName"));
				resolvedEntityDataType = null;
				return false;
			}

			resolvedEntityDataType = _engine.RuleAppInfo.GetEntityByName(dataTypeEntityName);
			if (resolvedEntityDataType == null)
			{
				_engine.RecordAuthoringError(defErrorOwner, "DataTypeEntityName",
				                            AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnEntity(dataTypeEntityName));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Ensures that the specified property is not null or whitespace
		/// </summary>
		public bool Ensure_NonIsNullOrWhitespaceProperty(RuleRepositoryDefBase defErrorOwner, string sourceAspectName, string propertyValue)
		{
			if (string.IsNullOrWhiteSpace(propertyValue))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspectName, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspectName));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ensures that the specified property is not null or empty
		/// </summary>
		public bool Ensure_NonIsNullOrEmptyProperty(RuleRepositoryDefBase defErrorOwner, string sourceAspectName, string propertyValue)
		{
			// Unlike the whitespace variant, a value of only spaces passes this check.
			if (string.IsNullOrEmpty(propertyValue))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspectName, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspectName));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ensures parameter names are unique
		/// </summary>
		public bool Ensure_ParameterNamesAreUnique(RuleRepositoryDefBase defErrorOwner, string sourceAspectName,
		                                          IEnumerable<string> names)
		{
			// The error lists every duplicated name joined by commas, e.g. "a,b" when both "a" and
			// "b" repeat.
			var duplicates = RepositoryValidation.GetDuplicates(names);
			if (duplicates.Count > 0)
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspectName,AuthoringErrorMessages.Factory.ParameterNameIsNotUnique(string.Join(",", duplicates.ToArray())));
				return false;
			}
			return true;
		}
		/// <summary>
		/// Validates that an expression is both non blank, and parseable
		/// </summary>
		public bool Ensure_NonBlankParseableExpression(BuildTaskFrame taskFrame, string expression)
		{
			// A blank expression is reported against the task name and is never parsed.
			if (string.IsNullOrWhiteSpace(expression))
			{
				taskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.PropertyIsBlank(taskFrame.TaskName));
				return false;
			}

			string compileErrorMessage;
			// The parser's message is carried into the error so the author sees why parsing
			// failed.
			if (! InfoLoadEngine.IsParseableExpression(expression, out compileErrorMessage))
			{
				taskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.UnableToParseExpression(expression, compileErrorMessage));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Validates an element name
		/// </summary>
		public bool Ensure_IsValidElementName(string name, bool isForCollectionOrFunction, RuleRepositoryDefBase onDef,
		                                     string elementDefaultDisplayName,
			List<string> siblingsList = null)
		{
			BuildErrorMessage problemMessage;
			// The display name and sibling list are accepted but not used; only the name itself is
			// validated, and names for collections or functions are not allowed here.
			if (! RepositoryValidation.IsValidElementName(name, isForCollectionOrFunction, true, out problemMessage))
			{
				_engine.RecordAuthoringError(onDef, problemMessage);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Validates rule element names, ensuring they are valid and unique within their single child context
		/// </summary>
		public bool Ensure_NoInvalidOrDuplicateNames(IEnumerable<RuleRepositoryDefBase> defs,
		                                            Dictionary<string, RuleRepositoryDefBase> dupNameCheckList, string elementDefaultDisplayName, 
			List<string> siblingNames)
		{
			// Errors are gathered for every def rather than stopping at the first, so all problems
			// appear in one load.
			var ensurePass = true;

			foreach (var def in defs)
			{
				// When no display name is given, the first def's base name is used for the rest of
				// the loop, since the parameter is assigned only while it is blank.
				if (string.IsNullOrWhiteSpace(elementDefaultDisplayName))
				{
					elementDefaultDisplayName = def.DefaultBaseName;
				}

				// The first def with a name claims it; each later def with the same name gets its
				// own error, so three defs named "A" yield two errors.
				if (dupNameCheckList.ContainsKey(def.Name))
				{
					
					// The context text is left empty, so the message names only the duplicate.
					var dupMsg = AuthoringErrorMessages.Factory.DuplicateNameInSameContext(def.Name, "");
					_engine.RecordAuthoringError(def, dupMsg);
					ensurePass = false;
				}
				else
				{
					dupNameCheckList.Add(def.Name, def);
				}
				// Name validity is checked even for a duplicate, so one def can record both a
				// duplicate error and an invalid name error.
				if (!Ensure_IsValidElementName(def.Name, false, def, elementDefaultDisplayName, siblingNames))
					ensurePass = false;

			}
			return ensurePass;
		}
		/// <summary>
		/// Give an error if there is more than one salesforce schema def
		/// </summary>
		public bool Ensure_OneOrFewerSalesforceSchemaDefs(SalesforceSchemaDef def, EndPointDefCollection collection)
		{
			bool result = true;

			// Every schema def in the collection calls this, so with two schema defs each one
			// records the same error.
			if (collection.OfType<SalesforceSchemaDef>().Count() > 1)
			{
				BuildErrorMessage problemMessage = AuthoringErrorMessages.Factory.MoreThanOneSalesforceSchemaDef();
				_engine.RecordAuthoringError(def, problemMessage);
				result = false;
			}

			return result;
		}
		/// <summary>
		/// Validates UdfLibraryDef members
		/// </summary>
		public bool Ensure_UdfLibraryForForInvalidAndDuplicateChildren(UdfLibraryDef udfLibraryDef)
		{
			var dupNameCheckList = new Dictionary<string, RuleRepositoryDefBase>();
			var ensurePass = true;
			// Only active functions are checked, so an inactive function may share a name with an
			// active one.
			var children = udfLibraryDef.UserDefinedFunctions.GetActiveUDFs(_engine).ToDefList();
			var siblingsList = children.Select(def => def.Name).ToList();
			// Passing null lets the display name default to the first function's base name.
			if (! Ensure_NoInvalidOrDuplicateNames(children, dupNameCheckList, null, siblingsList)) 
			{
				ensurePass = false;
			}

			return ensurePass;
		}

		/// <summary>
		/// Validates ComplexField members
		/// </summary>
		public bool Ensure_ComplexFieldForInvalidAndDuplicateChildren(FieldDef fieldDef)
		{
			var dupNameCheckList = new Dictionary<string, RuleRepositoryDefBase>();
			var ensurePass = true;
			var ruleSets = fieldDef.RuleElements.GetFolderFlattenedActiveRuleSets(_engine).ToDefList();
			var fields = fieldDef.Fields.GetActiveFields(_engine).ToDefList();
			// Siblings are the names of both active rulesets and active fields, so each name is
			// judged against the whole member set of the complex field.
			var siblingsList = ruleSets.Select(def => def.Name).Union(fields.Select(def => def.Name)).ToList();
			// Fields are registered before rulesets and both passes share one dictionary, so on a
			// field and ruleset name clash the ruleset is the one reported.
			if (!Ensure_NoInvalidOrDuplicateNames(fields, dupNameCheckList, null, siblingsList))
			{
				ensurePass = false;
			}
			// This check runs even when the field check failed, so every bad name is recorded in
			// one pass.
			if (!Ensure_NoInvalidOrDuplicateNames(ruleSets, dupNameCheckList, null, siblingsList))
			{
				ensurePass = false;
			}

			return ensurePass;
		}
		/// <summary>
		/// Checks a rule element collection for invalid or duplicate named descendants
		/// </summary>
		public bool Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(IEnumerable<RuleElementDef> ruleElementDefCollection)
		{
			var dupNameCheckList = new Dictionary<string, RuleRepositoryDefBase>();
			var ensurePass = true;
			// All given elements are checked, active or not, unlike the entity and field checks.
			var siblingsList = ruleElementDefCollection.Select(def => def.Name).ToList();
			if (!Ensure_NoInvalidOrDuplicateNames(ruleElementDefCollection.ToDefList(), dupNameCheckList, null, siblingsList))
			{
				ensurePass = false;
			}
			return ensurePass;
		}

		public bool Ensure_EntityForInvalidAndDuplicateChildren(EntityDef entityDef)
		{
			var result = true;

			var siblingsList = GetFlattenedActiveEntityMembers(_engine, entityDef).Select(def => def.Name).ToList();
			var dupNameCheckList = new Dictionary<string, RuleRepositoryDefBase>();

			var fields = entityDef.Fields.GetActiveFields(_engine).ToDefList();
			var ruleSets = entityDef.RuleElements.GetFolderFlattenedActiveRuleSets(_engine).ToDefList();
			// Union drops a child that is the same object in both lists, so each def is checked
			// once; two distinct defs with the same name both stay and are reported as duplicates.
			var children = fields.Union(ruleSets);

			if (!Ensure_NoInvalidOrDuplicateNames(children, dupNameCheckList, null, siblingsList))
			{
				result = false;
			}
			// Comparison is ordinal and case sensitive, so a child named "order" is not flagged on
			// an entity named "Order".
			foreach (var child in children)
			{
				if (child.Name == entityDef.Name)
				{
					_engine.RecordAuthoringError(child,AuthoringErrorMessages.Factory.
					                                 ElementNameSameAsEntityName(entityDef.Name));
					result = false;
				}
			}
			return result;
		}
		public bool Ensure_DecisionForInvalidAndDuplicateChildren(DecisionDef entityDef)
		{
			var result = true;

			var siblingsList = GetFlattenedDecisionMembers(_engine, entityDef).Select(def => def.Name).ToList();
			var dupNameCheckList = new Dictionary<string, RuleRepositoryDefBase>();
			// Decision inputs are used here, while the sibling list above is built from the
			// decision's fields, so the two sets may differ.
			var fields = entityDef.Inputs().ToDefList();
			var ruleSets = entityDef.RuleSets.GetFolderFlattenedActiveRuleSets(_engine).ToDefList();
			var children = fields.Union(ruleSets);
			if (!Ensure_NoInvalidOrDuplicateNames(children, dupNameCheckList, null, siblingsList))
			{
				result = false;
			}
			foreach (var child in children)
			{
				if (child.Name == entityDef.Name)
				{
					_engine.RecordAuthoringError(child, AuthoringErrorMessages.Factory.
														 ElementNameSameAsEntityName(entityDef.Name));
					result = false;
				}
			}

			return result;
		}

		public bool Ensure_EntityFieldForInvalidAndDuplicateChildren(FieldDef entityFieldDef)
		{
			// If the complex field's own children already fail, the entity comparison is skipped,
			// so an entity clash is not reported until the local names are fixed.
			if (! Ensure_ComplexFieldForInvalidAndDuplicateChildren(entityFieldDef))
				return false;
			var result = true;

			// This assumes the entity collection indexer yields null for an unknown name; a field
			// whose entity name does not resolve passes here and is left to other checks.
			var entityDef = entityFieldDef.ThisRuleApp.Entities[entityFieldDef.DataTypeEntityName];
			if (entityDef == null)
				return true;

			// Materialized once because it is searched for every child of the field.
			var entityMemberDefs = GetFlattenedActiveEntityMembers(_engine, entityDef).ToList();
			var childrenDefs = GetFlattenedActiveComplexFieldMembers(_engine, entityFieldDef);

			foreach (var fieldChild in childrenDefs)
			{
				var def = fieldChild;
				// A field child may not share a name with a member of its entity type, since both
				// would be reachable under that name on the field.
				if (entityMemberDefs.FirstOrDefault(entityMemberDef => entityMemberDef.Name == def.Name) != null)
				{
					var entityMemberFieldMsg = AuthoringErrorMessages.Factory.DuplicateNameInEntityAndContext(fieldChild.Name, entityDef.Name);
					_engine.RecordAuthoringError(fieldChild, entityMemberFieldMsg);
					result = false;
				}
			}
			return result;
		}

		/// <summary>
		/// Ensure that the specified endpoint/connection name resolves to a database connection endpoint
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the database endpoint to resolve </param>
		/// <param name="dbConnectionInfo"> returns the database connection info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveToDatabaseEndpointConnection(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out
			                                               DatabaseConnectionInfo dbConnectionInfo)
		{
			// Only null or empty is blank here; a whitespace name goes on to lookup and fails as
			// unresolved.
			if (string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				dbConnectionInfo = null;
				return false;
			}

			// A name that exists but belongs to another kind of data info is reported the same way
			// as a missing name.
			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if (info is DatabaseConnectionInfo)
			{
				dbConnectionInfo = (DatabaseConnectionInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToADatabaseEndpoint(endpointNameToResolve));
			dbConnectionInfo = null;
			return false;
		}

		/// <summary>
		/// Ensure that the specified endpoint name resolves to a web service endpoint
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the webservice endpoint to resolve </param>
		/// <param name="webServiceInfo"> Returns the web service info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveToWebServiceEndpoint(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out
			                               WebServiceInfo webServiceInfo)
		{
			if (string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				webServiceInfo = null;
				return false;
			}

			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if (info is WebServiceInfo)
			{
				webServiceInfo = (WebServiceInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToWebService(endpointNameToResolve));
			webServiceInfo = null;
			return false;
		}

		/// <summary>
		/// Ensure that the specified endpoint/connection name resolves to a Mailserver connection endpoint
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the mail server endpoint to resolve </param>
		/// <param name="mailServerInfo"> returns the mail server info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveMailServerEndpointConnection(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out
			                                               MailServerInfo mailServerInfo)
		{
			if (string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				mailServerInfo = null;
				return false;
			}

			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if (info is MailServerInfo)
			{
				mailServerInfo = (MailServerInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToAMailserverEndpoint(endpointNameToResolve));
			mailServerInfo = null;
			return false;
		}

		/// <summary>
		/// ensure that the specified table name resolves to real database table
		/// </summary>
		/// <param name="sqlQuery"> SqlQuery owning the specified source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="tableNameToResolve"> The name of the table to resolve </param>
		/// <param name="tableInfo"> returns the table info </param>
		/// <returns> Information about the table </returns>
		public bool Ensure_ResolveToTableInfo(SqlQueryDef sqlQuery, string sourceAspect, string tableNameToResolve, out
			                                  TableInfo tableInfo)
		{
			if (string.IsNullOrEmpty(tableNameToResolve))
			{
				_engine.RecordAuthoringError(sqlQuery, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				tableInfo = null;
				return false;
			}

			var info = _engine.RuleAppInfo.DataInfos[tableNameToResolve];
			if (info is TableInfo)
			{
				tableInfo = (TableInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(sqlQuery, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToATable(tableNameToResolve));
			tableInfo = null;
			return false;
		}

		/// <summary>
		/// Ensures the specified cache duration is valid
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="cacheDuration"> Duration to validate </param>
		public bool Ensure_ValidCacheDuration(RuleRepositoryDefBase defErrorOwner, string sourceAspect, int cacheDuration)
		{
			// Zero is accepted; only negative durations are rejected.
			if (cacheDuration < 0)
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.InvalidCacheDuration());
				return false;
			}
			return true;
		}

		/// <summary>
		/// Ensure that the specified endpoint name resolves to an xml document endpoint
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the xml document endpoint to resolve </param>
		/// <param name="xmlDocumentInfo"> Returns the xml document info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveToXmlDocument(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out XmlDocumentInfo xmlDocumentInfo)
		{
			if (string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				xmlDocumentInfo = null;
				return false;
			}

			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if (info is XmlDocumentInfo)
			{
				xmlDocumentInfo = (XmlDocumentInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToXmlDocument(endpointNameToResolve));
			xmlDocumentInfo = null;
			return false;
		}

	    /// <summary>
	    /// Ensure that the specified endpoint name resolves to an workflow
	    /// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
	    /// <param name="sourceAspect"> Property in which to record authoring problems </param>
	    /// <param name="workflowInfo"> Returns the workflow info </param>
	    /// <returns> Information about the endpoint </returns>
	    public bool Ensure_ResolveToWorkflowInfo(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out WorkflowInfo workflowInfo)
	    {
	        if (string.IsNullOrEmpty(endpointNameToResolve))
	        {
	            this._engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
	            workflowInfo = null;
	            return false;
	        }
	        var info = this._engine.RuleAppInfo.DataInfos[endpointNameToResolve];
	        if (info is WorkflowInfo)
	        {
	            workflowInfo = (WorkflowInfo) info;
	            return true;
	        }
	        this._engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToWorkflow(endpointNameToResolve));
	        workflowInfo = null;
	        return false;
	    }
		/// <summary>
		/// Ensure that the specified endpoint name resolves to an XPath Query
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the xpath query endpoint to resolve </param>
		/// <param name="xpathQueryInfo"> Returns the Xpath Query Info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveToXPathQueryInfo(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out XPathQueryInfo xpathQueryInfo)
		{

			if(string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				xpathQueryInfo = null;
				return false;
			}
			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if(info is XPathQueryInfo)
			{
				xpathQueryInfo = (XPathQueryInfo) info;
				return true;
			}

			// Unlike the other resolvers, a wrong or missing query name is reported as not found.
			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.XpathQueryNameNotFound(endpointNameToResolve));
			xpathQueryInfo = null;
			return false;
		}
		/// <summary>
		/// Ensure that the specified endpoint name resolves to a Sqlquery
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property in which to record authoring problems </param>
		/// <param name="endpointNameToResolve"> The name of the sqlquery endpoint to resolve </param>
		/// <param name="sqlQueryInfo"> Returns the Sqlquery Info </param>
		/// <returns> Information about the endpoint </returns>
		public bool Ensure_ResolveToSqlQueryInfo(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out SqlQueryInfo sqlQueryInfo)
		{
			if(string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				sqlQueryInfo = null;
				return false;
			}
			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if(info is SqlQueryInfo)
			{
				sqlQueryInfo = (SqlQueryInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToAQuery(endpointNameToResolve));
			sqlQueryInfo = null;
			return false;
		}
		/// <summary>
		/// Ensure That the specified endpoint name resolves to a RestOperation
		/// </summary>
		/// <param name="defErrorOwner"> Definition that owns the source aspect </param>
		/// <param name="sourceAspect"> Property that should be validated </param>
		/// <param name="endpointNameToResolve"> Name of the operation to resolve </param>
		/// <param name="operationInfo"> Returns the  RestOperationInfo </param>
		/// <returns> Information about the operation </returns>
		public bool Ensure_ResolveToRestResource(RuleRepositoryDefBase defErrorOwner, string sourceAspect, string endpointNameToResolve, out RestOperationInfo operationInfo)
		{
			if(string.IsNullOrEmpty(endpointNameToResolve))
			{
				_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.PropertyIsBlank(sourceAspect));
				operationInfo = null;
				return false;
			}

			var info = _engine.RuleAppInfo.DataInfos[endpointNameToResolve];
			if(info is RestOperationInfo)
			{
				operationInfo = (RestOperationInfo) info;
				return true;
			}

			_engine.RecordAuthoringError(defErrorOwner, sourceAspect, AuthoringErrorMessages.Factory.UnableToResolveExpressionToRestOperation(endpointNameToResolve));
			operationInfo = null;
			return false;
		}
	}
}
