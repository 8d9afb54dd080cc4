using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Resources;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Security;
using ADSearchCriteria = IxbeLix.Repository.Service.Data.ADSearchCriteria;
using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository.Client
{
    /// <summary>
    /// Provides full access to the IxbeLix rule catalog and its operations.
    /// </summary>
    public sealed class RuleCatalogController
    {
        [Obfuscation]
        internal const string GenericTimeoutMsg = "Timeout occurred while performing catalog operation. Change the timeout value and try again.";
        
        [Obfuscation]
        internal const string TimeoutMsg = "The catalog service did not respond within the given timeout. Please adjust the timeout setting for the catalog connection and try again. Note that a client timeout does not necessarily indicate that a server side operation did not complete." +
                                      "\r\n\r\nThe rule application is now disconnected from the catalog.";

        private readonly RuleCatalogControllerMode _controllerMode;
        private readonly RuleCatalogConnection _connection;
        [Obfuscation]
        internal const string CheckoutItemFormat = "Check out {0} to perform this operation.";
        [Obfuscation]
        internal const string CheckoutManagedElement = "Check out managed element to perform this operation.";
        [Obfuscation]
        internal const string SchemaCheckedOutElsewhereFormat = "Other User has checked out the schema. Cannot perform this operation.";
        [Obfuscation]
        internal const string DefCheckedOutElsewhereFormat = "Other User has checked out the {0}. Cannot perform this operation.";
        [Obfuscation]
        internal const string SchemaCheckOutAlsoRequiredFormat = "{0} \r\n  - Schema";

        private static void IntegrateEntityRulesets(RuleApplicationDef ruleapp,
                                                    Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection)
        {
            // Every entity is checked against every collected rule set, which is O(entities × rule
            // sets). Names match case-insensitively, so each rule set is attached to the entity
            // whose name equals the one it came from.
            for (int i = 0; i < ruleapp.Entities.Count; i++)
            {
                foreach (KeyValuePair<IContainsRuleElements, RuleRepositoryDefBase> rulesetpair in rulesetCollection)
                {
                    if (rulesetpair.Value is EntityDef)
                    {
                        if (rulesetpair.Key is RuleSetDef)
                        {
                            if (StringCompare.AreEqual(rulesetpair.Value.Name, ruleapp.Entities[i].Name, true))
                            {
                                ((RuleSetDef)rulesetpair.Key).SetParent(null);
                                ruleapp.Entities[i].RuleElements.Add((RuleSetDef)rulesetpair.Key);
                            }
                        }
                        else if (rulesetpair.Key is RuleSetFolderDef)
                        {
                            if (StringCompare.AreEqual(rulesetpair.Value.Name, ruleapp.Entities[i].Name, true))
                            {
                                ((RuleSetFolderDef)rulesetpair.Key).SetParent(null);
                                ruleapp.Entities[i].RuleElements.Add((RuleSetFolderDef)rulesetpair.Key);
                            }
                        }
                    }
                }
            }
        }

        private static void IntegrateContextRulesets(RuleApplicationDef ruleapp,
                                                     Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection)
        {
            for (int i = 0; i < ruleapp.Entities.Count; i++)
            {
                foreach (KeyValuePair<IContainsRuleElements, RuleRepositoryDefBase> rulesetpair in rulesetCollection)
                {
                    if (rulesetpair.Value is FieldDef)
                    {
                        var oldFieldDef = (FieldDef)rulesetpair.Value;
                        if (rulesetpair.Key is RuleSetDef)
                        {
                            var ruleSet = (RuleSetDef)rulesetpair.Key;
                            // Only context rule sets are moved. They are matched by the name of
                            // their current parent field, and the parent must be read before
                            // SetParent clears it.
                            if (ruleSet.IsContextRuleSet)
                            {
                                foreach (
                                    var fieldDef in from fieldDef in ruleapp.Entities[i].GetAllFields()
                                                    where StringCompare.AreEqual(ruleSet.Parent.Name, fieldDef.Name, true)
                                                    select fieldDef)
                                {
                                    // If several fields of one entity share the same name, the
                                    // first add clears the parent, and the next iteration reads a
                                    // null parent.
                                    ruleSet.SetParent(null);
                                    ruleapp.Entities[i].GetField(fieldDef.Name).RuleElements.Add(ruleSet);
                                }
                            }
                        }
                        else if (rulesetpair.Key is RuleSetFolderDef)
                        {
                            foreach (
                                var fieldDef in from fieldDef in ruleapp.Entities[i].GetAllFields()
                                                where StringCompare.AreEqual(oldFieldDef.Name, fieldDef.Name, true)
                                                select fieldDef)
                            {
                                ((RuleSetFolderDef)rulesetpair.Key).SetParent(null);
                                ruleapp.Entities[i].GetField(fieldDef.Name).RuleElements.Add((RuleSetFolderDef)rulesetpair.Key);
                            }
                        }
                    }
                }
            }
        }

        private static void IntegrateEntityDataElements(RuleApplicationDef ruleapp, IEnumerable<RuleRepositoryDefBase> dataElementCollection)
        {
            foreach (RuleRepositoryDefBase item in dataElementCollection)
            {
                if (item is DataElementDef)
                {
                    // Copies keep the source guids, so the integrated elements keep the same
                    // catalog identity as the originals.
                    ruleapp.DataElements.Add(item.CopyWithSameGuids());
                }
                else if (item is EndPointDef)
                {
                    ruleapp.EndPoints.Add(item.CopyWithSameGuids());
                }
            }
        }

        /// <summary>
        /// Picks the collection a shared def is added to, based on the def's type and the context
        /// node. Null means the type/context pair is not supported, and the caller reports it as an
        /// invalid type.
        /// </summary>
        private static RuleRepositoryDefCollection ReturnDefCollection(RuleApplicationDef ruleApp, RuleRepositoryDefBase defBase,
            RuleRepositoryDefBase context, RuleRepositoryDefBase collectionBase)
        {
            if ((defBase is CategoryDef))
            {
                return ruleApp.Categories;
            }
            if ((defBase is UdfLibraryDef))
            {
                return ruleApp.UdfLibraries;
            }
            if ((defBase is DataElementDef))
            {
                if ((context is DataFolderDef))
                {
                    // Inside a data folder the folder is found by the context's name, not its
                    // guid.
                    return ((DataFolderDef)ruleApp.DataElements[context.Name]).DataElements;
                }
                return ruleApp.DataElements;
            }
            if ((defBase is EndPointDef))
            {
                return ruleApp.EndPoints;
            }
            if (defBase is RuleSetDef && context != null && context is EntityDef)
            {
                if (collectionBase != null && collectionBase is RuleSetFolderDef)
                {
                    return ((RuleSetFolderDef) collectionBase).RuleSets;
                }
                return ruleApp.Entities[context.Name].RuleElements;
            }
            if (defBase is RuleSetDef && context != null && context is RuleApplicationDef)
            {
                if (collectionBase != null && collectionBase is RuleSetFolderDef)
                {
                    return ((RuleSetFolderDef) collectionBase).RuleSets;
                }
                return ruleApp.RuleSets;
            }
            if (defBase is RuleSetDef && context != null && context is FieldDef)
            {
                return ((FieldDef)context).RuleElements;
            }
            // Vocabulary is placed in the rule app's rule sets collection whatever the context is,
            // as long as a context is given.
            if (defBase is VocabularyDef && context != null)
            {
                return ruleApp.RuleSets;
            }
            return null;
        }

        /// <summary>
        /// Applies one catalog state to a def and all its descendants, and recomputes each one's
        /// sharing state from the rule-app metadata. Unlike UpdateCatalogStatusRecurse it makes no
        /// server calls and never marks defs as Added.
        /// </summary>
        private static void UpdateCheckedOutDefChildrenStatesRecurse(RuleRepositoryDefBase def, RuleAppInfo appInfo, RuleApplicationDefInfo ruleAppInfo, CatalogState state)
        {
            def.CatalogState = state;
            DefInfo defRevInfo = ruleAppInfo.Defs.FirstOrDefault(serverDef => serverDef.Key.Guid == def.Guid);
            // A def missing from the metadata, or not shareable, gets the None sharing state. The
            // deprecated flag is only ever set here, never cleared.
            if (defRevInfo != null && defRevInfo.IsShareable)
            {
                if (defRevInfo.MasterRuleappGuid != null && defRevInfo.MasterRuleappGuid != Guid.Empty)
                {   
                    if (defRevInfo.MasterRuleappGuid == appInfo.AppGuid )
                    {
                        def.CatalogSharingState = CatalogSharingState.SharedAsMaster;
                    }
                    else
                    {
                        def.CatalogSharingState = CatalogSharingState.SharedByMaster;
                    }
                }
                else 
                {
                    def.CatalogSharingState = CatalogSharingState.Shared;
                }

                if (defRevInfo.IsDeprecated)
                {
                    def.CatalogDefState = CatalogDefState.Deprecated;
                }
            }
            else
            {
                def.CatalogSharingState = CatalogSharingState.None;
            }

            RuleRepositoryDefCollection[] collections = def.GetAllChildCollections();
            for (int j = 0; j < collections.Length; j++)
            {
                for (int k = 0; k < collections[j].Count; k++)
                {
                    UpdateCheckedOutDefChildrenStatesRecurse(collections[j][k], appInfo, ruleAppInfo, state);
                }
            }
        }
        
        /// <summary>
        /// Marks a def and every descendant as Added, overwriting whatever state they had.
        /// </summary>
        private static void SetAddedStateRecursive(RuleRepositoryDefBase def)
        {
            def.CatalogState = CatalogState.Added;
            RuleRepositoryDefCollection[] collections = def.GetAllChildCollections();
            for (int j = 0; j < collections.Length; j++)
            {
                for (int k = 0; k < collections[j].Count; k++)
                {
                    SetAddedStateRecursive(collections[j][k]);
                }
            }
        }

        /// <summary>
        /// A field matches only when name (case-insensitive), data type and field type all agree.
        /// </summary>
        private static bool MatchOnField(EntityDef entityDef, FieldDef currentRuleappField)
        {
            var collection = new List<FieldDef>(entityDef.GetAllFields());
            return collection.Exists(delegate(FieldDef fDef)
                                            {
                                                return
                                                    StringCompare.AreEqual(fDef.Name,
                                                                           currentRuleappField.Name,
                                                                           true)
                                                    && fDef.DataType == currentRuleappField.DataType
                                                    &&
                                                    fDef.FieldDefType == currentRuleappField.FieldDefType;
                                            }
                );
        }

        /// <summary>
        /// Collects each rule set and rule set folder directly under every entity and under each of
        /// its fields at any depth, mapped to the entity or field that owns it. A container
        /// appearing twice would throw on the duplicate dictionary key.
        /// </summary>
        private static Dictionary<IContainsRuleElements, RuleRepositoryDefBase> GetEntityRulesets(RuleApplicationDef ruleapp)
        {
            var rulesetCollection = new Dictionary<IContainsRuleElements, RuleRepositoryDefBase>();
            for (int i = 0; i < ruleapp.Entities.Count; i++)
            {
                if (ruleapp.Entities[i] != null)
                {
                    GetAllRuleSetsRecurse(ruleapp.Entities[i], rulesetCollection);
                }
                if (ruleapp.Entities[i] != null)
                {
                    GetAllRuleSetsForFields(ruleapp.Entities[i], rulesetCollection);
                }
            }
            return rulesetCollection;
        }

        private static void GetAllRuleSetsForFields(IContainsFields fieldContainer,
                                                    Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection)
        {
            foreach (FieldDef item in fieldContainer.Fields)
            {
                GetAllRuleSetsRecurse(item, rulesetCollection);
                // Fields can nest, so the walk recurses through child fields.
                GetAllRuleSetsForFields(item, rulesetCollection);
            }
        }

        private static void GetAllRuleSetsRecurse(IContainsRuleElements ruleElementContainer,
                                                  Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection)
        {
            foreach (RuleElementDef item in ruleElementContainer.RuleElements)
            {
                if (item is RuleSetDef)
                {
                    //ruleElementContainer is either an entityDef or fieldDef
                    if (ruleElementContainer is EntityDef)
                    {
                        rulesetCollection.Add(((RuleSetDef)item), ruleElementContainer as EntityDef);
                    }
                    else if (ruleElementContainer is FieldDef)
                    {
                        rulesetCollection.Add(((RuleSetDef)item), ruleElementContainer as FieldDef);
                    }
                }
                else
                {
                    var ruleSetFolderDef = item as RuleSetFolderDef;
                    if (ruleSetFolderDef != null)
                    {
                        if (ruleElementContainer is EntityDef)
                        {
                            rulesetCollection.Add(ruleSetFolderDef, ruleElementContainer as EntityDef);
                        }
                        else if (ruleElementContainer is FieldDef)
                        {
                            rulesetCollection.Add(ruleSetFolderDef, ruleElementContainer as FieldDef);
                        }
                    }
                }
            }
        }
       

        private static void ThrowMustCheckoutDefInMasterRuleApp(RuleApplicationDef ruleapp, Repository.Service.IxbeLixCatalogException ex)
        {
            // Throws only for this error code, and a schema def gets its own message. If the def
            // is not found locally, an empty name is passed to the format string.
            if (ex.Error == IxbeLixCatalogError.MustCheckoutDefInMasterRuleApp)
            {
                if (ex.Def.DefType == typeof (RuleApplicationSchemaDef))
                {
                    throw new RuleException(ResourceLoader.GetString(ResourceStrings.MustCheckoutSchemaInMasterRuleApp), ex);
                }
                var rulesetDef = ruleapp.LookupItem(ex.Def.Guid);
                if (rulesetDef == null)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.MustCheckoutDefInMasterRuleApp), string.Empty), ex);
                }
                throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.MustCheckoutDefInMasterRuleApp), rulesetDef.Name), ex);
            }
        }

        private static void ThrowDefCheckedOutByOtherUserException(IxbeLixCatalogException ex)
        {
            var exc = ex as DefCheckedOutByOtherUserException;
            if (exc != null)
            {
                throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutByOtherUser), exc.OtherUser), exc);
            }
        }

        private static void ThrowDefCheckedOutInOtherRuleApp(RuleApplicationDef ruleapp, Repository.Service.IxbeLixCatalogException ex)
        {
            if (ex.Error == IxbeLixCatalogError.DefCheckedOutInOtherRuleApp)
            {
                var rulesetDef = ruleapp.LookupItem(ex.Def.Guid);
                if (rulesetDef != null)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), rulesetDef.Name), ex);
                }
                // When the def is not in the local app, its type name is shown instead of its
                // name.
                throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), ex.Def.DefType.Name), ex);
            }
        }

        private static bool IsSchemaActivated(RuleRepositoryDefBase toDef)
        {
	        return (toDef is ISchemaEndPoint) && (toDef as ISchemaEndPoint).SchemaIsActivated;
        }

        /// <summary>
        /// Collects the rule sets held by the given container, descending into nested rule set folders.
        /// </summary>
        private static void GetRuleSetsFromRuleSetFolder(IContainsRuleElements ruleSetFolderDef, IList<RuleSetDef> result)
        {
            var ruleSetRuleElements = ruleSetFolderDef.RuleElements;
            if (ruleSetRuleElements != null)
            {
                foreach (var ruleElement in ruleSetRuleElements)
                {
                    if (ruleElement is RuleSetDef)
                    {
                        result.Add(ruleElement as RuleSetDef);
                    }
                    else
                    {
                        var ruleSetFolder = ruleElement as RuleSetFolderDef;
                        if (ruleSetFolder != null)
                        {
                            GetRuleSetsFromRuleSetFolder(ruleSetFolder, result);
                        }
                    }
                }
            }
        }

        private static RuleRepositoryDefBase GetParentManagedElement(RuleRepositoryDefBase mainRuleAppRef, RuleRepositoryDefBase parentNodeModel)
        {
            RuleRepositoryDefBase parentManagedElement = parentNodeModel;
            // Decisions and decision rules are governed by the rule app container, so the search
            // stops at the app.
            if (parentManagedElement is DecisionDef || (parentManagedElement as RuleElementDef)?.IsDecisionRule == true)
            {
                return parentManagedElement.ThisRuleApp;
            }

            // Climbs past defs that are not catalog managed. It also always climbs past entities,
            // even managed ones, because an entity is never checked out on its own. The && binds
            // tighter than ||, so an entity is skipped even though the null test does not guard
            // it.
            while (parentManagedElement != null && !RuleRepositoryDefBase.IsCatalogManagedDef(parentManagedElement) || parentManagedElement is EntityDef)
            {
                parentManagedElement = parentManagedElement.Parent;
            }
            // When the climb runs off the top of the tree, the main rule app stands in as the
            // managed element.
            return parentManagedElement ?? mainRuleAppRef;
        }

        /// <summary>
        /// The type name must resolve in an assembly that is already loaded, and the type must have
        /// a public parameterless constructor.
        /// </summary>
        private static RuleRepositoryDefBase GetDefType(string fullName)
        {
            return (RuleRepositoryDefBase)Activator.CreateInstance(Type.GetType(fullName));
        }

        private void UpdateCatalogStatusRecurse(RuleRepositoryDefBase def, IDictionary<Guid, DefInfo> checkedOutInfos,
                                                RuleAppInfo appInfo, RuleApplicationDefInfo ruleAppInfo,
                                                ICollection<Guid> schemaGuids, ICollection<Def> refreshedDefs, RuleApplicationDef ruleAppDef)
        {
            // A def is flagged as updated only when all three hold:
            // RevisionsAndGuidOmissionOmitted is zero, the server lists it among the refreshed
            // defs, and it is not currently checked out. Any updated def also flags the whole rule
            // app, so the app-level flag is only ever raised here, never cleared.
            if (def.RevisionsAndGuidOmissionOmitted == 0 && refreshedDefs.Contains(Def.FromDefBase(def)) && !checkedOutInfos.ContainsKey(def.Guid))
            {
                def.CatalogUpdatedState = true;
                ruleAppDef.CatalogUpdatedState = true;
            }
            else
            {
                def.CatalogUpdatedState = false;
            }
            // In CatalogManager mode any checkout counts as CheckedOut regardless of owner. In
            // other modes the owner name is compared case-insensitively with the current user to
            // tell this user's checkouts from other users'.
            if (checkedOutInfos.ContainsKey(def.Guid))
            {
                if (_controllerMode == RuleCatalogControllerMode.CatalogManager)
                {
                    def.CatalogState = CatalogState.CheckedOut;
                }
                else
                {
                    DefInfo defInfo;
                    if (checkedOutInfos.TryGetValue(def.Guid, out defInfo))
                    {
                        if (StringCompare.AreEqual(User.Name, defInfo.CheckedOutTo, true))
                        {
                            def.CatalogState = CatalogState.CheckedOut;
                            def.CatalogCheckedOutTo = defInfo.CheckedOutTo;
                        }
                        else if (defInfo != null) // Make sure "defInfo" was assigned.
                        {
                            def.CatalogState = CatalogState.CheckedOutByOtherUsers;
                            def.CatalogCheckedOutTo = defInfo.CheckedOutTo;
                        }
                    }
                }
                // A checked-out rule set pushes its own state and sharing state onto every
                // descendant and returns early. Its children therefore skip the added, schema and
                // data-element handling further down.
                if (def is RuleSetDef)
                {
                    UpdateCheckedOutDefChildrenStatesRecurse(def, appInfo, ruleAppInfo, def.CatalogState);
                    return;
                }
            }
            else
            {
                //We don't want to set the state to checked in if its added
                if (def.CatalogState == CatalogState.Added)
                {
                    return;
                }
                // Folders carry no catalog state of their own, so they get None instead of
                // CheckedIn.
                def.CatalogState = (def is RuleSetFolderDef) ? CatalogState.None : CatalogState.CheckedIn;
            }
            DefInfo catalogDefInfo =
                ruleAppInfo.Defs.FirstOrDefault(existingDef => existingDef.Key.Guid == def.Guid);
            //Mark the added state before datafolderDef check as it is special case
            if (catalogDefInfo == null && !(def is DataFolderDef) && !def.IsSchemaElement)
            {
                // Only these top-level managed types are looked up on the server. Other unknown
                // defs keep the state set above.
                if (def is RuleSetDef || def is UdfLibraryDef || def is DataElementDef || def is EndPointDef || def is CategoryDef)
                {
                    var results = GetDefInfos(new List<Def> { Def.FromDefBase(def) });
                    if (results != null && results.Count > 0)
                    {
                        catalogDefInfo = results[0];
                    }

                    if (catalogDefInfo == null)
                    {
                        SetAddedStateRecursive(def);
                    }
                }
            }
            
            // Sharing state follows the server metadata. A non-empty master guid equal to this app
            // means SharedAsMaster, a different master means SharedByMaster, and no master means
            // plain Shared. A deprecated flag is applied only to shareable defs.
            if (catalogDefInfo != null && catalogDefInfo.IsShareable)
            {
                if (catalogDefInfo.MasterRuleappGuid!=null && catalogDefInfo.MasterRuleappGuid != Guid.Empty)
                {
                    if (catalogDefInfo.MasterRuleappGuid == appInfo.AppGuid )
                    {
                        def.CatalogSharingState = CatalogSharingState.SharedAsMaster;
                    }  
                    else
                    {
                        def.CatalogSharingState = CatalogSharingState.SharedByMaster;
                    }
                }
                else
                {
                    def.CatalogSharingState = CatalogSharingState.Shared;
                }

                if (catalogDefInfo.IsDeprecated)
                {
                    def.CatalogDefState = CatalogDefState.Deprecated;
                }
            }
            else
            {
                def.CatalogSharingState = CatalogSharingState.None;
            }

            var catalogDataElementDef = def as DataElementDef;
            if (catalogDataElementDef != null)
            {
                // Marks whether this data element or end point belongs to the catalog schema.
                // GetCheckedOutDefsOnClientSide and CanEditPermissions later rely on this flag to
                // route checkout requirements to the schema.
                catalogDataElementDef.IsCatalogSchema = schemaGuids.Contains(catalogDataElementDef.Guid);
                if ((catalogDataElementDef is DataFolderDef))
                {
                    // Data folders and the end points root are containers. Their state is reset to
                    // None after the general rules above have set it.
                    catalogDataElementDef.CatalogState = CatalogState.None;
                }
            }
            else
            {
                var endPointDef = def as EndPointDef;
                if (endPointDef != null)
                {
                    endPointDef.IsCatalogSchema = schemaGuids.Contains(endPointDef.Guid);
                }
                else if (def is EndPointsRootDef)
                {
                    def.CatalogState = CatalogState.None;
                }
            }
            // Recursion continues for every def except a checked-out rule set, which returned
            // earlier after updating its subtree itself.
            GetDefChildren(def, checkedOutInfos, appInfo, ruleAppInfo, schemaGuids, refreshedDefs, ruleAppDef);
        }

        private void GetDefChildren(RuleRepositoryDefBase def, IDictionary<Guid, DefInfo> checkedOutInfos,
                                    RuleAppInfo appInfo, RuleApplicationDefInfo ruleAppInfo,
                                    ICollection<Guid> schemaGuids, ICollection<Def> refreshedDefs, RuleApplicationDef ruleAppDef)
        {
            RuleRepositoryDefCollection[] collections = def.GetAllChildCollections();
            for (int j = 0; j < collections.Length; j++)
            {
                for (int k = 0; k < collections[j].Count; k++)
                {
                    UpdateCatalogStatusRecurse(
                        collections[j][k], checkedOutInfos, appInfo, ruleAppInfo, schemaGuids, refreshedDefs, ruleAppDef);
                }
            }
        }

        [Obfuscation]
        internal event EventHandler<DefReGuidEventArgs> DefGetsNewGuid;

        /// <summary>
        /// Creates a controller instance.
        /// </summary>
        /// <param name="connection">A connection to use.</param>
        public RuleCatalogController(RuleCatalogConnection connection, RuleCatalogControllerMode controllerMode)
        {
            // The controller needs a connection for every call, so a null one is rejected at once.
            if (connection == null)
            {
                throw new RuleException("Connection must not be null");
            }
            _connection = connection;
            _controllerMode = controllerMode;
        }

        /// <summary>
        /// The underlying Rule Catalog connection
        /// </summary>
        public RuleCatalogConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// The current connection timeout.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return _connection.Timeout; }
            set { _connection.Timeout = value; }
        }

        /// <summary>
        /// The current connection user.
        /// </summary>
        public RuleServiceUser User
        {
            get { return _connection.User; }
        }

        /// <summary>
        /// Determine if current connection is using integrated security.
        /// </summary>
        public bool UseIntegratedSecurity
        {
            get { return _connection.UseIntegratedSecurity; }
        }

        /// <summary>
        /// The connection endpoint Uri.
        /// </summary>
        public Uri ServiceUri
        {
            get { return new Uri(_connection.ServiceUri); }
        }

        /// <summary>
        /// Checks out a managed def with a given checkout options.
        /// </summary>
        /// <param name="userSelectedCheckoutOptions"> The selected checkout option.</param>
        /// <param name="ruleapp">The rule application being checked out.</param>
        /// <param name="defToCheckOut">The managed def to check out.</param>
        /// <param name="comments">Comments.</param>
        /// <remarks>The following checkout option user selections produce the following results.
        /// <br />RuleAppContainerAndSchema: Def will be checked out, Ruleapp/Schema container will be checked out.</br>
        /// <br />CompleteRuleApp : Def will be checked out, all the managed defs in ruleapp will be checked out. Ruleapp container will be checked out.</br>
        /// <br />SchemaOnly: Def will be checked out, Ruleapp Schema container will be checked out.</br>
        /// <br />ManagedElementsOnly: Def will be checked out, all the managed defs in ruleapp will be checked out but ruleapp/schema container will not checked out.</br>
        /// <br />RuleAppContainer: Def will be checked out, container will be checked out.</br>
        /// </remarks>
        public void CheckOut(
            RuleAppCheckOutMode userSelectedCheckoutOptions,
            RuleApplicationDef ruleapp,
            RuleRepositoryDefBase defToCheckOut,
            string comments)
        {
            try
            {
                if (defToCheckOut is RuleApplicationDef)
                {
                    switch (userSelectedCheckoutOptions)
                    {
                        case RuleAppCheckOutMode.RuleAppContainerAndSchema:
                            CheckOutRuleAppAndSchema(ruleapp, comments);
                            break;
                        case RuleAppCheckOutMode.CompleteRuleApplication:
                            CheckOutRuleApplication(ruleapp, true, comments);
                            break;
                        case RuleAppCheckOutMode.SchemaOnly:
                            CheckOutRuleAppSchemaOnly(ruleapp, comments);
                            break;
                        case RuleAppCheckOutMode.ManagedElementsOnly:
                            CheckOutAllManagedElementsOnly(ruleapp, comments);
                            break;
                        case RuleAppCheckOutMode.RuleAppContainer:
                            CheckOutRuleApplication(ruleapp, false, comments);
                            break;
                        case RuleAppCheckOutMode.RuleAppContainerAndManagedElements:
                            CheckOutRuleApplication(ruleapp, false, comments);
                            CheckOutAllManagedElementsOnly(ruleapp, comments);
                            break;
                    }
                }
                else
                {
                    CheckOutDef(ruleapp, defToCheckOut, comments);
                }
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks out a collection of defs, optionally including the entire rule application container.
        /// </summary>
        /// <param name="ruleapp">The rule application in which the defs are contained.  Will be checked out separately if defsToCheckOut does not contain it.</param>
        /// <param name="defsToCheckOut">A collection of defs to check out.</param>
        /// <param name="comments">Comments.</param>
        public void CheckOut(
            RuleApplicationDef ruleapp,
            ICollection<RuleRepositoryDefBase> defsToCheckOut,
            string comments)
        {
            try
            {
                // When the rule app itself is in the collection, the other defs are checked out first and the container afterwards.
                var defs = new List<RuleRepositoryDefBase>(defsToCheckOut);
                bool includesRuleApp = defs.Remove(ruleapp);
                CheckOutDefs(ruleapp, defs, comments);
                if (includesRuleApp)
                {
                    CheckOutRuleApplication(ruleapp, false, comments);
                }
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks out a single def.  The rule application container MUST BE CHECKED IN BEFORE calling this method.  
        /// Any other forms of checkout involving a rule application exist as descendants of the base interfaces.
        /// </summary>
        /// <param name="mainRuleApp">The rule application to check out from.</param>
        /// <param name="defToCheckout">The def to check out.</param>
        /// <param name="comments">Comments.</param>
        public void CheckOutDef(RuleApplicationDef mainRuleApp, RuleRepositoryDefBase defToCheckout, string comments)
        {
            try
            {
                _connection.CheckoutDef(mainRuleApp, defToCheckout, comments);
            }
            catch (IxbeLixCatalogException ex)
            {
                // The helpers throw when they recognise the error. Only unrecognised catalog
                // errors fall through to the bare rethrow.
                ThrowDefCheckedOutByOtherUserException(ex);
                ThrowDefCheckedOutInOtherRuleApp(mainRuleApp, ex);
                ThrowMustCheckoutDefInMasterRuleApp(mainRuleApp, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                // A timeout does not prove the server operation failed. The local app is marked
                // disconnected so it is not treated as in sync.
                MarkRuleappDisconnected(mainRuleApp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks out a collection of catalog managed defs.  The rule application container MUST BE CHECKED IN BEFORE calling this method.
        /// Any other forms of checkout involving a rule application exist as descendants of the base interfaces.
        /// </summary>
        /// <param name="ruleAppDef">The rule application instance in which the defs are held</param>
        /// <param name="defs">The collection of catalog managed defs to check out.</param>
        /// <param name="comment">Comments to log.</param>
        /// <exception cref="ArgumentNullException"/>
        public void CheckOutDefs(RuleApplicationDef ruleAppDef,
                                 ICollection<RuleRepositoryDefBase> defs,
                                 string comment)
        {
            if (ruleAppDef == null)
            {
                throw new ArgumentNullException("ruleAppDef");
            }
            if (defs == null)
            {
                throw new ArgumentNullException("defs");
            }
            if (comment == null)
            {
                comment = "";
            }
            CheckOutDefs(ruleAppDef, Def.FromDefList(new List<RuleRepositoryDefBase>(defs)), comment);
        }

        /// <summary>
        /// Check in all checked out items in a rule application (starting with its schema).
        /// </summary>
        /// <param name="ruleapp">The rule application to be checked in.</param>
        /// <param name="comments">Comments.</param>
        /// <exception cref="ArgumentNullException"/> is thrown for a null argument is given.
        public RuleApplicationDef CheckIn(RuleApplicationDef ruleapp, string comments)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            if (comments == null)
            {
                comments = "";
            }
            try
            {
                IDictionary<Guid, Guid> reGuidedElements;
                // The server may give checked-in defs new guids. Each old to new pair is raised as
                // an event so holders of old guids can remap them.
                RuleApplicationDef newApp = _connection.Checkin(ruleapp, comments, out reGuidedElements);
                if (reGuidedElements != null && reGuidedElements.Count > 0 && DefGetsNewGuid != null)
                {
                    foreach (Guid key in reGuidedElements.Keys)
                    {
                        DefGetsNewGuid(this, new DefReGuidEventArgs(key, reGuidedElements[key]));
                    }
                }
                return newApp;
            }
            catch (IxbeLixCatalogException ex)
            {
                ThrowDefCheckedOutByOtherUserException(ex);
                ThrowDefCheckedOutInOtherRuleApp(ruleapp, ex);
                ThrowMustCheckoutDefInMasterRuleApp(ruleapp, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Deletes latest revision from the catalog if the current application instance is revision.
        /// </summary>
        /// <param name="ruleapp">The rule application revision to delete.</param>
        /// <exception cref="ArgumentNullException">Thrown if ruleapp is null.</exception>
        /// <exception cref="RuleException">Thrown if the given rule application instance does not have latest revision or has "IntegratedCatalogManagementMode" flag turned on. </exception>
        public RuleApplicationDef DeleteLatestRuleAppRevision(RuleApplicationDef ruleapp)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            try
            {
                return _connection.DeleteLatestRuleAppRevision(ruleapp);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Deletes a user's RuleApp workspace.
        /// </summary>
        /// <param name="ruleAppInfo">The RuleApp from whose catalog a workspace is to be deleted.</param>
        /// <param name="user">The user whose workspace is to be deleted.</param>
        public void DeleteWorkspace(RuleAppInfo ruleAppInfo, RuleServiceUser user)
        {
            if (ruleAppInfo == null)
            {
                throw new ArgumentNullException("ruleAppInfo");
            }

            if (user == null)
            {
                throw new ArgumentNullException("user");
            }

            try
            {
                _connection.DeleteWorkspaceRevision(ruleAppInfo.AppGuid, user.Id.ToInt32());
            }
            catch (TimeoutException te)
            {
                throw new RuleException(TimeoutMsg, te);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

       /// <summary>
        /// Deletes a rule application revision from the catalog.
        /// </summary>
        /// <exception cref="ArgumentNullException"> thrown for null app guid.</exception>
        /// <remarks>if app guid represents no existing rule app in the catalog nothing will be done.</remarks>
        public RuleApplicationDef DeleteLatestRuleAppRevision(Guid appGuid, int publicRevision)
        {
            // An empty guid is rejected before any server call.
            if (appGuid == Guid.Empty)
            {
                throw new ArgumentNullException("appGuid");
            }
            RuleApplicationDef connectedApp = null;
            try
            {
                return _connection.DeleteLatestRuleAppRevision(appGuid);
            }
            catch (TimeoutException args)
            {
                if (connectedApp != null)
                {
                    MarkRuleappDisconnected(connectedApp);
                }
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Deletes all revisions of the given rule application.
        /// </summary>
        /// <param name="ruleapp">The rule application to have deleted.</param>
        /// <exception cref="ArgumentNullException">Thrown if the given rule application is null. </exception>
        public void DeleteAllRuleAppRevisions(RuleApplicationDef ruleapp)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            try
            {
                _connection.DeleteAllRuleAppRevisions(ruleapp);
                MarkRuleappDisconnected(ruleapp);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks if the current user has the given permission on the given def.
        /// </summary>
        /// <param name="permissionToCheck">The rule user specific permission required for taking any action.</param>
        /// <param name="def">The def the permission applies to.</param>
        /// <returns>True, if the current user has the permission on the def.</returns>
        /// <exception cref="RuleException">Thrown if an error occurs when connecting to catalog.</exception>
        public bool HasPermission(RuleUserRolePermissions permissionToCheck, RuleRepositoryDefBase def)
        {
            try
            {
                return _connection.HasPermission(permissionToCheck, def);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// checks if the current user has passed permission.
        /// </summary>
        ///<param name="permissionToCheck">The rule user specific permission required for taking any action.</param>
        /// <returns>True, if the current user has rights to take action based upon rule user role permission.</returns>
        /// <exception cref="RuleException">Thrown if an error occurs when connecting to catalog or retrieving rule applications.</exception>
        /// <remarks>Only checks if the current user has passed permission, not what entity he has the permission on.</remarks>
        public bool HasPermission(RuleUserRolePermissions permissionToCheck)
        {
            try
            {
                return _connection.HasPermission(permissionToCheck);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sets/Unsets the schema of the given rule application instance as shared.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to share/unshare.</param>
        /// <param name="isShareable">Pass true to share, false to unshare.</param>
        /// <exception cref="RuleException">Thrown if the schema cannot be shared.</exception>
        public void SetShareableFlagForSchema(RuleApplicationDef ruleAppDef, bool isShareable)
        {
            try
            {
                // Dependencies are flagged one server call at a time before the schema itself. If
                // a call fails partway, the dependencies already processed keep their new server
                // and local state.
                foreach (var def in RuleCatalogConnection.GetSchemaDependencies(ruleAppDef))
                {
                    _connection.SetShareableFlagForDef(def.Guid, isShareable);
                    def.CatalogSharingState = isShareable ? CatalogSharingState.SharedAsSchema : CatalogSharingState.None;
                }
                _connection.SetShareableFlagForDef(ruleAppDef.SchemaGuid, isShareable);
                ruleAppDef.SchemaCatalogSharingState = isShareable ? CatalogSharingState.Shared : CatalogSharingState.None;
            }
            catch (IxbeLixCatalogException ex)
            {
                // Only the not-shareable error is translated, and the original exception is not
                // kept as the inner exception.
                if (ex.Error == IxbeLixCatalogError.DefIsNotShareable)
                {
                    throw new RuleException(ResourceLoader.GetString(ResourceStrings.Schema_Is_Not_Shareable));
                }
                throw;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Unshares the rule app source of current shared def. Checks out new def from recent rule app and checks in after unshare
        /// </summary>
        /// <param name="ruleapp">The rule application instance to be used to setup current instance checkout and checking in</param>
        /// <param name="def">The rule app source def to be unshared</param>
        /// <returns>Rule Application instance after operation</returns>
        public RuleApplicationDef UnshareDef(RuleApplicationDef ruleapp, RuleRepositoryDefBase def)
        {
            try
            {
                if (def is RuleApplicationDef)
                {
                    _connection.UnshareDef(ruleapp, Def.FromRuleAppSchema(ruleapp));
                }
                else
                {
                    _connection.UnshareDef(ruleapp, Def.FromDefBase(def));
                }
                // After the unshare the app is checked in with an empty comment, and the
                // checked-in instance is returned. Callers should use that instance from then on.
                return CheckIn(ruleapp, string.Empty);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (IxbeLixCatalogException ex)
            {
                if (ex.Error == IxbeLixCatalogError.DefCheckedOutByOtherUser)
                {
                    throw new RuleException(ResourceLoader.GetString(ResourceStrings.DefAlreadyCheckedOut));
                }
                throw;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Determine if given defs are shared between rule applications and setting up db table to indicate this.
        /// </summary>
        /// <param name="defToShare">The def to share/unshare.</param>
        /// <param name="isShareable">True if want to share.</param>
        /// <remarks>DefShare and DefUnshare types are what's logged to the catalog upon operation.</remarks>
        public void SetShareableFlagForDef(RuleRepositoryDefBase defToShare, bool isShareable)
        {
            try
            {
                _connection.SetShareableFlagForDef(defToShare, isShareable);
            }
            catch (IxbeLixCatalogException ex)
            {
                if (ex.Error == IxbeLixCatalogError.DefCheckedOutByOtherUser)
                {
                    throw new RuleException(ResourceLoader.GetString(ResourceStrings.DefAlreadyCheckedOut));
                }
                throw;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Assigns or removes the given rule application as master rule app of a shared def.
        /// </summary>
        /// <param name="ruleApplicationDef">The current ruleappdef instance being worked upon.</param>
        /// <param name="defToBind">The managed def in the rule app.</param>
        /// <param name="assign">True if want to MasterRuleApp, false otherwise.</param>
        public void SetMasterRuleAppForDef(RuleApplicationDef ruleApplicationDef, RuleRepositoryDefBase defToBind, bool assign)
        {
            try
            {
                var operationInSchema = false;
                // A rule app stands for its schema here. Its schema sharing state is checked and
                // changed, and the server call uses the schema guid.
                if (defToBind is RuleApplicationDef)
                {
                    if (((RuleApplicationDef)defToBind).SchemaCatalogSharingState == CatalogSharingState.None)
                    {
                        throw new RuleException("MasterRuleApp setting may only be applied to shared elements"); 
                    }
                    operationInSchema = true;
                }
                else
                {
                    if (defToBind.CatalogSharingState == CatalogSharingState.None)
                    {
                        throw new RuleException("MasterRuleApp setting may only be applied to shared elements");
                    }
                }
                if (assign)
                {
                    if (operationInSchema)
                    {
                        _connection.SetMasterRuleAppForDef(((RuleApplicationDef)defToBind).SchemaGuid, ruleApplicationDef.Guid);
                        ((RuleApplicationDef)defToBind).SchemaCatalogSharingState = CatalogSharingState.SharedAsMaster;
                    }
                    else
                    {
                        _connection.SetMasterRuleAppForDef(defToBind, ruleApplicationDef.Guid);
                        defToBind.CatalogSharingState = CatalogSharingState.SharedAsMaster;
                    }
                }
                else
                {
                    if (operationInSchema)
                    {
                        // An empty guid removes the master assignment, and the local state returns
                        // to plain Shared.
                        _connection.SetMasterRuleAppForDef(((RuleApplicationDef)defToBind).SchemaGuid, Guid.Empty);
                        ((RuleApplicationDef)defToBind).SchemaCatalogSharingState = CatalogSharingState.Shared;
                    }
                    else
                    {
                        _connection.SetMasterRuleAppForDef(defToBind, Guid.Empty);
                        defToBind.CatalogSharingState = CatalogSharingState.Shared;
                    }
                }
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Get a list of out of date Defs in a given RuleApp and their current versions in the catalog.
        /// </summary>
        /// <param name="ruleApplicationDef">a RuleApp</param>
        public StaleDefInfo GetStaleDefsForRuleApp(RuleApplicationDef ruleApplicationDef)
        {
            try
            {
                return _connection.GetStaleDefsForRuleApp(ruleApplicationDef);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleApplicationDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Updates the stale Defs in a given RuleApp and returns a Refreshed RuleApp. 
        /// </summary>
        /// <param name="ruleAppDef">a stale RuleApp which will be refreshed</param>
        /// <param name="updates">new Def versions which will be applied to the RuleApp.  Null indicates an update to all of their latest revisions.</param>
        public RuleApplicationDef UpdateStaleDefIxbeLixApp(RuleApplicationDef ruleAppDef, List<Def> updates)
        {
            try
            {
                return _connection.UpdateStaleDefsIxbeLixApp(ruleAppDef, updates);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Updates the stale Defs in a given RuleApp and returns a Refreshed RuleApp. 
        /// </summary>
        /// <param name="ruleAppDef">a stale RuleApp which will be refreshed</param>
        public RuleApplicationDef UpdateStaleDefIxbeLixApp(RuleApplicationDef ruleAppDef)
        {
            try
            {
                return _connection.UpdateStaleDefsIxbeLixApp(ruleAppDef);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Get a list of summary rule applications from the catalog.
        /// </summary>
        public List<RuleAppInfo> GetRuleAppsFromCatalog()
        {
            try
            {
                return new List<RuleAppInfo>(_connection.GetRuleAppSummary(true));
            }
            catch (TimeoutException args)
            {
                throw new RuleException(GenericTimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Get a list of checkout info instances from the catalog for a given rule application  including that from all users.
        /// </summary>
        /// <param name="ruleApp">The rule application related to list of checkouts.</param>
        /// <returns>List of checkout instances with checkout date and time.</returns>
        public List<CheckoutInfo> GetAllCurrentCheckOuts(RuleApplicationDef ruleApp)
        {
            try
            {
                return new List<CheckoutInfo>(_connection.GetCheckoutSets(ruleApp));
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Get the latest revision of a rule application from the catalog.
        /// </summary>
        /// <param name="ruleappGuid">Rule app Guid.</param>
        public RuleApplicationDef GetLatestRuleAppRevision(Guid ruleappGuid)
        {
            try
            {
                return _connection.GetLatestRuleAppRevision(ruleappGuid);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Get the latest revision of a rule application from the catalog.
        /// </summary>
        /// <param name="ruleAppName">Name of the rule app.</param>
        public RuleApplicationDef GetLatestRuleAppRevision(string ruleAppName)
        {
            try
            {
                return _connection.GetLatestRuleAppRevision(ruleAppName);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }
		
		 /// <summary>
        /// Gets the list of all labels saved in catalog.
        /// </summary>
        /// <returns>List of all labels in catalog.</returns>
        public List<LabelInfo> GetAllLabels()
        {
            try
            {
                ResultMap<LabelInfo, DefInfo> results = _connection.GetAllLabels();
                var resultSetData = new List<LabelInfo>();
                resultSetData.AddRange(results.Keys);
                return resultSetData;
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }


        /// <summary>
        /// Applies label to the latest checked in revision of the given rule app.
        /// </summary>
        /// <param name="ruleapp">Rule app to apply label to.  Must be current.</param>
        /// <param name="label">Label to apply.</param>
        public void ApplyLabel(RuleApplicationDef ruleapp, string label)
        {
            if (ruleapp == null)
            {
                throw new ArgumentNullException("ruleapp");
            }
            try
            {
                _connection.ApplyLabel(ruleapp, label);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a given label from a given def
        /// </summary>
        /// <param name="ruleAppGuid">The id of the def to have the label removed from.</param>
        /// <param name="label">The label to be removed.</param>
        public void RemoveLabel(Guid ruleAppGuid, string label)
        {
            if (ruleAppGuid == Guid.Empty)
            {
                throw new ArgumentNullException("ruleAppGuid");
            }
            // Null, empty and whitespace labels are all rejected.
            if (string.IsNullOrWhiteSpace(label))
            {
                throw new ArgumentNullException("label");
            }
            try
            {
                _connection.RemoveLabel(ruleAppGuid, label);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a label from the rule app by the primary key of each.
        /// </summary>
        /// <param name="ruleAppGuid">Guid of the rule application.</param> 
        /// <param name="revision">Revision of the rule application.</param> 
        /// <param name="label">Label to remove from the rule app.</param>
        /// <exception cref="ArgumentNullException">Thrown if label is null or empty, or if rule app guid is null.</exception>
        /// <exception cref="RuleException">Thrown if other user has rule app checked out or not found.</exception>
        public void RemoveLabel(Guid ruleAppGuid, int revision, string label)
        {
            if (ruleAppGuid == Guid.Empty)
            {
                throw new ArgumentNullException("ruleAppGuid");
            }
            // Revisions start at 1.
            if (revision < 1)
            {
                throw new ArgumentOutOfRangeException("revision");
            }
            if (string.IsNullOrWhiteSpace(label))
            {
                throw new ArgumentNullException("label");
            }
            try
            {
                _connection.RemoveLabel(ruleAppGuid, revision, label);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Creates a new label.  Once created it can be applied to labels, removed, renamed and applied to other defs.
        /// </summary>
        /// <param name="label">The new label name.</param>
        /// <param name="comment">The new label comment</param>
        public void CreateLabel(string label, string comment)
        {
            try
            {
                _connection.CreateLabel(label, comment);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sets the name of the label from old name to new name.
        /// </summary>
        /// <param name="oldLabel">The current name of the label.</param>
        /// <param name="newLabel">The new name to set label to.</param>
        public void RenameLabel(string oldLabel, string newLabel)
        {
            try
            {
                _connection.RenameLabel(oldLabel, newLabel);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieves a list of the labels applied to the given def item.  
        /// </summary>
        /// <param name="ruleappGuid">The guid of the def to retrieve label information about.</param>
        /// <returns>A list of label summary item wrappers, each containing the applied labels to the given def.</returns>
        public List<MetaInfo<LabelInfo, int>> GetLabelInformationForDefByGuid(Guid ruleappGuid)
        {
            try
            {
                ResultMap<Def, LabelInfo> results = _connection.GetLabelsForDef(ruleappGuid);
                var defs = new List<Def>(results.Keys);
                IEnumerable<DefInfo> defInfos = _connection.GetDefInfos(defs);
                var resultSetData = new List<MetaInfo<LabelInfo, int>>();
                foreach (DefInfo matchingDef in defInfos)
                {
                    foreach (
                        LabelInfo label in results[matchingDef.Key])
                    {
                        resultSetData.Add(new MetaInfo<LabelInfo, int>(label, matchingDef.PublicRevision));
                    }
                }
                //Sorting based on Date
                resultSetData.Sort(delegate(MetaInfo<LabelInfo, int> p1, MetaInfo<LabelInfo, int> p2) { return p2.Value.Date.CompareTo(p1.Value.Date); });
                return resultSetData;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieves a list of the labels applied to the given def item.  
        /// </summary>
        /// <param name="ruleappGuid">The guid of the def to retrieve label information about.</param>
        /// <param name="revisionNumber">the revisionnumber of the ruleapp.</param>
        /// <returns>A list of label summary item wrappers, each containing the applied labels to the given def.</returns>
        public List<MetaInfo<LabelInfo, int>> GetLabelInformationForDefByGuidAndRevision(Guid ruleappGuid, int revisionNumber)
        {
            try
            {
                List<MetaInfo<LabelInfo, int>> results = GetLabelInformationForDefByGuid(ruleappGuid);
                if (results == null || results.Count == 0)
                {
                    return null;
                }
                // Revisions come from the def infos matched to each label's def, so one label
                // applied to several defs appears once per def.
                results = results.FindAll(p1 => p1.MetaData == revisionNumber);

                results.Sort(delegate(MetaInfo<LabelInfo, int> p1, MetaInfo<LabelInfo, int> p2)
                                    {
                                        return p2.Value.Date.CompareTo(p1.Value.Date);
                                    });
                return results;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets info for the last label created/applied
        /// </summary>
        public LabelInfo GetLastCreatedLabelInfo(Guid defGuid)
        {
            try
            {
                ResultMap<Def, LabelInfo> results = _connection.GetLabelsForDef(defGuid);

                if (results == null)
                {
                    return null;
                }
                if (results.Count == 0)
                {
                    return null;
                }
                var list = new List<LabelInfo>();
                //Sorting based on Date
                foreach (IEnumerable<LabelInfo> metInfos in results.Values)
                {
                    list.AddRange(metInfos);
                }
                // Newest label first, so element 0 is the latest across all defs. The empty checks
                // above keep the index valid.
                list.Sort(delegate(LabelInfo p1, LabelInfo p2)
                          { return p2.Date.CompareTo(p1.Date); });

                //Return the LabelInfo
                return list[0];
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Creates a new rule application from the elements contained in a local (not from the catalog) rule app.
        /// </summary>
        /// <param name="ruleapp">The rule application to create in the catalog.</param>
        /// <param name="description">Description for log of catalog activity.</param>
        /// <param name="shareExistingDefs">Whether or not to identify and share the other existing managed defs when creating the rule application.</param>
        /// <returns>The newly created rule application instance.  Use this from now on when invoking actions on the rule application.</returns>
        public RuleApplicationDef CreateRuleApplication(RuleApplicationDef ruleapp, string description, DefSharingBehavior shareExistingDefs)
        {
            try
            {
                return _connection.CreateRuleApplication(ruleapp, description, shareExistingDefs);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a complete list of the rule applications in the catalog and who's checked out.  This is used for checkout/checkin or downloading a copy to the local client disk.
        /// </summary>
        /// <param name="includeCheckoutsForAllUsers">  
        /// <br >This is an important operational flag.  When false, this retrieves all the rule apps that are in the catalog and if there are checkouts for the rule app, retrieves only the checkouts for which this user's identity is indicated as having those checkouts.  
        /// In other words, other users' checkouts do not appear.</br>
        /// <br>When true, this retrieves all the rule apps that are in the catalog and retrieves all all the checkouts for a rule app for any user.  
        /// In this way, the client can decern whether or not checkouts are currently outstanding on the rule application.  
        /// Whether or not others' have checkouts on the rule app, whether or not this user has checkouts.
        /// This mode is informational and read-only and can not be used to initiate checkins by this user because other users' checkouts will be included for the rule app.
        /// </br></param>
        public List<RuleAppInfo> GetRuleAppSummary(bool includeCheckoutsForAllUsers)
        {
            try
            {
                return new List<RuleAppInfo>(_connection.GetRuleAppSummary(includeCheckoutsForAllUsers));
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieve the topmost container (rule application) for a given rule app
        /// </summary>
        /// <param name="ruleAppGuid">Rule app Guid</param>
        /// <param name="includeCheckouts">Whether to include current checkout state.</param>
        public RuleApplicationDef GetRuleAppFromCatalogByGuid(Guid ruleAppGuid, bool includeCheckouts)
        {
            // Returns null when the guid is not in the catalog summary. The includeCheckouts
            // argument is not used.
            if (GetRuleAppInfoByGuid(ruleAppGuid) == null)
            {
                return null;
            }
            return GetLatestRuleAppRevision(ruleAppGuid);
        }

        public RuleAppInfo GetRuleAppInfoByGuid(Guid ruleAppGuid)
        {
            var availableRuleApps = GetRuleAppsFromCatalog();
            RuleAppInfo ruleAppInfo = null;
            if (availableRuleApps.Count > 0)
            {
                // Only the first app with a matching guid is returned. An empty catalog gives
                // null.
                ruleAppInfo = availableRuleApps.Find(delegate(RuleAppInfo ruleApp) { return ruleApp.AppGuid == ruleAppGuid; });
            }
            return ruleAppInfo;
        }

        public RuleAppInfo GetRuleAppInfoByRuleAppName(string ruleAppName)
        {
            var availableRuleApps = GetRuleAppsFromCatalog();
            RuleAppInfo ruleAppInfo = null;
            if (availableRuleApps.Count > 0)
            {
                // Names are compared exactly and are case-sensitive.
                ruleAppInfo = availableRuleApps.Find(delegate(RuleAppInfo ruleApp) { return ruleApp.Name == ruleAppName; });
            }
            return ruleAppInfo;
        }

        /// <summary>
        /// Gets a complete list of the defs from the catalog that are shareable, not from the current main rule app, and of the type speicfied.  This is used 
        /// in a Share action to allow a user to selected shared elements that she wants included in the current rule app.
        /// </summary>
        /// <param name="defType">The type of the defs to retrieve.</param>
        /// <param name="mainRuleapp">The current main rule app, which is working copy that will be checked in if the shared def is selected.  The user selects defs to share
        /// from other rule applications.  This list will not include elements in the current rule app though.</param>
        public List<MetaInfo<DefInfo, string>> GetShareableDefsByDefType(Type defType, RuleApplicationDef mainRuleapp)
        {
            try
            {
                var results = _connection.GetAllShareableDefs();
                if (results == null)
                {
                    return null;
                }
                var resultSetData = new List<MetaInfo<DefInfo, string>>();
                foreach (DefInfo info in results.Keys)
                {
                    if (info.Key.DefType.Equals(defType) || info.Key.DefType.IsSubclassOf(defType))
                    {
                        var matchingDefRevisions = new List<DefInfo>(results[info]);
                        if (matchingDefRevisions.Count == 0)
                        {
                            resultSetData.Add(new MetaInfo<DefInfo, string>(info, "<Unknown>"));
                        }
                        else if (matchingDefRevisions.Count >= 1)
                        {
                            bool alreadyExists = false;
                            foreach (DefInfo iDefInfo in matchingDefRevisions)
                            {
                                // Revisions are skipped unless they belong to this app's guid and
                                // are the latest, so only a def already present in the current app
                                // is excluded.
                                if (iDefInfo.Key.Guid != mainRuleapp.Guid || !iDefInfo.IsLatest)
                                {
                                    continue;
                                }
                                if (info.Key.DefType.Equals(typeof(RuleApplicationSchemaDef)))
                                {
                                    if (mainRuleapp.SchemaGuid != info.Key.Guid)
                                    {
                                        continue;
                                    }
                                    alreadyExists = true;
                                    break;
                                }
                                if (mainRuleapp.LookupItem(info.Key.Guid) != null)
                                {
                                    alreadyExists = true;
                                    break;
                                }
                            }
                            if (!alreadyExists)
                            {
                                // The last listed revision supplies the display name. When it is
                                // not the latest, a dash is shown in place of the name.
                                if (!matchingDefRevisions[matchingDefRevisions.Count - 1].IsLatest)
                                {
                                    // The current def is not a live def.  This is bad.  So indicate a problem
                                    resultSetData.Add(new MetaInfo<DefInfo, string>(info, "--"));
                                }
                                else
                                {
                                    resultSetData.Add(new MetaInfo<DefInfo, string>(info, matchingDefRevisions[matchingDefRevisions.Count - 1].Name));
                                }
                            }
                        }
                    }
                }
                if (resultSetData.Count == 0)
                {
                    return resultSetData;
                }
                // Sorted by the def info's name using the default culture-sensitive string
                // comparer.
                resultSetData.Sort(
                    delegate(MetaInfo<DefInfo, string> info, MetaInfo<DefInfo, string> info1) { return Comparer<string>.Default.Compare(info.Value.Name, info1.Value.Name); });
                return resultSetData;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleRepositoryDefBase GetSpecificDefRevision(Guid defGuid, int publicRevision)
        {
            try
            {
                return _connection.GetSpecificDefRevision(defGuid, publicRevision);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleApplicationDef ShareDefFromAnotherRuleApp(List<DefInfo> sharedDefInfos, RuleApplicationDef ruleApp, RuleRepositoryDefBase context, RuleRepositoryDefBase collectionBase)
        {
            RuleRepositoryDefCollection collection = null;
            RuleRepositoryDefBase defToShareNext = null;
            try
            {
                foreach (var sharedDefInfoToProcess in sharedDefInfos)
                {
                    // Creates an empty instance of the shared def's type only to work out the
                    // target collection. The real def is fetched afterwards by guid and revision.
                    var nextdef = GetDefType(sharedDefInfoToProcess.Key.DefType.FullName);
                    collection = ReturnDefCollection(ruleApp, nextdef, context, collectionBase);
                    if (collection == null)
                    {
                        throw new RuleException(string.Format("Cannot share {0}. Internal error has occurred. The selected def is not a valid type. ", sharedDefInfoToProcess.Name));
                    }
                    defToShareNext = GetSpecificDefRevision(sharedDefInfoToProcess.Key.Guid, sharedDefInfoToProcess.PublicRevision);
                    defToShareNext.CatalogSharingState = CatalogSharingState.Shared;
                    // Defs are added one by one. On failure only the def added in the last
                    // iteration is removed, so defs shared in earlier iterations stay in the app.
                    collection.Add(defToShareNext);
                }
                return ruleApp;
            }
            catch (TimeoutException args)
            {
                if (defToShareNext != null && collection != null)
                {
                    collection.Remove(defToShareNext);
                }
                MarkRuleappDisconnected(ruleApp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RepositoryServiceException)
            {
                if (defToShareNext != null && collection != null)
                {
                    collection.Remove(defToShareNext);
                }
                throw;
            }
            catch (RuleException)
            {
                if (defToShareNext != null && collection != null)
                {
                    collection.Remove(defToShareNext);
                }
                throw;
            }
            catch (Exception ex)
            {
                if (defToShareNext != null && collection != null)
                {
                    collection.Remove(defToShareNext);
                }
                // A duplicate name gets its own message. Every other failure is wrapped with the
                // generic catalog message.
                if ((ex is IxbeLixCatalogException) && (((IxbeLixCatalogException)ex).Error == IxbeLixCatalogError.DefNameIsNotUnique))
                {
                    throw new RuleException(CatalogOutputMessages.CannotShareSameNameDef, ex);
                }
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks in/updates the rule app container in the catalog, only.  Does not check in child defs.  Replaces the entire app in the catalog with the indicated instance.
        /// </summary>
        /// <param name="targetRuleAppGuid">Rule app guid to overwrite with the given new rule app.</param>
        /// <param name="newRuleApp">The rule app to overwrite with.</param>
        /// <param name="checkin">Whether or not to check in after overwrite.</param>
        /// <param name="comment">Comment to log including the overwrite time.</param>
        public RuleApplicationDef OverwriteRuleApplication(Guid targetRuleAppGuid, RuleApplicationDef newRuleApp, bool checkin, string comment)
        {
            try
            {
                return _connection.OverwriteRuleApplication(targetRuleAppGuid, newRuleApp, checkin, comment);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(newRuleApp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieves the checkin history for the given def.
        /// </summary>
        /// <param name="defGuid">The guid of the def to retrieve check-in data for.</param>
        public List<CheckInHistory> GetCheckinHistoryForDef(Guid defGuid)
        {
            try
            {
                IDictionary<int, CheckinInfo> checkinHistory = _connection.GetCheckinHistoryForDef(defGuid);
                var history = new List<CheckInHistory>();
                foreach (var checkinInfo in checkinHistory)
                {
                    var row = new CheckInHistory { RuleappGuid = defGuid, Revision = checkinInfo.Key, Comment = checkinInfo.Value.Comment, DateModified = checkinInfo.Value.Date, Username = checkinInfo.Value.Username };
                    history.Add(row);
                }
                return history;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public List<CheckInHistory> GetDisplayCheckinHistoryForRuleapp(Guid defGuid)
        {
            try
            {
                IDictionary<int, CheckinInfo> checkinHistory = _connection.GetCheckinHistoryForDef(defGuid);
                var history = new List<CheckInHistory>();
                foreach (var checkinInfo in checkinHistory)
                {
                    var row = new CheckInHistory { RuleappGuid = defGuid, Revision = checkinInfo.Key, Comment = checkinInfo.Value.Comment, DateModified = checkinInfo.Value.Date, Username = checkinInfo.Value.Username };
                    history.Add(row);
                }
                // Sorted by date ascending when both dates exist, otherwise by revision. Mixing
                // rows with and without dates can give an inconsistent order.
                history.Sort(delegate(CheckInHistory info, CheckInHistory info1)
                             {
                                    if (info.DateModified != null && info1.DateModified != null)
                                    {
		                                 return Comparer<DateTime>.Default.Compare((DateTime)info.DateModified, (DateTime)info1.DateModified);
                                    }
                                    return info.Revision.CompareTo(info1.Revision);
                             });
                return history;
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a sorted list of checkin history.
        /// </summary>
        /// <param name="mainRuleapp">The rule being worked upon.</param>
        /// <param name="defGuid">The def selected in the UI.</param>
        public List<CheckInHistory> GetDisplayCheckinHistoryForDef(RuleApplicationDef mainRuleapp, Guid defGuid)
        {
            try
            {
                IDictionary<int, CheckinInfo> checkinHistory = _connection.GetCheckinHistoryForDef(defGuid);
                var history = new List<CheckInHistory>();
                foreach (var checkinInfo in checkinHistory)
                {
                    var row = new CheckInHistory { RuleappGuid = defGuid, Revision = checkinInfo.Key, Comment = checkinInfo.Value.Comment, DateModified = checkinInfo.Value.Date, Username = checkinInfo.Value.Username };
                    history.Add(row);
                }
                history.Sort(delegate(CheckInHistory info, CheckInHistory info1)
                             {
                                 if (info.DateModified != null && info1.DateModified != null)
                                 {
                                     var dateToReturn = (DateTime) info.DateModified;
                                     return dateToReturn.CompareTo(info1.DateModified.Value);
                                 }
                                 return info.Revision.CompareTo(info1.Revision);
                             });
                return history;
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public List<CheckInHistory> GetDisplayCheckinHistoryForRuleappSchema(Guid mainRuleappGuid)
        {
            try
            {
                var schemaGuid = _connection.GetSchemaGuidForLatestRuleAppRevision(mainRuleappGuid);
                IDictionary<int, CheckinInfo> checkinHistory = _connection.GetCheckinHistoryForDef(schemaGuid);
                var history = new List<CheckInHistory>();
                foreach (var checkinInfo in checkinHistory)
                {
                    var row = new CheckInHistory { RuleappGuid = mainRuleappGuid, Revision = checkinInfo.Key, Comment = checkinInfo.Value.Comment, DateModified = checkinInfo.Value.Date, Username = checkinInfo.Value.Username };
                    history.Add(row);
                }
                history.Sort(delegate(CheckInHistory info, CheckInHistory info1)
                             {
                                 if (info.DateModified != null && info1.DateModified != null)
                                 {
                                     var dateToReturn = (DateTime) info.DateModified;
                                     return dateToReturn.CompareTo(info1.DateModified.Value);
                                 }
                                 return info.Revision.CompareTo(info1.Revision);
                             });
                return history;
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a rule application by rule application guid and public revision number.
        /// </summary>
        public RuleApplicationDef GetSpecificRuleAppRevision(Guid ruleappGuid, int publicRevision)
        {
            try
            {
                return _connection.GetSpecificRuleAppRevision(ruleappGuid, publicRevision);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets the RoleInstance with the given Name from the catalog.
        /// </summary>
        /// <param name="name">Name of role.</param>
        public RuleUserRole GetRoleByName(string name)
        {
            try
            {
                return _connection.GetRoleByName(name);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        ///  Removes a RoleInstance from the catalog.
        /// </summary>
        /// <param name="role">The role to remove.</param>
        public void RemoveRole(RuleUserRole role)
        {
            try
            {
                _connection.RemoveRole(role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets all the role instances from the catalog.
        /// </summary>
        public RuleUserRole[] GetRoles()
        {
            try
            {
                return _connection.GetRoles();
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Updates the given RoleInstance to the catalog, but not the permissions.
        /// </summary>
        /// <param name="ruleUserRole">The role instance to update.</param>
        public void UpdateRole(RuleUserRole ruleUserRole)
        {
            try
            {
                _connection.UpdateRole(ruleUserRole);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a list of all permisions from the catalog, given a role.
        /// </summary>
        public RuleUserRolePermissions[] GetPermissionsForRole(RuleUserRole ruleUserRole)
        {
            try
            {
                return _connection.GetPermissionsForRole(ruleUserRole);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a list of all permisions from the catalog.
        /// </summary>
        public RuleUserRolePermissions[] GetPermissions()
        {
            try
            {
                return _connection.GetPermissions();
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }
        /// <summary>
        /// Adds a list of permissions to the RoleInstance in the catalog.
        /// </summary>
        /// <param name="ruleUserRolePermissions">The array of permissions to add to the role.</param>
        /// <param name="role">The role to add the permission list to.</param>
        public void AddPermissionsToRole(RuleUserRolePermissions[] ruleUserRolePermissions, RuleUserRole role)
        {
            try
            {
                _connection.AddPermissionsToRole(ruleUserRolePermissions, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a list of permissions to the RoleInstance in the catalog.
        /// </summary>
        /// <param name="ruleUserRolePermissions">The array of permissions to remove the role.</param>
        /// <param name="role">The role to have the permissions removed from.</param>
        public void RemovePermissionsFromRole(RuleUserRolePermissions[] ruleUserRolePermissions, RuleUserRole role)
        {
            try
            {
                _connection.RemovePermissionsFromRole(ruleUserRolePermissions, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Creates a new RuleUserRole with the given name.
        /// </summary>
        /// <param name="roleName">The name of the new role.</param>
        /// <returns>The ruleUserRole for the new role.</returns>
        public RuleUserRole AddRole(string roleName)
        {
            try
            {
                return _connection.AddRole(roleName);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieves an array of groups, including active or inactive user groups.
        /// </summary>
        /// <param name="includeInactive">Flag to determine whether or not inactive groups will be returned.</param>
        /// <returns>A collection of RintimeUserGroups</returns>
        public RuleGroup[] GetGroups(bool includeInactive)
        {
            try
            {
                return _connection.GetGroups(includeInactive);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Retrieves an array of user instances from the catalog.
        /// </summary>
        public RuleUser[] GetUsers(bool includeInactive)
        {
            try
            {
                return _connection.GetUsers(includeInactive);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets the user instance by name, from the catalog.
        /// </summary>
        /// <param name="username">The name of the user, including domain prefix if any.</param>
        /// <returns>The user instance if found, else null.</returns>
        public RuleUser GetUserByName(string username)
        {
            try
            {
                return _connection.GetUserByName(username);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets the user instance by name, from the catalog.
        /// </summary>
        /// <param name="emailAddress">The email address of the user, including domain prefix if any.</param>
        /// <returns>The user instance if found, else null.</returns>
        public RuleUser GetUserByEmail(string emailAddress)
        {
            try
            {
                return _connection.GetUserByEmail(emailAddress);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a group instance by name, from the catalog.
        /// </summary>
        /// <param name="groupName">The groupName to look up group instance from.</param>
        /// <returns>Group instance with given name.</returns>
        public RuleGroup GetGroupByName(string groupName)
        {
            try
            {
                return _connection.GetGroupByName(groupName);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets an array of all roles given a certain user, including dervied roles from groups.
        /// </summary>
        /// <param name="user">The user to find roles for.</param>
        /// <returns>An array of all roles for the given user.</returns>
        public RuleUserRole[] GetRolesForUser(RuleUser user)
        {
            try
            {
                return _connection.GetRolesForUser(user);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets an array of all roles given a certain user, excluding dervied roles from groups.
        /// </summary>
        /// <param name="user">The user to find roles for.</param>
        /// <returns>An array of all roles for the given user.</returns>
        public RuleUserRole[] GetExplicitRolesForUser(RuleUser user)
        {
            try
            {
                return _connection.GetExplicitRolesForUser(user);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public bool DoesProviderSupportSetPassword()
        {
            try
            {
                return _connection.DoesProviderSupportSetPassword();
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Adds a given user to a given role.
        /// </summary>
        /// <param name="user">The user to add.</param>
        /// <param name="role">The role to have the user added to.</param>
        public void AddUserToRole(RuleUser user, RuleUserRole role)
        {
            try
            {
                _connection.AddUserToRole(user, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public void AddGroupToRole(RuleGroup group, RuleUserRole role)
        {
            try
            {
                _connection.AddGroupToRole(group, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a given user from a given role
        /// </summary>
        /// <param name="user">The user to have removed.</param>
        /// <param name="role">The role to to have the user removed from.</param>
        public void RemoveUserFromRole(RuleUser user, RuleUserRole role)
        {
            try
            {
                _connection.RemoveUserFromRole(user, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a given group from a given role
        /// </summary>
        /// <param name="group">The group to have removed.</param>
        /// <param name="role">The role to to have the group removed from.</param>
        public void RemoveGroupFromRole(RuleGroup group, RuleGroupRole role)
        {
            try
            {
                _connection.RemoveGroupFromRole(group, role);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Updates the given user in the catalog.
        /// </summary>
        /// <param name="user">The user to update.</param>
        public void UpdateUser(RuleUser user)
        {
            try
            {
                _connection.UpdateUser(user);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sets a new password, securely, for the given user, in the catalog.
        /// </summary>
        /// <param name="user">The user to set the password on.</param>
        /// <param name="password">The new password.</param>
        public void SetUserPassword(RuleUser user, string password)
        {
            try
            {
                _connection.SetUserPassword(user, password);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Adds a RuleUser instance to the catalog.
        /// </summary>
        /// <param name="username">The new user's username.</param>
        /// <param name="password">The new user's password.</param>
        /// <returns>The new RuleUser that was added.</returns>
        public RuleUser AddUser(string username, string password)
        {
            try
            {
                return _connection.AddUser(username, password);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Adds a RuleGroup instance to the catalog.
        /// </summary>
        /// <param name="groupName">The new group's group name.</param>
        /// <returns>The new RuleGroup that was added.</returns>
        public RuleGroup AddGroup(string groupName)
        {
            try
            {
                return _connection.AddGroup(groupName);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a user instance from the catalog.
        /// </summary>
        /// <param name="user">The user to remove.</param>
        public void RemoveUser(RuleUser user)
        {
            try
            {
                _connection.RemoveUser(user);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Removes a group instance from the catalog.
        /// </summary>
        /// <param name="group">The group to remove.</param>
        public void RemoveGroup(RuleGroup group)
        {
            try
            {
                _connection.RemoveGroup(group);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sets the isActive flag for the rule app in the catalog.
        /// </summary>
        /// <param name="appGuid">The guid of the rule application in the catalog.</param>
        /// <param name="isActive">The value to set the is active flag for the rule app.</param>
        public void SetIsActiveFlagForRuleApp(Guid appGuid, bool isActive)
        {
            try
            {
                _connection.SetIsActiveFlagForRuleApp(appGuid, isActive);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleApplicationDefInfo GetDefsForRuleApp(RuleApplicationDef ruleAppDef)
        {
            try
            {
                return _connection.GetDefsForRuleApp(ruleAppDef);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public void CheckOutAllManagedElementsOnly(RuleApplicationDef ruleAppDef, string comment)
        {
            if (ruleAppDef == null)
            {
                throw new ArgumentNullException("ruleAppDef");
            }
            if (comment == null)
            {
                comment = "";
            }
            try
            {
                var checkoutDefItems = new List<Def>();
                var defs = GetDefsForRuleApp(ruleAppDef);
                if (defs != null)
                {
                    foreach (DefInfo item in defs.Defs)
                    {
                        // The container and schema are left out because this mode checks out
                        // managed elements only. An empty list skips the server call.
                        if (item.Key.DefType == typeof(RuleApplicationDef) || item.Key.DefType == typeof(RuleApplicationSchemaDef))
                        {
                            continue;
                        }
                        checkoutDefItems.Add(item.Key);
                    }
                    if (checkoutDefItems.Count > 0)
                    {
                        _connection.CheckoutDefs(ruleAppDef, checkoutDefItems, comment);
                    }
                }
            }
            catch (IxbeLixCatalogException ex)
            {
                // Converted in the same order as the helpers CheckOutDef uses: other user first,
                // then other rule app, then master app.
                if (ex is DefCheckedOutByOtherUserException)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutByOtherUser), ((DefCheckedOutByOtherUserException)ex).OtherUser), ex);
                }
                else if (ex.Error == IxbeLixCatalogError.DefCheckedOutInOtherRuleApp)
                {
                    var rulesetDef = ruleAppDef.LookupItem(ex.Def.Guid);
                    if (rulesetDef != null)
                    {
                        throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), rulesetDef.Name), ex);
                    }
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), ex.Def.DefType.Name), ex);
                }
                ThrowMustCheckoutDefInMasterRuleApp(ruleAppDef, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public void CheckOutRuleAppSchemaOnly(RuleApplicationDef ruleAppDef, string comment)
        {
            if (ruleAppDef == null)
            {
                throw new ArgumentNullException("ruleAppDef");
            }
            if (comment == null)
            {
                comment = "";
            }
            try
            {
                var checkoutDefItems = new List<Def>();
                var ruleAppSchemaDef = Def.FromRuleAppSchema(ruleAppDef);
                checkoutDefItems.Add(ruleAppSchemaDef);
                _connection.CheckoutDefs(ruleAppDef, checkoutDefItems, comment);
            }
            catch (IxbeLixCatalogException ex)
            {
                if (ex is DefCheckedOutByOtherUserException)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutByOtherUser), ((DefCheckedOutByOtherUserException)ex).OtherUser), ex);
                }
                else if (ex.Error == IxbeLixCatalogError.DefCheckedOutInOtherRuleApp)
                {
                    var rulesetDef = ruleAppDef.LookupItem(ex.Def.Guid);
                    if (rulesetDef != null)
                    {
                        throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), rulesetDef.Name), ex);
                    }
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), ex.Def.DefType.Name), ex);
                }
                ThrowMustCheckoutDefInMasterRuleApp(ruleAppDef, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public void CheckOutRuleAppAndSchema(RuleApplicationDef ruleAppDef, string comment)
        {
            try
            {
                _connection.CheckoutRuleApplicationAndSchema(ruleAppDef, comment);
            }
            catch (IxbeLixCatalogException ex)
            {
                if (ex is DefCheckedOutByOtherUserException)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutByOtherUser), ((DefCheckedOutByOtherUserException)ex).OtherUser), ex);
                }
                else if (ex.Error == IxbeLixCatalogError.DefCheckedOutInOtherRuleApp)
                {
                    var rulesetDef = ruleAppDef.LookupItem(ex.Def.Guid);
                    if (rulesetDef != null)
                    {
                        throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), rulesetDef.Name), ex);
                    }
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), ex.Def.DefType.Name), ex);
                }
                ThrowMustCheckoutDefInMasterRuleApp(ruleAppDef, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Saves the given rule application to the catalog service without forcing an overwrite.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to save.</param>
        public RuleApplicationDef Save(RuleApplicationDef ruleAppDef)
        {
            return Save(ruleAppDef, false);
        }

        /// <summary>
        /// Saves the given rule application to the catalog service and optionally forces an overwrite of the existing rule app in the catalog or checks it out.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to save.</param>
        /// <param name="forceOverwrite">
        /// <br>True indicates that saving to the catalog shall be performed by simply overwriting the rule app row in the catalog.  
        /// No meta data is updated about the rule application or its def contents.  This is used by Windows Azure integration.</br>
        /// <br>False indicates that in addition to saving this rule app to the catalog and overwriting the rule app row, 
        /// additional meta data will be computed and updated along with the save.  This meta data will include such things as rule application's def keys and dependency mappings, et cetera.  
        /// True and false apply to the overall save process, not individual defs.
        /// </br>
        /// </param>
        /// <returns>The rule app if the defs in it were checked out and if the save succeeds.  If the defs are not checked out, an excpetion is thrown instead and this return value represents nothing.</returns>
        /// <exception cref="ArgumentNullException">If the ruleAppDef is null.</exception>
        /// <exception cref="RuleException">If the rule app or any defs in it are either not checked out, or checked out by another user.</exception>
        public RuleApplicationDef Save(RuleApplicationDef ruleAppDef, bool forceOverwrite)
        {
            if (ruleAppDef == null)
            {
                throw new ArgumentNullException("ruleAppDef");
            }

            try
            {
                IDictionary<Guid, Guid> reGuidedElements;
                // With forceOverwrite the server overwrites the row without recomputing metadata.
                // Guid remapping events are raised the same way as on check-in.
                var savedRuleApp =_connection.Save(ruleAppDef, out reGuidedElements, forceOverwrite);
                if (reGuidedElements != null && reGuidedElements.Count > 0 && DefGetsNewGuid != null)
                {
                    foreach (Guid key in reGuidedElements.Keys)
                    {
                        DefGetsNewGuid(this, new DefReGuidEventArgs(key, reGuidedElements[key]));
                    }
                }
                return savedRuleApp;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RepositoryServiceException ex)
            {
                // Need this to help clear up an ancient Silverlight condition.  Silverlight does not propagate up inner exceptions,
                // so the client has no way of knowing the message at the inner exception instance.  The message in the service exception
                // itself inadequately explains the failure.
                if (ex.InnerException != null)
                {
                   throw new RuleException(ex.InnerException.Message, ex.InnerException);
                }
                throw;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Sets the deprecated flag for the specified def guid.
        /// </summary>
        /// <param name="defGuid">Def keys for the def to change the deprecated status of.</param>
        /// <param name="isDeprecated">Indicates whether or not the def is to indicate its new deprecated status as true or false.</param>
        public void SetDeprecatedFlagForDef(Guid defGuid, bool isDeprecated)
        {
            try
            {
                _connection.SetDeprecatedFlagForDef(defGuid, isDeprecated);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes all checkouts for a rule application, including the container.  Removes the rule app from checkout state.
        /// </summary>
        /// <param name="app">The rule application to remove from checkout state.</param>
        public RuleApplicationDef UndoRuleAppCheckOut(Def app, bool allowAnyUser)
        {
            try
            {
                return _connection.UndoRuleAppCheckout(app, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleApplicationDef GetRuleApp(Def app)
        {
            try
            {
                return _connection.GetRuleApp(app);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public IEnumerable<CheckoutInfo> GetCheckoutSets(bool forAllUsers)
        {
            try
            {
                return _connection.GetCheckoutSets(forAllUsers);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public IEnumerable<CheckoutInfo> GetCheckoutSets(RuleApplicationDef ruleapp)
        {
            try
            {
                return _connection.GetCheckoutSets(ruleapp);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the check out depending on whether its the rule application container or another def within the rule application.
        /// If passed def is RuleApplciationDef, then will undo all managed def checkouts and rule app checkout state.
        /// If passed def is some other def such as category, and its rule application that has checkouts and is the only def
        /// checked out within it, will also go a head and undo checkout state of rule app. Else just other def that was selected
        /// will just be in check in state.
        /// </summary>
        /// <param name="ruleapp">Main rule application in which defs require checked out state to be removed.</param>
        /// <param name="defToUndoCheckOut"> Def to remove from checked out state.</param>
        /// <exception cref="ArgumentNullException">Thrown if ruleapp is null.</exception>
        /// <exception cref="RuleException">Thrown if ruleapp checkedin, or defToUndocheckOut is null or checked in state.</exception>
        /// <returns> Rule application after undocheckout processing.</returns>
        public RuleApplicationDef UndoCheckOut(RuleApplicationDef ruleapp, RuleRepositoryDefBase defToUndoCheckOut)
        {
            try
            {
                // A checked-out app container undoes every checkout. A container that is not
                // checked out undoes only the managed defs. Any other def undoes just that def.
                if (defToUndoCheckOut is RuleApplicationDef && defToUndoCheckOut.CatalogState == CatalogState.CheckedOut)
                {
                    ruleapp = UndoRuleAppCheckOut(ruleapp);
                }
                else if (defToUndoCheckOut is RuleApplicationDef && defToUndoCheckOut.CatalogState != CatalogState.CheckedOut)
                {
                    ruleapp = UndoDefCheckOuts(ruleapp, false);
                }
                else
                {
                    ruleapp = UndoDefCheckOut(ruleapp, defToUndoCheckOut, false);
                }
                return ruleapp;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the check out of all defs managed by this application.  Note that this does not revert any changes.
        /// <br>This method is to be used with extreme care.  It permanently removes the current user's checkouts of the current application.</br>
        /// <br>Once completed, it should not be expected that rule authors can retrieve and merge changes they may have cached apart from
        /// the remaining state of the rule application in the catalog.</br>
        /// </summary>
        public RuleApplicationDef UndoRuleAppCheckOut(RuleApplicationDef ruleAppDef)
        {
            try
            {
                return _connection.UndoRuleAppCheckout(ruleAppDef);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the rule set checkout.
        /// </summary>
        /// <param name="ruleapp">Main ruleapp which has the defs which require the checkout to be undone.</param>
        /// <param name="defToUndoCheckOut">The def that requires the check out to be undone.</param>
        /// <param name="allowAnyUser">Flag indicates whether or not to allow any def to be checked out.</param>
        /// <returns>Rule application after the undo is performed.</returns>
        public RuleApplicationDef UndoDefCheckOut(RuleApplicationDef ruleapp, RuleRepositoryDefBase defToUndoCheckOut, bool allowAnyUser)
        {
            try
            {
                return _connection.UndoDefCheckout(ruleapp, defToUndoCheckOut, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undo's the given rule application's schema checkout.
        /// </summary>
        public RuleApplicationDef UndoRuleAppSchemaCheckout(RuleApplicationDef ruleAppDef, bool allowAnyUser)
        {
            try
            {
                return _connection.UndoRuleAppSchemaCheckout(ruleAppDef, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the managed defs' checkout
        /// </summary>
        /// <param name="ruleapp">The entire rule application in which the defs to undo checkout are indicated as being checked out.</param>
        public RuleApplicationDef UndoDefCheckOuts(RuleApplicationDef ruleapp, bool allowAnyUser)
        {
            try
            {
                /* Gets the checkedout defs
                    * And removes any rule app references because the
                    * ruleapp container here means the schema. no defs
                    */
                var defsCheckedOut = new List<RuleRepositoryDefBase>();
                bool schemaCheckedOut;
                var checkedOutDefs = GetCheckedOutDefsOnClientSide(ruleapp, out schemaCheckedOut, false);
                if (checkedOutDefs != null)
                {
                    foreach (RuleRepositoryDefBase def in checkedOutDefs)
                    {
                        // With the schema checked out, no def is added and the list sent is empty.
                        // Otherwise every def except the rule app is added.
                        if (!(def is RuleApplicationDef || schemaCheckedOut))
                        {
                            defsCheckedOut.Add(def);
                        }
                    }
                }
                return _connection.UndoDefCheckouts(ruleapp, defsCheckedOut, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the rule app and schema rule checkout.
        /// </summary>
        /// <param name="ruleapp">The rule application for which checkout state to be reversed of.</param>
        public RuleApplicationDef UndoRuleAppContainerAndSchemaCheckOut(RuleApplicationDef ruleapp, bool allowAnyUser)
        {
            try
            {
                /* Gets the checkedout defs
                * And keeps rule and schema references
                * so remove all managed defs
                */
                var defsCheckedOut = new List<RuleRepositoryDefBase>();
                bool schemaCheckedOut;
                var checkedOutDefs = GetCheckedOutDefsOnClientSide(ruleapp, out schemaCheckedOut, false);
                if (checkedOutDefs != null)
                {
                    foreach (RuleRepositoryDefBase def in checkedOutDefs)
                    {
                        // The mirror of UndoDefCheckOuts. With the schema checked out, every def
                        // is added, and otherwise only the rule app.
                        if (def is RuleApplicationDef || schemaCheckedOut)
                        {
                            defsCheckedOut.Add(def);
                        }
                    }
                }
                return _connection.UndoDefCheckouts(ruleapp, defsCheckedOut, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Undoes the rule app checkout.
        /// </summary>
        /// <param name="ruleapp">The rule application for which checkout state to be reversed of.</param>
        public RuleApplicationDef UndoRuleAppContainerCheckOut(RuleApplicationDef ruleapp, bool allowAnyUser)
        {
            //We need to remove all defs except the references of rule app and schema.
            try
            {
                var defsCheckedOut = new List<RuleRepositoryDefBase>();
                bool schemaCheckedOut;
                var checkedOutDefs = GetCheckedOutDefsOnClientSide(ruleapp, out schemaCheckedOut, false);
                if (checkedOutDefs != null)
                {
                    foreach (RuleRepositoryDefBase def in checkedOutDefs)
                    {
                        if (def is RuleApplicationDef)
                        {
                            defsCheckedOut.Add(def);
                        }
                    }
                }
                return _connection.UndoDefCheckouts(ruleapp, defsCheckedOut, allowAnyUser);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleapp);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Returns the catalog information.
        /// </summary>
        /// <returns>Catalog information.</returns>
        public CatalogInfo GetCatalogInformation()
        {
            try
            {
                return _connection.GetCatalogInformation();
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Updates the catalog information.
        /// </summary>
        /// <param name="updateCatalogInformation">Catalog information.</param>
        public CatalogInfo UpdateCatalogInformation(UpdateCatalogInformation updateCatalogInformation)
        {
            try
            {
                return _connection.UpdateCatalogInformation(updateCatalogInformation);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a list of checked out defs for any user.
        /// </summary>
        /// <param name="ruleAppGuid">Rule app guid under whose context checkouts are to be gotten.</param>
        /// <returns>A list of defKeys that are checked out.</returns>
        public IDictionary<Guid, DefInfo> GetCheckedOutDefsForRuleApp(Guid ruleAppGuid)
        {
            try
            {
                return _connection.GetCheckedoutDefsForRuleApp(ruleAppGuid);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a list of checked out defs.
        /// </summary>
        /// <param name="ruleAppGuid">Rule app guid under whose context checkouts are to be gotten.</param>
        /// <param name="forAllUsers">Flag if true gets back checkout information for all users.</param>
        /// <returns>A list of defKeys that are checked out.</returns>
        public IDictionary<Guid, DefInfo> GetCheckedOutDefsForRuleApp(Guid ruleAppGuid, bool forAllUsers)
        {
            try
            {
                return _connection.GetCheckedoutDefsForRuleApp(ruleAppGuid, forAllUsers);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Promotes an existing rule application to a new rule application instance.
        /// </summary>
        /// <param name="ruleapp">The rule application to promote to a new instance.</param>
        /// <param name="comment">Comment to log in the catalog's change log.</param>
        public RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleapp, string comment)
        {
            return PromoteRuleApplication(ruleapp, string.Empty, comment);
        }

        /// <summary>
        /// Promotes an existing rule application to a new rule application instance.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to promote to a new instance.</param>
        /// <param name="description">Description of the promotion instance to give future users information about what has taken place.</param>
        /// <param name="comment">Comment to log in the catalog's change log.</param>
        public RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleAppDef, string description, string comment)
        {
            try
            {
                return _connection.PromoteRuleApplication(ruleAppDef, description, comment);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Checks out a rule application instance.  
        /// </summary>
        /// <param name="ruleAppDef">The rule application to check out.</param>
        /// <param name="recursive">True to perform a recursive checkout, false to only perform a checkout of the rule application instance and schema.</param>
        public void CheckOutRuleApplication(RuleApplicationDef ruleAppDef, bool recursive, string comment)
        {
            try
            {
                _connection.CheckoutRuleApplication(ruleAppDef, recursive, comment);
            }
            catch (IxbeLixCatalogException ex)
            {
                if (ex is DefCheckedOutByOtherUserException)
                {
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutByOtherUser), ((DefCheckedOutByOtherUserException)ex).OtherUser), ex);
                }
                else if (ex.Error == IxbeLixCatalogError.DefCheckedOutInOtherRuleApp)
                {
                    var rulesetDef = ruleAppDef.LookupItem(ex.Def.Guid);
                    if (rulesetDef != null)
                    {
                        throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), rulesetDef.Name), ex);
                    }
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.DefCheckedOutInOtherRuleApp), ex.Def.DefType.Name), ex);
                }
                ThrowMustCheckoutDefInMasterRuleApp(ruleAppDef, ex);
                throw;
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleApplicationDef GetRuleAppByLabel(Guid ruleAppGuid, string label)
        {
            try
            {
                return _connection.GetRuleAppByLabel(ruleAppGuid, label);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public RuleRepositoryDefBase GetDef(Def def)
        {
            try
            {
                return _connection.GetDef(def);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public List<DefInfo> GetDefInfos(ICollection<Def> defs)
        {
            try
            {
                return new List<DefInfo>(_connection.GetDefInfos(defs));
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// This method does not contact the server.  It will compare the latest metadata read from the server by the calling method and extrapolate the checkout status of all defs in the given rule app.
        /// No remote call is made to the server and this isn't a method that supports a user interface.  It is to be called immediately before a rule app is checked in or saved so the latest checkout status 
        /// evaluated during the current session applies to the save.
        /// </summary>
        /// <param name="ruleappDef">
        /// The rule application to work with defs that are checked out.
        /// </param>
        /// <param name="isSchemaCheckedOut">
        /// Indicates if the rule app container is checked out.
        /// </param>
        /// <param name="includeNewlyAdded">
        /// Indicates that defs newly added to the rule application are to be included.
        /// </param>
        public static List<RuleRepositoryDefBase> GetCheckedOutDefsOnClientSide(RuleApplicationDef ruleappDef, out bool isSchemaCheckedOut, bool includeNewlyAdded)
        {
            isSchemaCheckedOut = false;
            var schemaCheckedOut = false;
            var allDefsCheckedOut = new List<RuleRepositoryDefBase>();
            // Walks the whole def tree. Returning false from the visitor skips that def's
            // children, and returning true descends into them. The checks below therefore decide
            // both whether a def is collected and whether its subtree is visited.
            ruleappDef.VisitDefs(delegate(RuleRepositoryDefBase def)
            {
                // Computed before the null check, so a null def would fail here first. With
                // includeNewlyAdded set, a def in the Added state is treated like a checked-out
                // one for the rest of the visit.
                bool showNewlyAdded = includeNewlyAdded && def.CatalogState == CatalogState.Added;
                if (def == null)
                {
                    return false;
                }
                if (def.CatalogState == CatalogState.CheckedOut || showNewlyAdded)
                {
                    var app = def as RuleApplicationDef;
                    // The schema counts as checked out only when the app has a schema guid and its
                    // schema state is CheckedOut. The result is reported through the out
                    // parameter, not through the returned list.
                    if (app != null && app.SchemaGuid != Guid.Empty && app.SchemaCatalogState == CatalogState.CheckedOut)
                    {
                        schemaCheckedOut = true;
                    }
                    var entityDef = def as EntityDef;
                    if (entityDef != null)
                    {
                        // An entity is never added to the list. Its children are visited only when
                        // it owns rule elements, so an entity holding only fields contributes
                        // nothing.
                        return entityDef.RuleElements.Count > 0;
                    }
                    var vocabularyDef = def as VocabularyDef;
                    if (vocabularyDef != null && vocabularyDef.Parent != null)
                    {
                        // Vocabulary under the rule app, a rule set or an entity is neither
                        // collected nor descended into. Vocabulary under any other parent falls
                        // through to the general rules below.
                        if (vocabularyDef.Parent is RuleApplicationDef || vocabularyDef.Parent is RuleSetDef)
                        {
                            return false;
                        }
                        if (vocabularyDef.Parent is EntityDef)
                        {
                            return false;
                        }
                    }
                    var dataElementDef = def as DataElementDef;
                    if (dataElementDef != null)
                    {
                        // Data elements and end points that belong to the catalog schema are left
                        // out, together with their children, because they travel with the schema
                        // rather than as separate checkouts.
                        if (dataElementDef.IsCatalogSchema)
                        {
                            return false;
                        }
                    }
                    var endPointDef = def as EndPointDef;
                    if (endPointDef != null)
                    {
                        if (endPointDef.IsCatalogSchema)
                        {
                            return false;
                        }                        
                    }
                    if (def is DecisionDef)
                    {
                        return false;
                    }

                    if (def is FieldDef)
                    {
                        return false;
                    }
                    // A rule set folder is descended into only when it is newly added and newly
                    // added defs were requested. Otherwise its whole subtree is skipped.
                    if (def is RuleSetFolderDef && !showNewlyAdded)
                    {
                        return false;
                    }
                    // Folders are containers only and are never collected themselves. Defs whose
                    // schema is activated are also left out of the list, but their children are
                    // still visited.
                    if (!(def is RuleSetFolderDef) && !(IsSchemaActivated(def)))
                    {
                        allDefsCheckedOut.Add(def);
                    }
                    // Rule sets and UDF libraries are collected as a whole, so the walk does not
                    // descend into them.
                    if (def is RuleSetDef)
                    {
                        return false;
                    }
                    if (def is UdfLibraryDef)
                    {
                        return false;
                    }
                }
                return true;
            });
            // The flag is copied out only after the visit, because the anonymous delegate cannot
            // assign the out parameter directly.
            isSchemaCheckedOut = schemaCheckedOut;
            return allDefsCheckedOut;
        }

        /// <summary>
        /// Method iterates through metadata of rule app summary list to check active flag.
        /// </summary>
        /// <param name="ruleappGuid">The rule app guid to check isactive flag for.</param>
        /// <returns>If active flag turned on then the return value is true.</returns>
        public bool IsRuleAppActive(Guid ruleappGuid)
        {
            var ruleAppSummary = GetRuleAppInfoByGuid(ruleappGuid);
            return ruleAppSummary != null && ruleAppSummary.IsActive;
        }

        /// <summary>
        /// Performs a search of the catalog for the given search conditions given.
        /// </summary>
        /// <param name="parms">A collection of search criteria that must be compatible with the chaining flag.</param>
        /// <param name="chaining">Whether or not there are one (1) or more (and/or) search conditions.</param>
        /// <param name="caseSensitive">True to indicate that the search should be be case sensitive to match.</param>
        /// <param name="filter">A filter indicating which type of def to search.</param>
        public SearchResult Search(ICollection<SearchParameters> parms, SearchChaining chaining, bool caseSensitive,
            ManagedElementFilterType filter, int resultLimit)
        {
            try
            {
                return _connection.Search(parms, chaining, caseSensitive, filter, resultLimit);
            }
            catch (Exception ex)
            {
                if (ex is RuleException)
                {
                    throw;
                }
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Returns all the def types available for checking out on their own, outside of a rule application checkout.
        /// </summary>

        [Obfuscation]
        internal static List<Type> ValidCheckoutDefTypes
        {
            // A new list is built on every read, so callers may change it freely.
            get
            {
                return new List<Type>
                           {
                               typeof (RuleApplicationDef),
                               typeof (RuleSetDef),
                               typeof (RuleFlowDef),
                               typeof (DataElementDef),
                               typeof (EndPointDef),
                               typeof (CategoryDef),
                               typeof (UdfLibraryDef),
                               typeof (RuleApplicationSchemaDef)
                           };
            }
        }

        
        [Obfuscation]
        internal RuleUserRole[] ConnectionRoles
        {
            get { return _connection.Roles; }
        }

        /// <summary>
        /// Updates the catalog status within the given rule application contents.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to update catalog status for.</param>
        /// <param name="forAllUsers">If true, updates information from checkouts initiated by other users (allows read-only processing of catalog).  If false, the rule app will be updated for check in.</param>
        [Obfuscation]
        internal void UpdateCatalogStatusInTheRuleApplication(RuleApplicationDef ruleAppDef, bool forAllUsers)
        {
            // The order matters. Refresh info is fetched first, then the current user's checkouts
            // are split out, then the schema state is set, and only then is the def tree walked.
            // The walk reads the updated-state flag that the earlier steps set on the app.
            try
            {
                RuleApplicationDefInfo defInfos;
                IDictionary<Guid, DefInfo> checkedOutDefs;
                RuleAppInfo appInfo;
                bool needRuleAppRefresh = false;
                IEnumerable<Def> refreshedDefs;
                IEnumerable<Guid> schemaGuids;
                GetRefreshInfo(ruleAppDef, forAllUsers, out appInfo, out defInfos, out checkedOutDefs, out refreshedDefs, out schemaGuids);
                var refreshedDefsList = refreshedDefs.ToList();
                IDictionary<Guid, DefInfo> thisUsersCheckouts = new Dictionary<Guid, DefInfo>();
                // Owner names are compared case-insensitively. Two checkout entries that differ
                // only in case both count as this user's.
                foreach (KeyValuePair<Guid, DefInfo> pair in checkedOutDefs)
                {
                    if (StringCompare.AreEqual(User.Name, pair.Value.CheckedOutTo, true))
                    {
                        thisUsersCheckouts.Add(pair);
                    }
                }
                // For an inactive app in CatalogManager mode the refreshed list is emptied, so no
                // def in it is flagged as updated.
                if (_controllerMode == RuleCatalogControllerMode.CatalogManager && appInfo.IsActive == false)
                {
                    refreshedDefsList = new List<Def>();
                }
                // The app is always flagged as updated here. Later steps can only set the flag
                // again, never clear it.
                ruleAppDef.CatalogUpdatedState = true;
                // Edit state is true only when the current user holds at least one checkout in
                // this app. Checkouts by other users alone leave it false.
                if (checkedOutDefs.Count > 0 && thisUsersCheckouts.Count > 0)
                {
                    ruleAppDef.CatalogEditState = true;
                }
                else
                {
                    ruleAppDef.CatalogEditState = false;
                }
                if (ruleAppDef.SchemaGuid != Guid.Empty)
                {
                    DefInfo schemaDefInfo;
                    // This user's checkout takes priority over another user's. When the schema is
                    // checked out by neither, its info is looked up in the app's def list instead.
                    if (thisUsersCheckouts.TryGetValue(ruleAppDef.SchemaGuid, out schemaDefInfo))
                    {
                        ruleAppDef.SchemaCatalogState = CatalogState.CheckedOut;
                        ruleAppDef.CatalogCheckedOutTo = schemaDefInfo.CheckedOutTo;
                    }
                    else if (checkedOutDefs.TryGetValue(ruleAppDef.SchemaGuid, out schemaDefInfo))
                    {
                        ruleAppDef.SchemaCatalogState = CatalogState.CheckedOutByOtherUsers;
                        ruleAppDef.CatalogCheckedOutTo = schemaDefInfo.CheckedOutTo;
                    }
                    else
                    {
                        ruleAppDef.SchemaCatalogState = CatalogState.CheckedIn;
                        schemaDefInfo = new List<DefInfo>(defInfos.Defs).Find(info => info.Key.Guid == ruleAppDef.SchemaGuid);
                    }

                    // A schema missing from both the checkout list and the def list is requested
                    // from the server by guid and revision. If it is still not found, its sharing
                    // state is left unchanged.
                    if (schemaDefInfo == null)
                    {
                        var results = GetDefInfos(new List<Def> { Def.CreateForRuleApplicationSchema(ruleAppDef.SchemaGuid, ruleAppDef.SchemaRevision) });
                        if (results != null && results.Count > 0)
                        {
                            schemaDefInfo = results[0];
                        }
                    }
                    if (schemaDefInfo != null)
                    {
                        if (schemaDefInfo.IsShareable)
                        {
                            // The schema only compares against the app guid and never checks for
                            // an empty master guid. When this app is not the master, a separate
                            // server call decides between SharedByMaster and Shared.
                            if (schemaDefInfo.MasterRuleappGuid == appInfo.AppGuid )
                            {
                                ruleAppDef.SchemaCatalogSharingState = CatalogSharingState.SharedAsMaster;
                            }
                            else
                            {
                                ruleAppDef.SchemaCatalogSharingState = DoesMasterRuleAppExistForSchema(ruleAppDef) ? CatalogSharingState.SharedByMaster : CatalogSharingState.Shared;
                            }

                            if (schemaDefInfo.IsDeprecated)
                            {
                                ruleAppDef.CatalogDefState = CatalogDefState.Deprecated;
                            }
                            // A refreshed schema flags the app for update only when the schema is
                            // shareable.
                            if (refreshedDefsList.Any(refreshedDef => refreshedDef.DefType == typeof (RuleApplicationSchemaDef)))
                            {
                               needRuleAppRefresh = true;
                            }
                        }
                        else
                        {
                            ruleAppDef.SchemaCatalogSharingState = CatalogSharingState.None;
                        }
                    }
                }
                // The schema guids are copied into a list so the recursion can test membership
                // repeatedly without re-enumerating the source.
                UpdateCatalogStatusRecurse(ruleAppDef, checkedOutDefs, appInfo, defInfos, new List<Guid>(schemaGuids), refreshedDefsList, ruleAppDef);
                if (needRuleAppRefresh)
                {
                   ruleAppDef.CatalogUpdatedState = true;
                }
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Used upon checkout, update or upon check in.  Updates the catalog state "in place" within the given instance based on real-time catalog data, including creation of new server def instances as indicated from the server, 
        /// to replace rule app metadata information.  All defs and the rule appliation instance have their catalog metadata updated to reflect current status of the catalog in terms of versions, checkout state, changed 
        /// elements will produce refreshed information, new elements added to the rule app's metadata, and so on.
        /// </summary>
        /// <remarks>This method includes all catalog managed defs as well as def types that aren't yet catalog managed defs.</remarks>
        /// <param name="ruleApp">The rule application instance you want updated with the catalog status.</param>
        [Obfuscation]
        internal void UpdateCatalogStatusInTheRuleApplication(RuleApplicationDef ruleApp)
        {
            UpdateCatalogStatusInTheRuleApplication(ruleApp, true);
        }

        #region Active Directory Methods

        /// <summary>
        /// Get's users group membership from Active directory, 
        /// </summary>
        /// <param name="userName">UserName to search</param>
        [Obfuscation]
        public ADSearchResults GetUserActiveDirectoryGroups(string userName)
        {
            try
            {
                var filterTypes = new List<ADFilterType> { ADFilterType.UserGroups };
                var searchCriteria = ADSearchCriteria.SetupQuery(userName, filterTypes);
                return _connection.SearchActiveDirectory(searchCriteria);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets the roleinstances for the given group.
        /// </summary>
        /// <param name="group">Group to get.</param>
        /// <returns>An array of role instances.</returns>
        [Obfuscation]
        public RuleGroupRole[] GetRolesForGroup(RuleGroup group)
        {
            try
            {
                return _connection.GetRolesForGroup(group);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public void UpdateGroup(RuleGroup group)
        {
            try
            {
                _connection.UpdateGroup(group);
            }
            catch (TimeoutException args)
            {
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }
        #endregion

        /// <summary>
        /// Retrieves the refresh information for the given rule application from the catalog.
        /// </summary>
        /// <param name="ruleAppDef">The rule application to retrieve refresh information for.</param>
        /// <param name="forAllUsers">If true, checkouts of all users are included.</param>
        [Obfuscation]
        internal void GetRefreshInfo(RuleApplicationDef ruleAppDef, bool forAllUsers, out RuleAppInfo appInfo, out RuleApplicationDefInfo defInfos, out IDictionary<Guid, DefInfo> checkedOutDefs, out IEnumerable<Def> refreshedDefs, out IEnumerable<Guid> schemaGuids)
        {
            try
            {
                _connection.GetRuleAppRefreshInfo(ruleAppDef, forAllUsers, out appInfo, out defInfos, out checkedOutDefs, out refreshedDefs, out schemaGuids);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        public Repository.Service.ADSearchResults SearchActiveDirectory(ADSearchCriteria criteria)
        {
            try
            {
                return _connection.SearchActiveDirectory(criteria);
            }
            catch (Exception ex)
            {
                if (ex is RuleException)
                {
                    throw;
                }
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a value indicating in a rule application that has a schema if a master rule app exists,
        /// </summary>
        [Obfuscation]
        internal bool DoesMasterRuleAppExistForSchema(RuleApplicationDef ruleapp)
        {
            var defs = GetDefInfos(new[] { Def.FromRuleAppSchema(ruleapp) });
            if (defs == null)
            {
                return false;
            }
            // Any def info with a non-null master guid counts. An empty guid also counts here,
            // unlike in the state update.
            return defs.Exists(delegate(DefInfo defInfo) { return defInfo.MasterRuleappGuid != null; });
        }

        /// <summary>
        /// Collects all the catalog managed defs in the given rule app.
        /// </summary>
        /// <param name="ruleapp">Rule application for which catalog defs are computed.</param>
        [Obfuscation]
        internal static List<RuleRepositoryDefBase> GetCatalogDefsFromRuleapp(RuleApplicationDef ruleapp)
        {
            var defs = new List<RuleRepositoryDefBase>();
            // Returning false prunes the subtree and returning true descends, in the same way as
            // in GetCheckedOutDefsOnClientSide.
            ruleapp.VisitDefs(delegate(RuleRepositoryDefBase def)
            {
                if (def == null)
                {
                    return false;
                }
                if (def.CatalogState != CatalogState.None || def.CatalogState != CatalogState.Added)
                {
                    // Entities and fields are never collected. Their children are visited only
                    // when they hold fields or rule elements.
                    if (def is EntityDef)
                    {
                        if (((EntityDef)def).Fields.Count > 0)
                        {
                            return true;
                        }
                        return ((EntityDef)def).RuleElements.Count > 0;
                    }
                    if (def is VocabularyDef)
                    {
                        var vocabularyDef = def as VocabularyDef;
                        if (vocabularyDef.Parent != null)
                        {
                            if (vocabularyDef.Parent is RuleApplicationDef || vocabularyDef.Parent is RuleSetDef)
                            {
                                return false;
                            }
                            if (vocabularyDef.Parent is EntityDef)
                            {
                                return false;
                            }
                        }
                    }
                    if (def is TemplateAvailabilitySetting)
                    {
                        return false;
                    }
                    if (def is FieldDef)
                    {
                        if (((FieldDef)def).Fields.Count > 0)
                        {
                            return true;
                        }
                        return ((FieldDef)def).RuleElements.Count > 0;
                    }
                    if (def is RuleSetFolderDef)
                    {
                        return true;
                    }
                    // Root containers are skipped together with their contents.
                    if (def is RuleSetRootDef || def is DataElementsRootDef ||
                        def is SchemasRootDef || def is EndPointsRootDef)
                    {
                        return false;
                    }
                    if (def is DataFolderDef)
                    {
                        return true;
                    }
                    // Folders, templates, impersonation and placeholder values are never
                    // collected, and neither are schema elements. All other defs reaching this
                    // point are.
                    if (!(def is RuleSetFolderDef || def is TemplateDef || def is ImpersonationDef || def is PlaceholderValueDef) && !def.IsSchemaElement)
                    {
                        defs.Add(def);
                    }
                    // A rule set is collected as a whole, so its children are not visited.
                    if (def is RuleSetDef)
                    {
                        return false;
                    }
                }
                return true;
            });
            return defs;
        }


        /// <summary>
        /// Gets a value indicating whether a master rule app exists for the selected def of the given rule application.
        /// </summary>
        [Obfuscation]
        internal bool DoesMasterRuleAppExistForDefs(RuleApplicationDef ruleapp, RuleRepositoryDefBase selectedDef)
        {
            var results = GetDefInfos(Def.FromDefList(GetCatalogDefsFromRuleapp(ruleapp)));
            if (results == null)
            {
                return false;
            }
            bool exists = false;
            results
                .ForEach(defInfo => 
                {
                   // The list is scanned in full, and the result is true if any def info with the
                   // selected guid has a master guid.
                   if (defInfo.MasterRuleappGuid != null && selectedDef.Guid == defInfo.Key.Guid)
                        {
                            exists = true;
                        }
                });
            return exists;
        }

        /// <summary>
        /// Removes the check out and share status of the given rule application and all defs recursively.
        /// </summary>
        /// <param name="ruleAppDef">The rule app to go from connected to disconnected.</param>
        [Obfuscation]
        internal static void MarkRuleappDisconnected(RuleApplicationDef ruleAppDef)
        {
            // Clears checkout and sharing state for every def, including the app's schema state.
            // The visitor always descends, so the whole tree is reset.
            ruleAppDef.VisitDefs(
                delegate(RuleRepositoryDefBase def)
                    {
                        if (def is RuleApplicationDef)
                        {
                            ((RuleApplicationDef) def).SchemaCatalogState = CatalogState.None;
                            ((RuleApplicationDef)def).SchemaCatalogSharingState = CatalogSharingState.None;
                        }
                        def.CatalogState = CatalogState.None;
                        def.CatalogSharingState = CatalogSharingState.None;
                        return true;
                    });
        }

        /// <summary>
        /// Gets a username of a def which has been chekced out by other user
        /// </summary>
        /// <param name="ruleapp">The main rule app</param>
        /// <param name="selectedDef">The def that we need to check out by other user</param>
        [Obfuscation]
        internal static string GetCheckedOutUserName(RuleApplicationDef ruleapp, RuleRepositoryDefBase selectedDef)
        {
            string checkedOutUserName = string.Empty;
            if (ruleapp != null && selectedDef != null)
            {
                ruleapp.VisitDefs(delegate(RuleRepositoryDefBase def)
                                      {
                                          // If several defs share the guid, the last one visited
                                          // wins. An empty string means none is checked out by
                                          // another user.
                                          if (def.CatalogState == CatalogState.CheckedOutByOtherUsers
                                              && def.Guid == selectedDef.Guid)
                                          {
                                              checkedOutUserName = def.CatalogCheckedOutTo;
                                          }
                                      });
            }
            return checkedOutUserName;
        }

        [Obfuscation]
        internal void CheckOutDefs(RuleApplicationDef ruleAppDef, ICollection<Def> defs, string comment)
        {
            try
            {
                _connection.CheckoutDefs(ruleAppDef, defs, comment);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Gets a filter to retrieve only the selected ruleappschema or def type.
        /// </summary>
        /// <param name="model">The def for which filter types are needed.</param>
        /// <param name="considerRuleappSchemaDef">After computation if rule app struct def is true then filter type is rule application schema def.</param>
        /// <returns>Filter type to be used to fetch defs.</returns>
        [Obfuscation]
        internal static ManagedElementFilterType GetFilter(RuleRepositoryDefBase model, bool considerRuleappSchemaDef)
        {
            // Checks run top to bottom and the first match wins. A rule app becomes the Schema
            // filter only when considerRuleappSchemaDef is set, and unmatched types give All.
            var managedElementFilterType = ManagedElementFilterType.All;
            if (model is RuleApplicationDef && !considerRuleappSchemaDef)
            {
                managedElementFilterType = ManagedElementFilterType.RuleApplication;
            }
            else if (model is DataElementDef || model is DataElementsRootDef)
            {
                managedElementFilterType = ManagedElementFilterType.DataElement;
            }
            else if (model is EndPointDef || model is EndPointsRootDef)
            {
                managedElementFilterType = ManagedElementFilterType.EndPoint;
            }
            else if (model is RuleSetDef || model is RuleSetFolderDef || model is RuleSetRootDef)
            {
                // A rule flow is checked inside the rule set branch, so it gets its own filter.
                managedElementFilterType = model is RuleFlowDef ? ManagedElementFilterType.RuleFlow : ManagedElementFilterType.RuleSet;
            }
            else if (model is CategoryDef)
            {
                managedElementFilterType = ManagedElementFilterType.Category;
            }

            else if (model is UdfRootDef || model is UdfLibraryDef)
            {
                managedElementFilterType = ManagedElementFilterType.UdfLibrary;
            }
            else if (considerRuleappSchemaDef)
            {
                managedElementFilterType = ManagedElementFilterType.Schema;
            }
            return managedElementFilterType;
        }

        /// <summary>
        /// Checks if any of the entity dependent rule sets in the current rule app are checked out.
        /// </summary>
        [Obfuscation]
        internal static bool IsEntityBasedRulesetCheckedOut(RuleApplicationDef ruleapp)
        {
            Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection = GetEntityRulesets(ruleapp);
            if (rulesetCollection == null || rulesetCollection.Count == 0)
            {
                return false;
            }
            var ruleSetDefs = new List<RuleSetDef>();
            foreach (var rulesetPair in rulesetCollection)
            {
                var ruleSetDef = rulesetPair.Key as RuleSetDef;
                if (ruleSetDef != null)
                {
                    ruleSetDefs.Add(ruleSetDef);
                }
                else if (rulesetPair.Key is RuleSetFolderDef)
                {
                    GetRuleSetsFromRuleSetFolder(rulesetPair.Key, ruleSetDefs);
                }
            }
            // Folders are expanded to the rule sets inside them, so one checked-out rule set
            // anywhere under an entity or field is enough.
            return ruleSetDefs.Exists(def => def.CatalogState == CatalogState.CheckedOut);
        }

        /// <summary>
        /// Gets all the entity dependent objects that match schema object.
        /// </summary>
        /// <param name="schemaDef">The schema string to be matched.</param>
        /// <param name="sourceRuleapp">The source rule app with dependent objects.</param>
        [Obfuscation]
        internal Dictionary<IContainsRuleElements, RuleRepositoryDefBase> GetMatchingEntityRulesetCollection(RuleApplicationDef sourceRuleapp, Def schemaDef)
        {
            Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection = GetEntityRulesets(sourceRuleapp);
            if (rulesetCollection == null || rulesetCollection.Count == 0)
            {
                return null;
            }
            var schemaEntityDefs = _connection.GetDefsForRuleAppSchema(schemaDef);
            var matchingRulesets = new Dictionary<IContainsRuleElements, RuleRepositoryDefBase>();
            //Got the entities in and the rulesets in..
            foreach (RuleRepositoryDefBase schemaDefBase in schemaEntityDefs)
            {
                foreach (var pair in rulesetCollection)
                {
                    if (pair.Key is RuleSetDef)
                    {
                        // Non-context rule sets under an entity match schema entities by name.
                        // Context rule sets, and any other rule set whose owner is a field, must
                        // also match a field of the same name, data type and field type.
                        if (!((RuleSetDef) pair.Key).IsContextRuleSet && pair.Value is EntityDef)
                        {
                            if (StringCompare.AreEqual(pair.Value.Name, schemaDefBase.Name, true))
                            {
                                // A rule set can match only one schema entity, because Add throws
                                // if the same key matches twice.
                                matchingRulesets.Add(pair.Key, pair.Value);
                            }
                        }
                        else if (pair.Value is FieldDef)
                        {
                            var fieldDef = pair.Value as FieldDef;
                            if (fieldDef != null && StringCompare.AreEqual(fieldDef.GetEntity(true).Name, schemaDefBase.Name, true))
                            {
                                //ok found first level matching this is an entity..
                                var schemaEntity = schemaDefBase as EntityDef;
                                if (schemaEntity != null && MatchOnField(schemaEntity, fieldDef))
                                {
                                    matchingRulesets.Add(pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                    else if (pair.Key is RuleSetFolderDef)
                    {
                        if (pair.Value is EntityDef)
                        {
                            if (StringCompare.AreEqual(pair.Value.Name, schemaDefBase.Name, true))
                            {
                                matchingRulesets.Add(pair.Key, pair.Value);
                            }
                        }
                        else if (pair.Value is FieldDef)
                        {
                            var fieldDef = pair.Value as FieldDef;
                            if (fieldDef != null && StringCompare.AreEqual(fieldDef.GetEntity(true).Name, schemaDefBase.Name, true))
                            {
                                //ok found first level matching this is an entity..
                                var schemaEntity = schemaDefBase as EntityDef;
                                if (schemaEntity != null && MatchOnField(schemaEntity, fieldDef))
                                {
                                    matchingRulesets.Add(pair.Key, pair.Value);
                                }
                            }
                        }
                    }
                }
            }
            return matchingRulesets;
        }

        /// <summary>
        /// Gets matching parent container for all the child def regardless of revision
        /// </summary>
        /// <param name="containingRuleAppDefInfo">Information of the target def</param>
        [Obfuscation]
        internal IEnumerable<RuleRepositoryDefBase> GetMatchingDataElementCollection(DefInfo containingRuleAppDefInfo)
        {
            // Returns the schema dependencies of the rule app that the given def info points to.
            return RuleCatalogConnection.GetSchemaDependencies(_connection.GetRuleApp(containingRuleAppDefInfo.Key));
        }

        internal RuleApplicationDef ReplaceSchema(RuleApplicationDef ruleAppDef, Def sharedSchema)
        {
            try
            {
                return _connection.ReplaceRuleAppSchema(ruleAppDef, sharedSchema);
            }
            catch (TimeoutException args)
            {
                MarkRuleappDisconnected(ruleAppDef);
                throw new RuleException(TimeoutMsg, args);
            }
            catch (RuleAppSchemaGenerationException)
            {
                // Schema generation errors pass through unchanged, ahead of the general service
                // handler below.
                throw;
            }
            catch (RepositoryServiceException ex)
            {
                if (ex.InnerException != null)
                {
                    throw new RuleException(ex.InnerException.Message, ex.InnerException);
                }
                else if (ex is IxbeLixCatalogException && (((IxbeLixCatalogException)ex).Error == IxbeLixCatalogError.DefNameIsNotUnique))
                {
                    // A duplicate schema name gets its own message. Neither this exception nor its
                    // inner exception is attached to it.
                    throw new RuleException(string.Format(ResourceLoader.GetString(ResourceStrings.Schema_Name_Already_Exists), ((IxbeLixCatalogException)ex).Def.DefType.Name));
                }
                throw;
            }
            catch (RuleException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RuleException(CatalogOutputMessages.GetMessage(ex), ex);
            }
        }

        /// <summary>
        /// Integrates the entity ruleset into the current rule app. For the given schema def checks the logical names of the dependent rule set entities.
        /// </summary>
        /// <remarks>Please note that this method doesn't add an entity if the selected shareddef doesn't exist as entity.</remarks>
        /// <param name="ruleapp">The rule application acting as the target for shared defs.</param>
        /// <param name="rulesetCollection">The rule sets to integrate, keyed to their owning entity or field.</param>
        [Obfuscation]
        internal static RuleApplicationDef IntegrateMatchingEntityRuleset(RuleApplicationDef ruleapp,
            Dictionary<IContainsRuleElements, RuleRepositoryDefBase> rulesetCollection)
        {
            // A null or empty collection returns the app unchanged. Entity rule sets are attached
            // before context rule sets.
            if (rulesetCollection == null || rulesetCollection.Count == 0)
            {
                return ruleapp;
            }
            IntegrateEntityRulesets(ruleapp, rulesetCollection);
            IntegrateContextRulesets(ruleapp, rulesetCollection);
            return ruleapp;
        }

        /// <summary>
        /// Integrates the matching data element collection from resulting rule app to the target rule app.
        /// </summary>
        [Obfuscation]
        internal static RuleApplicationDef IntegrateMatchingEntityDataElement(RuleApplicationDef ruleapp,
            IEnumerable<RuleRepositoryDefBase> dataElementCollection)
        {
            // A null or empty collection returns the app unchanged.
            if (dataElementCollection == null || !dataElementCollection.Any())
            {
                return ruleapp;
            }
            IntegrateEntityDataElements(ruleapp, dataElementCollection);
            return ruleapp;
        }

        /// <summary>
        /// Merges the checked out defs with the current instance reference of the rule application.
        /// </summary>
        [Obfuscation]
        internal static RuleApplicationDef MergeCheckedOutDefs(List<RuleRepositoryDefBase> checkedOutDefs, RuleApplicationDef ruleapp)
        {
            if (checkedOutDefs == null)
            {
                return ruleapp;
            }

            // Each checked-out def replaces the instance with the same guid at the same index in
            // its parent collection, so sibling order is kept. A guid missing from the app aborts
            // the merge with a RuleException, and defs already replaced before it stay replaced.
            checkedOutDefs.ForEach(delegate(RuleRepositoryDefBase def)
                                       {
                                           RuleRepositoryDefBase refDef = ruleapp.LookupItem(def.Guid);
                                           if (refDef == null)
                                           {
                                               throw new RuleException("Failed to locate def ixbelix app " + def.Guid.ToString());
                                           }
                                           // The rule app container itself is never replaced.
                                           if ((refDef is RuleApplicationDef))
                                           {
                                               return;
                                           }
                                           if (refDef.ParentCollection != null)
                                           {
                                               int index = refDef.ParentCollection.IndexOf(refDef);
                                               RuleRepositoryDefCollection col = refDef.ParentCollection;
                                               col.Remove(refDef);
                                               // The incoming def's parent is cleared first so the
                                               // collection insert can adopt it.
                                               def.SetParent(null); //Make sureit does not have a parent but is free to go thru add in del.
                                               col.Insert(index, def);
                                               return;
                                           }
                                           // Defs held outside a collection are handled only for
                                           // categories. Any other parentless-collection def is
                                           // left as it is.
                                           if (refDef.ParentCollection == null && refDef.Parent != null)
                                           {
                                               if (refDef is CategoryDef)
                                               {
                                                   refDef.SetParent(null); //Make sureit does not have a parent but is free to go thru add in delegate.
                                                   refDef.SetParent(def);
                                               }
                                           }
                                       }
                    );
            return ruleapp;
        }

        /// <summary>
        /// Check for the catalogState and return a bool value indicating if the Permission menu should be disabled/enabled and corresponding message to be shown on tooltip or dialog box
        /// </summary>
        /// <param name="ruleapp">The Main ruleapp instance to check catalog state</param>
        /// <param name="def">The owner ruleRepositoryDefBase object on which we are checking</param>
        /// <param name="message">The message to be shown as appropriate</param>
        [Obfuscation]
        internal static bool CanEditPermissions(RuleApplicationDef ruleapp, RuleRepositoryDefBase def, out string message)
        {
            message = string.Empty;
            var ixbeLixAppContainerMustBeCheckedOut = ResourceLoader.GetString(ResourceStrings.RuleAppContainerCheckoutMessage);
            var ruleAppCheckoutMessage = ResourceLoader.GetString(ResourceStrings.RuleAppCheckoutMessage);
            var defCheckoutMessage = ResourceLoader.GetString(ResourceStrings.DefCheckoutMessage);
            bool isRuleAppCheckedIn = ruleapp.CatalogState == CatalogState.CheckedIn;
            bool isSchemaCheckedIn = ruleapp.SchemaCatalogState == CatalogState.CheckedIn;

            // Schema-owned defs need the schema checked out, and containers need the rule app
            // checked out. The checks run in order and the first failing one supplies the message.
            if (def is EntityDef || def is SchemasRootDef || def is EntityRootDef ||
                def is FieldDef || def is CalcDef)
            {
                if (isSchemaCheckedIn)
                {
                    message = ixbeLixAppContainerMustBeCheckedOut;
                    return false;
                }
            }

            if (def is RuleApplicationDef || def is DataElementsRootDef || def is EndPointsRootDef ||
                def is RuleSetFolderDef)
            {
                //Just Checking if its vocabulary
                if (def is RuleSetFolderDef && StringCompare.AreEqual(def.AuthoringContextName, "Vocabulary", true))
                {
                    if (isRuleAppCheckedIn)
                    {
                        message = ruleAppCheckoutMessage;
                        return false;
                    }
                }
                if (isRuleAppCheckedIn)
                {
                    message = ruleAppCheckoutMessage;
                    return false;
                }
            }
            if (def is RuleSetDef && def.CatalogState != CatalogState.CheckedOut)
            {
                message = string.Format(defCheckoutMessage, def.Name);
                return false;
            }
            if (def is VocabularyDef && def.Parent != null)
            {
                if (def.Parent is EntityDef)
                {
                    if (isSchemaCheckedIn)
                    {
                        message = ixbeLixAppContainerMustBeCheckedOut;
                        return false;
                    }
                }
                if (def.Parent is RuleSetDef && def.Parent.CatalogState != CatalogState.CheckedOut)
                {
                    message = string.Format(defCheckoutMessage, def.Parent.Name);
                    return false;
                }
                if (def.Parent is RuleApplicationDef)
                {
                    if (isRuleAppCheckedIn)
                    {
                        message = ruleAppCheckoutMessage;
                        return false;
                    }
                }
            }
            // Rule elements other than rule sets need their enclosing rule set checked out. Parent
            // must be non-null here.
            if (!(def is RuleSetDef) && def.GetType().IsSubclassOf(typeof(RuleElementDef)))
            {
                if (def.Parent.ThisRuleSet != null && def.Parent.ThisRuleSet.CatalogState != CatalogState.CheckedOut)
                {
                    message = string.Format(defCheckoutMessage, def.Parent.Name);
                    return false;
                }
            }
            if (def.GetType().IsSubclassOf(typeof(DataElementDef)))
            {
                if (((DataElementDef)def).IsCatalogSchema)
                {
                    if (isSchemaCheckedIn)
                    {
                        message = ixbeLixAppContainerMustBeCheckedOut;
                        return false;
                    }
                }
                else if (def.CatalogState != CatalogState.CheckedOut)
                {
                    message = string.Format(defCheckoutMessage, def.Name);
                    return false;
                }
            }
            // End points that are part of the catalog schema depend on the schema checkout. All
            // others need their own checkout.
            if (def is DatabaseConnection || def is WebServiceDef || def is AssemblyDef ||
                def is XmlDocumentPathDef || def is SendMailServerDef || def is XmlSchemaDef || def is WorkflowDef)
            {
                var endPointDef = false;
                if (def is WebServiceDef)
                {
                    endPointDef = ((WebServiceDef)def).IsCatalogSchema;
                }
                else if (def is AssemblyDef)
                {
                    endPointDef = ((AssemblyDef)def).IsCatalogSchema;
                }
                else if (def is XmlDocumentPathDef)
                {
                    endPointDef = ((XmlDocumentPathDef)def).IsCatalogSchema;
                }
                else if (def is DatabaseConnection)
                {
                    endPointDef = ((EndPointDef) def).IsCatalogSchema;
                }
                else if (def is XmlSchemaDef)
                {
                    endPointDef = ((XmlSchemaDef)def).IsCatalogSchema;
                }
                if (endPointDef)
                {
                    if (isSchemaCheckedIn)
                    {
                        message = ixbeLixAppContainerMustBeCheckedOut;
                        return false;
                    }
                }
                else if (def.CatalogState != CatalogState.CheckedOut)
                {
                    message = string.Format(defCheckoutMessage, def.Name);
                    return false;
                }
            }
            if (def is CategoryDef && def.CatalogState != CatalogState.CheckedOut)
            {
                message = string.Format(defCheckoutMessage, def.Name);
                return false;
            }
            if (def is UdfLibraryDef && def.CatalogState != CatalogState.CheckedOut)
            {
                message = string.Format(defCheckoutMessage, def.Name);
                return false;
            }
            // A UDF needs its library checked out. Parent must be non-null here.
            if (def is UdfDef && def.Parent.CatalogState != CatalogState.CheckedOut)
            {
                message = string.Format(defCheckoutMessage, def.Parent.Name);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check for the catalogState of ruleapp and return a bool value indicating if the Permission menu should be disabled/enabled and corresponding message to be shown on tooltip or dialog box
        /// </summary>
        /// <param name="ruleapp">The Main ruleapp instance to check catalog state</param>
        /// <param name="message">The message to be shown as appropriate</param>
        [Obfuscation]
        internal static bool CanEditSchemaPermissions(RuleApplicationDef ruleapp, out string message)
        {
            message = string.Empty;
            var schemaMustBeCheckedOut = ResourceLoader.GetString(ResourceStrings.RuleAppContainerCheckoutMessage);
            if (ruleapp.SchemaCatalogState == CatalogState.CheckedIn)
            {
                message = schemaMustBeCheckedOut;
                return false;
            }
            return true;
        }

        [Obfuscation]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static CallMetaData IsInsertOperationAllowed(RuleRepositoryDefBase mainRuleAppDef,
                                                                    RuleRepositoryDefBase defToInsert, 
                                                                    RuleRepositoryDefBase parentNodeModel,
                                                                    CallMetaData metaData, bool isSchema)

        {
            var ixbeLixCheckoutSchemaMessage = "Please check out the following to perform this operation: " +
                                              "\r\n  - Rule Application ";
            var ruleApp = mainRuleAppDef as RuleApplicationDef;
            if (ruleApp == null)
            {
                metaData.Message = ixbeLixCheckoutSchemaMessage;
                metaData.Output = false;
                return metaData;
            }
            var isRuleAppCheckedIn = ruleApp.CatalogState == CatalogState.CheckedIn || ruleApp.CatalogState == CatalogState.None;
            var isRuleAppCheckedOutElsewhere = ruleApp.CatalogState == CatalogState.CheckedOutByOtherUsers;
            var isSchemaCheckedInOrCheckedOutElsewhere = (ruleApp.SchemaCatalogState == CatalogState.CheckedIn || ruleApp.SchemaCatalogState == CatalogState.None ||
                                                  ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers);
            
            // The conditional makes a type match either exactly or as a subclass of one of the
            // checkout-capable types. Inserting such a managed def is governed by the rule app's
            // state. All other defs go through the else branch, which looks at the def's parent.
            if (ValidCheckoutDefTypes.Exists(defType => (defType == defToInsert.GetType()) 
                ? defType == defToInsert.GetType() : defToInsert.GetType().IsSubclassOf(defType)))
            {
                // Checks run in priority order and the first failing one wins. Another user's
                // checkout of the app is reported before the app's checked-in state.
                if (isRuleAppCheckedOutElsewhere)
                {
                    metaData.Message = string.Format("Other User has checked out the Rule Application. You need to Check out the Rule Application to continue.");
                    metaData.Output = false;
                    return metaData;
                }
                if (defToInsert.CatalogState == CatalogState.CheckedOutByOtherUsers)
                {
                    metaData.Message = string.Format("Other User has checked out the Def. Cannot perform this operation.");
                    metaData.Output = false;
                    return metaData;
                }
                // Unlike isRuleAppCheckedIn, this test alone does not catch the None state. A
                // disconnected app passes it and reaches the later checks.
                if (mainRuleAppDef.CatalogState == CatalogState.CheckedIn)
                {
                    metaData.Message = ixbeLixCheckoutSchemaMessage;
                    metaData.Output = false;
                    metaData.RuleRepositoryDefBase = ruleApp;
                    return metaData;
                }
                if (defToInsert is RuleApplicationDef)
                {
                    if (isRuleAppCheckedIn)
                    {
                        metaData.Message = ixbeLixCheckoutSchemaMessage;
                        metaData.Output = false;
                        return metaData;
                    }
                }
                // Parents in the Added state are skipped because they do not exist in the catalog
                // yet and so cannot require a schema checkout.
                if (mainRuleAppDef.CatalogState == CatalogState.CheckedOut && parentNodeModel.CatalogState != CatalogState.Added)
                {
                    if (parentNodeModel is EntityRootDef || parentNodeModel is EntityDef
                        || parentNodeModel is FieldDef || parentNodeModel is CalcDef)
                    {
                        if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                            metaData.Output = false;
                            return metaData;
                        }
                        if (isSchemaCheckedInOrCheckedOutElsewhere)
                        {
                            // The trailing period is trimmed before the message is placed into
                            // SchemaCheckOutAlsoRequiredFormat, which appends a schema line to the
                            // list.
                            ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                            metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }
                if (isSchema)
                {
                    if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                    {
                        metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isSchemaCheckedInOrCheckedOutElsewhere)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        return metaData;
                    }
                }
                if (defToInsert is AssemblyDef || defToInsert is XmlSchemaDef)
                {
                    if (defToInsert.IsSchemaElement)
                    {
                        if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                            metaData.Output = false;
                            return metaData;
                        }
                        if (isSchemaCheckedInOrCheckedOutElsewhere)
                        {
                            ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                            metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }
                if (defToInsert is DatabaseConnection && parentNodeModel.IsSchemaElement)
                {
                    if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                    {
                        metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isSchemaCheckedInOrCheckedOutElsewhere)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        return metaData;
                    }
                }
                // A rule element other than a rule set needs its enclosing rule set checked out by
                // this user. Elements outside any rule set skip this check.
                if (!(defToInsert is RuleSetDef) && defToInsert.GetType().IsSubclassOf(typeof(RuleElementDef)))
                {
                    if (parentNodeModel.ThisRuleSet != null)
                    {
                        if (parentNodeModel.ThisRuleSet.CatalogState == CatalogState.CheckedIn)
                        {
                            metaData.Message = string.Format(CheckoutItemFormat, parentNodeModel.ThisRuleSet.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                        if (parentNodeModel.ThisRuleSet.CatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(DefCheckedOutElsewhereFormat, parentNodeModel.ThisRuleSet.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }
            }
            else
            {
                if (defToInsert is UdfDef)
                {
                    // A UDF is governed by its library, never by the schema, so the caller's
                    // isSchema flag is overridden.
                    isSchema = false;
                    if (parentNodeModel != null)
                    {
                        if (parentNodeModel.CatalogState == CatalogState.CheckedIn)
                        {
                            metaData.Message = string.Format(CheckoutItemFormat, parentNodeModel.Name);
                            metaData.Output = false;
                            metaData.RuleRepositoryDefBase = parentNodeModel;
                            return metaData;
                        }
                        if (parentNodeModel.CatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(DefCheckedOutElsewhereFormat, parentNodeModel.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }

                // When the app is checked in, the nearest catalog-managed ancestor decides. Its
                // checked-in state blocks the insert, and it is returned so the caller can offer
                // to check it out.
                if (mainRuleAppDef.CatalogState == CatalogState.CheckedIn && parentNodeModel != null)
                {
                    if (defToInsert is EntityDef && parentNodeModel is RuleSetDef)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        return metaData;
                    }
                    var managedElement = GetParentManagedElement(mainRuleAppDef, parentNodeModel);
                    if (managedElement.CatalogState == CatalogState.CheckedIn)
                    {
                        metaData.Message = string.Format(CheckoutItemFormat, managedElement.Name);
                        metaData.Output = false;
                        metaData.RuleRepositoryDefBase = managedElement;
                        return metaData;
                    }
                }

                var vocabularyDef = defToInsert as VocabularyDef;
                if (vocabularyDef != null)
                {
                    if (vocabularyDef.Parent is RuleApplicationDef)
                    {
                        isSchema = false;
                        if (isRuleAppCheckedIn)
                        {
                            metaData.Message = ixbeLixCheckoutSchemaMessage;
                            metaData.Output = false;
                            return metaData;
                        }
                        if (isRuleAppCheckedOutElsewhere)
                        {
                            metaData.Message = string.Format("Other User has checked out the Rule Application. " +
                                                             "You need to Check out the Rule Application to continue.");
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                    else if (vocabularyDef.Parent is EntityDef)
                    {
                        // Vocabulary under an entity belongs to the schema, so the schema checks
                        // further down apply to it.
                        isSchema = true;
                    }
                    else if (vocabularyDef.Parent is RuleSetDef)
                    {
                        if (vocabularyDef.Parent.CatalogState == CatalogState.CheckedIn)
                        {
                            metaData.Message = string.Format(CheckoutItemFormat, vocabularyDef.Parent.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                        if (vocabularyDef.Parent.CatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(DefCheckedOutElsewhereFormat, vocabularyDef.Parent.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }

                if (defToInsert is EntityDef || defToInsert is EntityRootDef ||
                    defToInsert is FieldDef || defToInsert is CalcDef)
                {
                    if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                    {
                        metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isSchemaCheckedInOrCheckedOutElsewhere)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        metaData.RuleRepositoryDefBase = ruleApp;
                        return metaData;
                    }
                }

                if (!(defToInsert is RuleSetDef) && defToInsert.GetType().IsSubclassOf(typeof(RuleElementDef)))
                {
                    if (parentNodeModel.ThisRuleSet != null)
                    {
                        if (parentNodeModel.ThisRuleSet.CatalogState == CatalogState.CheckedIn)
                        {
                            metaData.Message = string.Format(CheckoutItemFormat, parentNodeModel.ThisRuleSet.Name);
                            metaData.Output = false;
                            metaData.RuleRepositoryDefBase = parentNodeModel.ThisRuleSet;
                            return metaData;
                        }
                        if (parentNodeModel.ThisRuleSet.CatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(DefCheckedOutElsewhereFormat, parentNodeModel.ThisRuleSet.Name);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }

                if (defToInsert is RuleSetFolderDef)
                {
                    if (isRuleAppCheckedIn)
                    {
                        metaData.Message = ixbeLixCheckoutSchemaMessage;
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isRuleAppCheckedOutElsewhere)
                    {
                        metaData.Message = string.Format("Other User has checked out the Rule Application. " +
                                                         "You need to Check out the Rule Application to continue.");
                        metaData.Output = false;
                        return metaData;
                    }
                }
                if (isSchema)
                {
                    if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                    {
                        metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isSchemaCheckedInOrCheckedOutElsewhere)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        return metaData;
                    }
                }

                if (defToInsert is AssemblyDef || defToInsert is XmlSchemaDef)
                {
                    if (defToInsert.IsSchemaElement)
                    {
                        if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                        {
                            metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                            metaData.Output = false;
                            return metaData;
                        }
                        if (isSchemaCheckedInOrCheckedOutElsewhere)
                        {
                            ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                            metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                            metaData.Output = false;
                            return metaData;
                        }
                    }
                }
                if (defToInsert is DatabaseConnection && parentNodeModel.IsSchemaElement)
                {
                    if (ruleApp.SchemaCatalogState == CatalogState.CheckedOutByOtherUsers)
                    {
                        metaData.Message = string.Format(SchemaCheckedOutElsewhereFormat);
                        metaData.Output = false;
                        return metaData;
                    }
                    if (isSchemaCheckedInOrCheckedOutElsewhere)
                    {
                        ixbeLixCheckoutSchemaMessage = ixbeLixCheckoutSchemaMessage.TrimEnd('.');
                        metaData.Message = string.Format(SchemaCheckOutAlsoRequiredFormat, ixbeLixCheckoutSchemaMessage);
                        metaData.Output = false;
                        return metaData;
                    }
                }
            }
            // Reaching here means no rule blocked the insert.
            metaData.Output = true;
            return metaData;
        }
    }
}
