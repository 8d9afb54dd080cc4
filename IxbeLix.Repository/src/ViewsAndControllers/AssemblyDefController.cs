/*
 * Lets a user import the classes of a .NET assembly into an assembly end point, choose which of
 * them become entities or function libraries, and apply that choice. Import loads the assembly in
 * a temporary application domain, builds class descriptions there, and marks the classes that
 * selected members depend on. It gives new classes aliases that do not clash, carries over the
 * choices from the previous import, and drops unavailable members. Apply runs on the model as the
 * user left it: it turns off members whose types are not selected, runs the shared schema apply
 * for schema end points, and prunes classes and methods that are not used. Several steps
 * temporarily set static defaults on the class description types and reset them in finally blocks,
 * so those defaults are shared by every import in the domain while a call runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.ComponentModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using System.IO;
using System.Security.Policy;
using System.Runtime.CompilerServices;

namespace IxbeLix.Repository.ViewsAndControllers
{
    /// <summary>
    /// Controller over an AssemblyDef model and an optional IAssemblyDefView; the view is null when
    /// the controller is used without a user interface.
    /// </summary>
    [Serializable]
    public class AssemblyDefController : RuleDefController, ISchemaEndpointControllerInternal, ISchemaEndPointController
    {
        EntityDefsInfo ISchemaEndpointControllerInternal.OnEntryEntityDefsInfo
        {
            get { return _onEntryEntityDefsInfo; }
            set { _onEntryEntityDefsInfo = value; }
        }
        private EntityDefsInfo _onEntryEntityDefsInfo;

        public AssemblyDefController(IxbeLix.Repository.EndPoints.AssemblyDef model)
            : this(model, null)
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public AssemblyDefController(IxbeLix.Repository.EndPoints.AssemblyDef model, IAssemblyDefView view)
            : base(model, view)
        {
            // Keeps an XML-serialized copy of the entity infos as they were when the controller
            // was created, exposed only through the internal interface.
            var clone = XmlSerializationUtility.Copy(model.EntityDefsInfo);
            ((ISchemaEndpointControllerInternal)this).OnEntryEntityDefsInfo = clone;
        }

        public new IxbeLix.Repository.EndPoints.AssemblyDef Model { get { return (IxbeLix.Repository.EndPoints.AssemblyDef)base.Model; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        private new IAssemblyDefView View { get { return (IAssemblyDefView)base.View; } }

        /// <summary>
        /// The items argument exists for the shared schema end point interface; for an assembly the
        /// classes already held by the model are what get applied.
        /// </summary>
        public virtual string[] Apply(IxbeLix.Repository.EndPoints.ISchemaEndPointImportedItems items)
        {
            // The Model is always used here, so no explicit items may be passed in.
            if (items != null)
                throw new RuleException("items must be null - Model is always used.");

            return Apply();
        }

        public virtual string[] Apply()
        {
            // Assigning the collection to itself goes through the setter, which recalculates the
            // entity infos derived from the classes as they are now selected.
            Model.ClassInfos = Model.ClassInfos;

            // The scan stops at the first class marked as a function library. Classes before it
            // have their members checked; classes after it are not, and the schema apply below is
            // skipped for the whole end point.
            var containsFuncLib = false;
            foreach (var cls in Model.ClassInfos)
            {
                if (cls.IsFunctionLibrary)
                {
                    containsFuncLib = true;
                    break;
                }
                // A field whose type maps to an entity is turned off unless that class is in the
                // collection and is either selected as an entity or mapped to a primitive type.
                foreach (var field in cls.Fields)
                {
                    if (field.IsDataEntityType)
                    {
                        var clsOfField = Model.ClassInfos.GetByFullName(field.ElementTypeName);
                        if (clsOfField == null || (clsOfField.IsEntity == false && clsOfField.UseIntrinsicType == false))
                            field.Include = false;
                    }
                }
                foreach (var prop in cls.Properties)
                {
                    if (prop.IsDataEntityType)
                    {
                        var clsOfField = Model.ClassInfos.GetByFullName(prop.ElementTypeName);
                        if (clsOfField == null || (clsOfField.IsEntity == false && clsOfField.UseIntrinsicType == false))
                            prop.Include = false;
                    }
                }

                // A method is not removed here. It is only flagged unusable when its return type
                // or any parameter uses a class that is unknown, unselected and not intrinsic.
                foreach (var method in cls.Methods)
                {
                    foreach (string typeName in method.GetAllDataEntityTypes())
                    {
                        var clsOfField = Model.ClassInfos.GetByFullName(typeName);
                        if (clsOfField == null || (clsOfField.IsEntity == false && clsOfField.UseIntrinsicType == false))
                        {
                            method.IsUsable = false;
                            break;
                        }
                    }
                }
            }

            var lst = new List<string>();
            // Only a pure schema end point goes through the shared apply. Both sync dates are then
            // set to the last import date, and the controller is marked as needing a save.
            if (containsFuncLib == false)
            {
                lst.AddRange(SchemaEndPointControllerCommon.Apply(Model, this));
                Model.LastImportInfo.LastSyncImportDateTime = Model.LastImportInfo.LastImportDateTime;
                Model.LastImportInfo.LastSyncDateTime = Model.LastImportInfo.LastSyncImportDateTime;
                IsAlreadySavedState = false;
            }

            // Prune
            var resultingClasses = new IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection();
            // A class survives pruning only when it is an entity, a function library or mapped to
            // a primitive type. Its methods are cut down to the included ones before it is kept.
            foreach (var cls in Model.ClassInfos)
            {
                if (cls.IsEntity || cls.IsFunctionLibrary || cls.UseIntrinsicType)
                {
                    RemoveNonSelectedMethodInfos(cls);
                    resultingClasses.Add(cls);
                }
            }

            // Assigning through the setter recalculates the entity infos again, this time from the
            // pruned classes.
            Model.ClassInfos = resultingClasses;
            if (View != null)
                View.ClassInfos = resultingClasses;

            // Every entity of the rule app drops its cached link to an external schema, so it is
            // resolved again against the changed end point.
            foreach (EntityDef entityDef in this.Model.ThisRuleApp.Entities)
                entityDef.ResetExternalSchemaDef();

            return lst.ToArray();
        }

        /// <summary>
        /// The Methods array is replaced only when at least one method is not included. Otherwise
        /// the existing array instance stays in place.
        /// </summary>
        internal static void RemoveNonSelectedMethodInfos(IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo cls)
        {
            var newMeths = cls.Methods.Where(meth => meth.Include).ToList();
            if (newMeths.Count != cls.Methods.Length)
                cls.Methods = newMeths.ToArray();
        }

        public void CheckAllSelectedDependentEntities(EntityDefInfo aJustSelectedEntity)
        {
            // Always throws. Assembly end points must use the overload that takes a class
            // description.
            throw new RuleException("Not implemented - must use 'AssemblyDef.ClassInfo aJustSelectedClass' overload");
        }

        /// <summary>
        /// Clears both selection flags on every class. UseIntrinsicType is left as it is, so
        /// intrinsic classes still survive the pruning in Apply.
        /// </summary>
        public void DeSelectAllClasses()
        {
            foreach (var cls in this.Model.ClassInfos)
            {
                cls.IsEntity = false;
                cls.IsFunctionLibrary = false;
            }
        }

        public void SelectAllFunctionLibraryClasses()
        {
            if (this.Model.SchemaIsActivated)
                throw new RuleException("SelectAllFunctionLibraryClasses() may be called only for a function library, not a schema endpoint.");
            foreach (var cls in this.Model.ClassInfos)
            {
                // Classes with no static method get their flag cleared, not just left alone, so
                // this also deselects them.
                cls.IsFunctionLibrary = cls.IsUsableFunctionLibrary;
            }
        }

        public void CheckAllSelectedDependentEntities(IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo aJustSelectedClass)
        {
            // The class is marked as an entity before the entity infos are recalculated, so the
            // new infos include it. The walk then starts with an empty list of checked type names.
            aJustSelectedClass.IsEntity = true;
            this.Model.ClassInfos = this.Model.ClassInfos; // intentionally ugly - it recalcs the properties.

            var classesChecked = new List<object>();
            CheckAllSelectedDependentClasses(this.Model.ClassInfos, classesChecked, aJustSelectedClass);
        }

        public void CheckAllEntitiesReferencedByCurrentlySelectedMembers()
        {
            // Checks included members in one pass over the classes in collection order. A class
            // marked as an entity here has its own members checked only if it comes later in the
            // collection than the class that marked it.
            foreach (var cls in this.Model.ClassInfos)
            {
                if (cls.IsEntity == false)
                    continue;

                foreach (var fld in cls.Fields)
                {
                    if (fld.Include == false)
                        continue;
                    if (fld.IsDataEntityType == false)
                        continue;
                    // Looks up the member's FullTypeName. Classes are only ever switched on here,
                    // never off.
                    var peerCls = this.Model.ClassInfos.GetByFullName(fld.FullTypeName);
                    if (peerCls != null && peerCls.IsEntity == false)
                        peerCls.IsEntity = true;
                }

                foreach (var prop in cls.Properties)
                {
                    if (prop.Include == false)
                        continue;
                    if (prop.IsDataEntityType == false)
                        continue;
                    var peerCls = this.Model.ClassInfos.GetByFullName(prop.FullTypeName);
                    if (peerCls != null && peerCls.IsEntity == false)
                        peerCls.IsEntity = true;
                }

                foreach (var meth in cls.Methods)
                {
                    if (meth.Include == false)
                        continue;
                    foreach (var param in meth.Parameters)
                    {
                        if (param.IsDataEntityType == false)
                            continue;
                        var peerCls = this.Model.ClassInfos.GetByFullName(param.FullTypeName);
                        if (peerCls != null && peerCls.IsEntity == false)
                            peerCls.IsEntity = true;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point of the recursive walk. It supplies the collection of newly marked classes
        /// that the recursion appends to.
        /// </summary>
        private static void CheckAllSelectedDependentClasses(
            IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection allClasses,
            List<object> classesChecked,
            IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo aJustSelectedClass)
        {
            var newlyCheckedClasses = new IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection();
            CheckAllSelectedDependentClasses(allClasses, classesChecked, newlyCheckedClasses, aJustSelectedClass);
        }

        /// <summary>
        /// Walks from one class to the classes its included members and methods use, marking each
        /// as an entity. classesChecked holds type names already visited, which ends the recursion
        /// on classes that refer to each other. Classes mapped to a primitive type are never marked
        /// or descended into.
        /// </summary>
        private static void CheckAllSelectedDependentClasses(
            IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection allClasses,
            List<object> classesChecked,
            IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection newlyCheckedClasses,
            IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo aJustSelectedClass)
        {
            var items = new IxbeLix.Repository.EndPoints.AssemblyDef.StateCollection(aJustSelectedClass.Fields);
            items.AddRange(aJustSelectedClass.Properties);

            foreach (IxbeLix.Repository.EndPoints.AssemblyDef.StateBase item in items)
            {
                if (item.Include == false)
                    continue;

                if (item.IsDataEntityType == false)
                    continue;

                // For a collection the member type is followed, e.g. a List<Order> property leads
                // to the Order class.
                var typeName = item.IsCollectionType() ? item.CollectionMemberTypeName : item.FullTypeName;

                // A member whose type has no class description is turned off. A known class is
                // visited once; the walk recurses into it only when it was not already an entity.
                var cls = allClasses.GetByFullName(typeName);
                if (cls == null)
                    item.Include = false;
                else if (cls.UseIntrinsicType == false
                    && !classesChecked.Contains(typeName))
                {
                    classesChecked.Add(typeName);
                    if (cls.IsEntity == false)
                    {
                        cls.IsEntity = true;
                        newlyCheckedClasses.Add(cls);
                        CheckAllSelectedDependentClasses(allClasses, classesChecked, newlyCheckedClasses, cls);
                    }
                }
            }

            // Only included methods are considered. A method is skipped when any of its entity
            // types has no class description, or when all of them are in framework namespaces.
            foreach (var meth in aJustSelectedClass.Methods)
            {
                if (meth.Include == false)
                    continue;

                var entTypes = meth.GetAllDataEntityTypes();
                var containedNonSystemType = false;
                var unknownTypeFound = false;
                foreach (string typeName in entTypes)
                {
                    if (ReflectionUtils.IsFrameworkNamespace(typeName) == false)
                        containedNonSystemType = true;

                    var meth_cls = allClasses.GetByFullName(typeName);
                    if (meth_cls == null)
                    {
                        unknownTypeFound = true;
                        break;
                    }
                }
                if (unknownTypeFound)
                    continue;
                if (containedNonSystemType == false)
                    continue;

                // Unlike fields and properties, the walk recurses into a method's classes even
                // when they were already entities, as long as their type name has not been checked
                // in this walk.
                foreach (string typeName in entTypes)
                {
                    var cls = allClasses.GetByFullName(typeName);
                    if (cls == null)
                        meth.IsUsable = false;
                    else if (cls.UseIntrinsicType == false)
                    {
                        if (classesChecked.Contains(typeName))
                            continue;
                        classesChecked.Add(typeName);
                        if (cls.IsEntity == false)
                        {
                            cls.IsEntity = true;
                            newlyCheckedClasses.Add(cls);
                        }
                        CheckAllSelectedDependentClasses(allClasses, classesChecked, newlyCheckedClasses, cls);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the static field, property and XmlIgnore defaults that the class descriptions read
        /// during this import. The finally block resets the field and property defaults to true.
        /// </summary>
        public IxbeLix.Repository.EndPoints.AssemblyDef Import(
            bool isSchemaEndPoint,
            string assemblyName, string assemblyDir, 
            bool updateModel, 
            bool autoSelectAllMethods,
            bool includeFieldsDefault,
            bool includePropertiesDefault,
            bool xmlIgnoreAvailableDefault)
        {
            try
            {
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludeFieldsDefault = includeFieldsDefault;
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludePropertiesDefault = includePropertiesDefault;

                IxbeLix.Repository.EndPoints.AssemblyDef.InfoBase.XmlIgnoreAvailableDefault = xmlIgnoreAvailableDefault;

                return this.Import(isSchemaEndPoint, assemblyName, assemblyDir, updateModel, autoSelectAllMethods);
            }
            finally
            {
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludeFieldsDefault = true;
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludePropertiesDefault = true;
            }
        }

        public IxbeLix.Repository.EndPoints.AssemblyDef Import(
            bool isSchemaEndPoint,
            string assemblyName, string assemblyDir, 
            bool updateModel, 
            bool autoSelectAllMethods)
        {
            try
            {
                // The method include default is static and shared, and it is reset to true even
                // when the import throws.
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassMethodInfo.IncludeDefault = autoSelectAllMethods;
                return this.Import(isSchemaEndPoint, assemblyName, assemblyDir, updateModel);
            }
            finally
            {
                IxbeLix.Repository.EndPoints.AssemblyDef.ClassMethodInfo.IncludeDefault = true;
            }
        }

        public IxbeLix.Repository.EndPoints.AssemblyDef Import(
            bool isSchemaEndPoint,
            string assemblyName, string assemblyDir, 
            bool updateModel)
        {
            string assemblyFullName;
            // An empty directory means the current working directory; other values, including
            // null, are passed on unchanged.
            var tmpDir = assemblyDir;
            if (tmpDir == string.Empty)
                tmpDir = Directory.GetCurrentDirectory();
        
            IxbeLix.Repository.EndPoints.AssemblyDef retVal;
            // With updateModel the results go into the current model. Otherwise they go into a new
            // definition, and isSchemaEndPoint is used only to set that definition's
            // SchemaIsActivated.
            if (updateModel)
                retVal = this.Model;
            else
            {
                retVal = new IxbeLix.Repository.EndPoints.AssemblyDef();
                retVal.SchemaIsActivated = isSchemaEndPoint;
            }

            // Reading the assembly and the function library check both follow the current model's
            // SchemaIsActivated, not the isSchemaEndPoint argument. Reading the assembly also
            // updates the model's assembly name, serializer and rule write settings, even when
            // updateModel is false.
            var newImport = GetClassesFromAssembly(this.Model.SchemaIsActivated, assemblyName, tmpDir, out assemblyFullName);
            IncludeDependentClassesOfIncluded(newImport);
            if (this.Model.SchemaIsActivated == false)
                MarkInvalidFunctionLibMethodsUnUsable(newImport);

            // modelsAliases maps each alias already taken to a class. When the model holds two
            // classes with the same alias, the one in use for this kind of end point wins: an
            // entity for a schema end point, a function library otherwise.
            var modelsAliases = new Hashtable();
            var alreadySeenFullNames = new Hashtable();
            foreach (var modelCls in this.Model.ClassInfos)
            {
                if (modelsAliases.ContainsKey(modelCls.Alias))
                {
                    if ((modelCls.IsEntity && this.Model.SchemaIsActivated)
                        || (modelCls.IsFunctionLibrary && (this.Model.SchemaIsActivated == false)))
                    {
                        modelsAliases[modelCls.Alias] = modelCls;
                    }
                }
                else
                    modelsAliases.Add(modelCls.Alias, modelCls);

                alreadySeenFullNames[modelCls.FullName] = modelCls;
            }

            // Classes already in the model, matched by full name, keep their alias; it is taken
            // over from the old class below. New classes take the next free numbered alias, e.g.
            // with Order and Order2 taken a new Order becomes Order3. New aliases are recorded
            // too, so two new classes never share one.
            foreach (var newItem in newImport)
            {
                if (alreadySeenFullNames.ContainsKey(newItem.FullName) == false)
                {
                    if (modelsAliases.ContainsKey(newItem.Alias))
                    {
                        const int sanityLimit = System.Int32.MaxValue;
                        var foundOne = false;
                        for (var suffix = 2; suffix < sanityLimit; suffix++)
                        {
                            var betterAlias = newItem.Alias + suffix;
                            if (modelsAliases.ContainsKey(betterAlias) == false)
                            {
                                foundOne = true;
                                newItem.Alias = betterAlias;
                                modelsAliases.Add(newItem.Alias, newItem);
                                break;
                            }
                        }
                        if (foundOne == false)
                            throw new RuleException("Could not rename dup alias '" + newItem.Alias + "' after suffixing up to: " + sanityLimit);
                    }
                    else
                        modelsAliases.Add(newItem.Alias, newItem);
                }
            }

            // Carries over the selection, alias and member choices of each class that exists in
            // both the old and the new import. Classes that are no longer in the assembly are
            // dropped.
            foreach (var oldItem in Model.ClassInfos)
            {
                var newCls = newImport.GetByFullName(oldItem.FullName);
                if (newCls != null)
                {
                    newCls.ImportMergeSettings(oldItem);
                }
            }

            // Runs after the merge, so members that are now unavailable are dropped even if they
            // were chosen before.
            RemoveUnavailableImportItems(newImport);

            if (updateModel)
            {
                // The setter rebuilds the entity infos from the new classes. The file path and the
                // import time are recorded only on this path.
                this.Model.ClassInfos = newImport;
                this.Model.LastImportedFileName = assemblyFullName;
                this.Model.LastImportInfo.LastImportDateTime = DateTime.Now;
                return Model;
            }

            retVal.ClassInfos = newImport;
            return retVal;
        }

        private static void IncludeDependentClassesOfIncluded(IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection newImport)
        {
            // Each class that is already selected, as entity or function library, starts its own
            // walk with a fresh visited list. The walk only changes flags and does not add to the
            // collection, so the count stays fixed.
            var count = newImport.Count;
            for (var i = 0; i < count; i++)
            {
                if (newImport[i].Include)
                {
                    var alreadyChecked = new List<object>();
                    CheckAllSelectedDependentClasses(newImport, alreadyChecked, newImport[i]);
                }
            }
        }

        private static void RemoveUnavailableImportItems(IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection newImport)
        {
            for (var i = 0; i < newImport.Count; i++)
            {
                var cls = newImport[i];
                if (cls.Available == false)
                {
                    // Stepping the index back after RemoveAt makes the loop look at the class that
                    // moved into the freed slot.
                    newImport.RemoveAt(i);
                    i--;
                    continue;
                }
                // Members are kept by their Available flag. For fields and properties that flag
                // depends on XmlIgnore and the default set at import.
                var newMeths = new List<IxbeLix.Repository.EndPoints.AssemblyDef.ClassMethodInfo>();
                {
                    var count = cls.Methods.Length;
                    for (var mi = 0; mi < count; mi++)
                        if (cls.Methods[mi].Available)
                            newMeths.Add(cls.Methods[mi]);
                }
                cls.Methods = newMeths.ToArray();

                var newProps = new List<IxbeLix.Repository.EndPoints.AssemblyDef.ClassPropertyInfo>();
                {
                    var count = cls.Properties.Length;
                    for (var mi = 0; mi < count; mi++)
                        if (cls.Properties[mi].Available)
                            newProps.Add(cls.Properties[mi]);
                }
                cls.Properties = newProps.ToArray();

                var newFlds = new List<IxbeLix.Repository.EndPoints.AssemblyDef.ClassFieldInfo>();
                {
                    var count = cls.Fields.Length;
                    for (var mi = 0; mi < count; mi++)
                        if (cls.Fields[mi].Available)
                            newFlds.Add(cls.Fields[mi]);
                }
                cls.Fields = newFlds.ToArray();
            }
        }

        public IxbeLix.Repository.EndPoints.AssemblyDef Import(string assemblyName, string assemblyDir)
        {
            return this.Import(this.Model.SchemaIsActivated, assemblyName, assemblyDir, true);
        }

        public IxbeLix.Repository.EndPoints.AssemblyDef Import(string assemblyPath)
        {
            // For a bare file name such as Orders.dll this passes name Orders and an empty
            // directory, which Import turns into the current directory.
            return this.Import(Path.GetFileNameWithoutExtension(assemblyPath), Path.GetDirectoryName(assemblyPath));
        }

        private void MarkInvalidFunctionLibMethodsUnUsable(IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection newImport)
        {
            foreach (var cls in newImport)
            {
                if (cls.IsFunctionLibrary == false)
                    continue;
                foreach (var meth in cls.Methods)
                {
                    // In a function library a method is usable only if it is static and every
                    // entity type it returns or takes is a selected entity of some assembly schema
                    // end point in the rule app.
                    if (meth.IsStatic == false
                        || AtLeastOneInvalidEntityTypeRefed(meth))
                    {
                        meth.IsUsable = false;
                    }
                }
            }
        }

        private bool AtLeastOneInvalidEntityTypeRefed(IxbeLix.Repository.EndPoints.AssemblyDef.ClassMethodInfo meth)
        {
            if (meth.IsDataEntityType && ModelSchemaContains(meth.ElementTypeName) == false)
                return true;
            return meth.Parameters.Any(param => param.IsDataEntityType && ModelSchemaContains(param.ElementTypeName) == false);
        }

        private bool ModelSchemaContains(string fullTypeName)
        {
            // Without a rule app no type counts as known. Only assembly schema end points are
            // searched, and a class must be marked IsEntity there to count.
            if (this.Model.ThisRuleApp == null)
                return false;
            return this.Model.ThisRuleApp.GetSchemaEndPoints()
                .OfType<IxbeLix.Repository.EndPoints.AssemblyDef>()
                .Select(assyDef => assyDef.ClassInfos.GetByFullName(fullTypeName))
                .Any(cls => cls != null && cls.IsEntity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfoCollection GetClassesFromAssembly(bool isSchemaEndPoint, string assemblyName, string directoryName, out string fullAssemblyLoadedPath)
        {
            // The assembly is loaded in its own application domain whose base is the assembly's
            // directory, so its dependencies resolve from there and it can be unloaded afterwards.
            // Shadow copying is switched off, so no shadow copy directories are set.
            var setup = new AppDomainSetup();
            setup.ApplicationName = "TempAssemblyEndPointDomain";
            setup.ApplicationBase = directoryName;
            setup.ShadowCopyFiles = "false";
            if (!Convert.ToBoolean(setup.ShadowCopyFiles))
                setup.ShadowCopyDirectories = string.Empty;

            var tempDomain = AppDomain.CreateDomain("TempAssemblyEndPointDomain", null, setup);

            string inspectorAssemblyLocation = typeof(IxbeLix.Repository.ViewsAndControllers.AssemblyDefController).GetTypeInfo().Assembly.Location;

            // The inspector is created from this assembly's file inside the temporary domain, and
            // calls on it cross the domain boundary.
            var inspector = (IxbeLix.Repository.EndPoints.AssemblyInspector)tempDomain.CreateInstanceFromAndUnwrap(inspectorAssemblyLocation, typeof(IxbeLix.Repository.EndPoints.AssemblyInspector).FullName);
            try
            {
                inspector.AltDir = AppDomain.CurrentDomain.BaseDirectory;
                string fullFileNameFound;
                // A load failure throws RuleException naming the assembly and the directory. The
                // recorded path combines the requested directory with the file name the inspector
                // found.
                if (! inspector.LoadAssembly(assemblyName, directoryName, out fullFileNameFound))
                    throw new RuleException("Could not load assembly '" + assemblyName + "' from '" + directoryName + "'.");
                fullAssemblyLoadedPath = Path.Combine(directoryName, Path.GetFileName(fullFileNameFound));

                Model.AssemblyName = inspector.AssemblyName;

                // A serializer named by the assembly replaces the model's serializer and locks the
                // choice. A rule write attribute only locks that choice; the value read is stored
                // either way.
                if (inspector.SerializerAttributeFound)
                {
                    Model.SerializerFullName = inspector.SerializerFullName;
                    Model.SupportsSetSerializer = false;
                }

                if (inspector.RuleWriteAllAttributeFound)
                {
                    Model.SupportsSetRuleWriteAll = false;
                }
                Model.RuleWriteAllImportOnly = inspector.RuleWriteAll;
 
                try
                {
                    IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.RuleWriteAllDefault = Model.RuleWriteAllImportOnly;
                    // Static fields are per application domain, so the include and XmlIgnore
                    // defaults are handed to the inspector explicitly rather than read there.
                    inspector.IncludeFieldsDefault = IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludeFieldsDefault;
                    inspector.IncludePropertiesDefault = IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.IncludePropertiesDefault;
                    inspector.XmlIgnoreAvailableDefault = IxbeLix.Repository.EndPoints.AssemblyDef.InfoBase.XmlIgnoreAvailableDefault;

                    var closure = new RequestedTypeClosure(Model.RequestedClasses);
                    // With requested classes, only types whose full name is listed, plus
                    // interfaces, are described. With an empty list every type is offered to the
                    // inspector.
                    var retVal = Model.RequestedClasses.Any()
                        ? inspector.GetClassInfos(isSchemaEndPoint, closure.IsRequestedType)
                        : inspector.GetClassInfos(isSchemaEndPoint, null);

                    if (retVal.Count != 0)
                        retVal.Sort();
                    return retVal;
                }
                finally
                {
                    IxbeLix.Repository.EndPoints.AssemblyDef.ClassInfo.RuleWriteAllDefault = true;
                }
            }
            finally
            {
                // The temporary domain is unloaded on a background task, so the call returns
                // without waiting. Any failure to unload is ignored.
                System.Threading.Tasks.Task.Factory.StartNew(() => 
                {
                    try { AppDomain.Unload(tempDomain); }
                    catch (Exception) { }
                }); 
            }
        }

        /// <summary>
        /// Serializable so that its IsRequestedType method, passed as a delegate, can be copied
        /// into the temporary domain together with the list of names.
        /// </summary>
        [Serializable]
        sealed class RequestedTypeClosure
        {
            readonly List<string> _requestedClasses;
            public RequestedTypeClosure(List<string> requestedClasses)
            {
                this._requestedClasses = requestedClasses;
            }

            public bool IsRequestedType(Type type)
            {
                return type.IsInterface || _requestedClasses.Contains(type.FullName);
            }
        }
    }
}
