/*
 * Imports tables from an OLE DB database into the entity infos of a database end point and applies
 * the chosen ones to the schema. The Import methods read the schema through the connection string
 * and merge it with the entity settings already in the model; the model is replaced only when
 * updateModel is true. ImportEntitiesListOnly reads the same schema without changing the model,
 * for choosing items before a partial import. Apply runs the shared schema apply and then keeps
 * only the selected or data set entities.
 */
using System;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.Versioning;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Rules;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.SchemaOperations;
using System.ComponentModel;

namespace IxbeLix.Repository.ViewsAndControllers
{
    [Serializable]
    public class DatabaseConnectionController : RuleDefController, ISchemaEndpointControllerInternal, ISchemaEndPointController
    {
        EntityDefsInfo ISchemaEndpointControllerInternal.OnEntryEntityDefsInfo
        {
            get { return _onEntryEntityDefsInfo; }
            set { _onEntryEntityDefsInfo = value; }
        }
        private EntityDefsInfo _onEntryEntityDefsInfo;

        public DatabaseConnectionController(IxbeLix.Repository.EndPoints.DatabaseConnection model)
            : this(model, null)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public DatabaseConnectionController(IxbeLix.Repository.EndPoints.DatabaseConnection model, IDatabaseConnectionView view)
            : base(model, view)
        {
            var clone = XmlSerializationUtility.Copy(model.EntityDefsInfo);
            ((ISchemaEndpointControllerInternal)this).OnEntryEntityDefsInfo = clone;
        }

        public new IxbeLix.Repository.EndPoints.DatabaseConnection Model { get { return (IxbeLix.Repository.EndPoints.DatabaseConnection)base.Model; } }

        /// <summary>
        /// The items argument is cast to EntityDefsInfo and replaces the model's entity infos
        /// before applying; null is passed through as well.
        /// </summary>
        public virtual string[] Apply(IxbeLix.Repository.EndPoints.ISchemaEndPointImportedItems items)
        {
            this.Model.EntityDefsInfo = (EntityDefsInfo)items; // which can be null.
            return this.Apply();
        }

        public virtual string[] Apply()
        {
            Model.IsSchemaDefining = true;
            IsAlreadySavedState = false;

            // The saved state flag is cleared both before and after the shared apply.
            var lst = SchemaEndPointControllerCommon.Apply(Model, this).ToArray();
            IsAlreadySavedState = false;
            var newList = new EntityDefInfoCollection();
            foreach (EntityDefInfo entDefInfo in Model.EntityDefsInfo.EntityDefInfos)
            {
                // Each kept entity info is detached from its parent and gets new identifiers
                // before it goes into the new list. When nothing is selected, the old list is left
                // in place.
                if (entDefInfo.IsSelected || entDefInfo.IsDataSet)
                {
                    entDefInfo.SetParent(null);
                    entDefInfo.ReGuid();
                    newList.Add(entDefInfo);
                }
            }
            if (newList.Count > 0)
                Model.EntityDefsInfo.EntityDefInfos = newList;

            return lst;
        }

        public void CheckAllSelectedDependentEntities(EntityDefInfo aJustSelectedEntity)
        {
            SchemaEndPointControllerCommon.CheckAllSelectedDependentEntities(this.Model, aJustSelectedEntity);
        }

        public EntityDefInfo[] ImportEntitiesListOnly()
        {
            // Don't update the model.

            var importer = new DbSchemaImport();
            // Reads the whole schema without a selection. The merge runs in import-all mode and
            // its result is returned as an array.
            var entInfo = importer.ImportOleDbSchema(this.Model.GetOleDbConnString(), null, false, false, true);

            // Merge the prior entity settings of the current project with the newly imported ones.
            // SetParent is not called here; the entities are connected only when passed through Apply().
            entInfo = SchemaUtils.MergePriorEntityWithNew(this.Model.EntityDefsInfo, entInfo, true);
            var asArray = new EntityDefInfo[entInfo.EntityDefInfos.Count];
            for (int i = 0; i < entInfo.EntityDefInfos.Count; i++)
                asArray[i] = entInfo.EntityDefInfos[i];
            return asArray;
        }

        public IxbeLix.Repository.EndPoints.DatabaseConnection Import(bool updateModel)
        {
            return Import(null, updateModel);
        }

        public IxbeLix.Repository.EndPoints.DatabaseConnection Import()
        {
            return Import(true);
        }

        public IxbeLix.Repository.EndPoints.DatabaseConnection Import(EntityDefInfo[] selectedItemsToImport)
        {
            return Import(selectedItemsToImport, true);
        }

        public IxbeLix.Repository.EndPoints.DatabaseConnection Import(EntityDefInfo[] selectedItemsToImport, bool updateModel)
        {
            var importer = new DbSchemaImport();
            var entInfo = importer.ImportOleDbSchema(
                this.Model.GetOleDbConnString(),
                selectedItemsToImport, 
                true,
                this.Model.IgnoreReadonlySettings,
                this.Model.CreateChildFields);

            // A partial import takes place when items are explicitly passed in; otherwise all entities are imported.
            var importAll = selectedItemsToImport == null || selectedItemsToImport.Length == 0;
            // Merge the prior entity settings of the current project with the newly imported ones.
            entInfo = SchemaUtils.MergePriorEntityWithNew(this.Model.EntityDefsInfo, entInfo, importAll);

            if (updateModel)
            {
                if(this.Model == null)
                    throw new RuleException("Model must be non-null when updateModel=true");
                this.Model.EntityDefsInfo = entInfo;
                return this.Model;
            }

            // Without updateModel the merged infos go to a new schema-activated connection, and
            // the current model is left unchanged.
            return new IxbeLix.Repository.EndPoints.DatabaseConnection { SchemaIsActivated = true, EntityDefsInfo = entInfo };
        }
    }
}
