/*
 * Turns authored field definitions into FieldInfo entries on a container type, choosing a path by
 * primitive, complex or entity data and by single value versus collection. Load_Field is the entry
 * point: it creates the field, applies shared settings, then loads calculation, default value,
 * value list, validations and bound-member name in that order. A complex field gets its own
 * container, and that container's child fields are loaded back through Load_Fields and Load_Field,
 * so nesting recurses to any depth. Load_Cascades is a separate pass that finds entity fields by
 * name, so Load_Field must already have run for that container. The two Assign*FieldXmlInfo
 * methods walk a def tree and set XML mapping on the matching fields.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos.Loaders
{
    /// <summary>
    /// Every FieldInfo built from a FieldDef is created through AppendNewFieldInfoFromDef. System
    /// fields such as _parentContainer, _parentContext, _childContext and the __isInvalid flags are
    /// created through AppendNewFieldInfo instead.
    /// </summary>
    internal static class FieldDefLoader
    {
        /// <summary>
        /// Appended to the generated name of a complex collection's member container. For example,
        /// parent container "Order" and collection "Lines" give "Order.Lines$Member".
        /// </summary>
        public const string ComplexCollectionMemberContainerSuffix = "$Member";
        public const string PreviousComplexCollectionMemberContainerSuffix = ".Member";

        /// <summary>
        /// Loading happens in two phases. The type-specific loader first creates the FieldInfo and
        /// its DataType. Only then do the follow-up loaders run, because they read the field's
        /// DataType, name, parent container and source def. Any failed authoring check returns
        /// early, and in that case no follow-up settings are applied to the def.
        /// </summary>
        internal static void Load_Field(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo containerDataType, FieldDef fieldDef)
        {
            // A false result stops loading before any FieldInfo is added, so nothing for this def
            // appears on the container. The last argument labels the def as a "Collection" or a
            // "Field".
            if (!engine.AuthoringErrorCheckers.Ensure_IsValidElementName(fieldDef.Name, fieldDef.IsCollection, fieldDef, fieldDef.IsCollection ? "Collection" : "Field"))
            {
                return;
            }
            FieldInfo leafFieldInfo;

            // Primitive types are tested first. Complex and entity defs only reach their branches
            // when the data type is not a supported primitive.
            if (engine.DataTypes.IsSupportedPrimitiveRepositoryDataType(fieldDef.DataType))
            {
                if (fieldDef.IsCollection)
                {
                    leafFieldInfo = Load_Primitive_Collection(engine, containerDataType, fieldDef);
                }
                else
                {
                    leafFieldInfo = Load_Primitive_Field(engine, containerDataType, fieldDef);
                }
            }
            else if (fieldDef.DataType == DataType.Complex)
            {
                // Complex child fields are checked before any container is created, so an invalid
                // or duplicate child leaves no half-built container behind.
                if (!engine.AuthoringErrorCheckers.Ensure_ComplexFieldForInvalidAndDuplicateChildren(fieldDef))
                {
                    return;
                }

                if (fieldDef.IsCollection)
                {
                    leafFieldInfo = Load_Complex_Collection(currentTaskFrame, engine, containerDataType, fieldDef);
                }
                else
                {
                    leafFieldInfo = Load_Complex_Field(currentTaskFrame, engine, containerDataType, fieldDef);
                }
            }
            else if (fieldDef.DataType == DataType.Entity)
            {
                if (!engine.AuthoringErrorCheckers.Ensure_EntityFieldForInvalidAndDuplicateChildren(fieldDef))
                {
                    return;
                }

                ContainerInfo entityContainer;
                // The out parameter receives the existing entity container named by
                // DataTypeEntityName. Entity fields point at that shared container rather than
                // getting a new one.
                if (!engine.AuthoringErrorCheckers.Ensure_Property_DataTypeEntityName(fieldDef, fieldDef.DataTypeEntityName, out entityContainer))
                {
                    return;
                }

                if (fieldDef.IsCollection)
                {
                    leafFieldInfo = Load_Entity_Collection(currentTaskFrame, engine, containerDataType, fieldDef, entityContainer);
                }
                else
                {
                    leafFieldInfo = Load_Entity_Field(currentTaskFrame, engine, containerDataType, fieldDef, entityContainer);
                }
            }
            else
            {
                // Any other data type records an authoring error against the def's "DataType"
                // property and adds no field.
                engine.RecordAuthoringError(fieldDef, "DataType", AuthoringErrorMessages.Factory.UnsupportedFieldDatatype(fieldDef.DataType.ToString()));
                return;
            }

            // Stops here, before the shared settings below are applied, if no field came back from
            // the selected loader.
            if (leafFieldInfo == null)
            {
                return;
            }

            leafFieldInfo.DisplayDuringTesting = fieldDef.DisplayDuringTesting;
            // Every field starts with ExecutionModel.None. This must come before Load_Calculation,
            // which switches calculated fields to Infinite.
            leafFieldInfo.ExecutionModel = ExecutionModel.None;
            leafFieldInfo.DisplayName = fieldDef.DisplayName;

            // The metric flag is kept only for primitive fields. A complex or entity def marked as
            // metric ends up with IsMetric false.
            leafFieldInfo.IsMetric = fieldDef.IsMetric && leafFieldInfo.IsPrimitive;
            if (leafFieldInfo.IsMetric)
            {
                // Marks the owning container once any of its fields is a metric. Nothing here ever
                // sets the flag back to false, so a later non-metric field does not clear it.
                containerDataType.ContainsMetricValues = leafFieldInfo.IsMetric;
            }

            engine.Load_Classifications(leafFieldInfo.ParentContainer, leafFieldInfo, leafFieldInfo.Name, fieldDef, fieldDef.Classifications);

            // Load_DefaultValue reads the field's DataType and ParentContainer, and
            // Load_FieldValidations needs the finished field. So these loaders can only run after
            // the type-specific loader above has returned.
            Load_Calculation(engine, leafFieldInfo, fieldDef);
            Load_DefaultValue(currentTaskFrame, engine, leafFieldInfo, fieldDef);
            Load_AssociatedValueList(engine, leafFieldInfo, fieldDef);
            Load_FieldValidations(engine, currentTaskFrame, containerDataType, fieldDef, leafFieldInfo);
            Load_BoundObjectSettings(engine, leafFieldInfo, fieldDef);
        }

        /// <summary>
        /// Adds the field to the container's Values, copies the def's access flags, links the
        /// source def and saves the provider's changes. Callers set DataType afterwards, so
        /// DataType is not yet assigned when this returns.
        /// </summary>
        private static FieldInfo AppendNewFieldInfoFromDef(InfoLoadEngine engine, ContainerInfo containerInfo, FieldDef fieldDef)
        {
            var newField = containerInfo.Values.AddNewField();
            newField.Name = fieldDef.Name;
            newField.ActivationSetting = ActivationSetting.ActiveByDefault;
            newField.StateValueIsReadOnly = fieldDef.ReadOnly;
            newField.StateValueIsWriteOnly = fieldDef.WriteOnly;
            newField.HasAuthoredReadOnlyFlag = fieldDef.RuntimeReadOnly;
            // Only TemporaryState marks the field as temporary. Load_BoundObjectSettings later
            // skips temporary fields.
            if (fieldDef.StateLocation == StateLocation.TemporaryState)
            {
                newField.IsMarkedAsTempField = true;
            }
            engine.CreateSourceDefInfo(fieldDef, newField);
            engine.InfoProvider.SaveChanges();
            return newField;
        }

        /// <summary>
        /// The repository data type is resolved to its primitive DataTypeInfo and then saved again,
        /// now that DataType is set.
        /// </summary>
        private static FieldInfo Load_Primitive_Field(InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef)
        {
            FieldInfo newField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
            newField.DataType = engine.DataTypes.ResolveToPrimitiveDataType(fieldDef.DataType);
            engine.BuildEngine.InfoProvider.SaveChanges();
            return newField;
        }

        /// <summary>
        /// A primitive collection has no container of its own. Its DataType is the array type that
        /// the engine supplies for the resolved primitive type.
        /// </summary>
        private static FieldInfo Load_Primitive_Collection(InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef)
        {
            FieldInfo newCollectionField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
            var fieldDataType = engine.DataTypes.ResolveToPrimitiveDataType(fieldDef.DataType);

            newCollectionField.DataType = engine.EnsureArrayDataTypeFor(fieldDataType);
            return newCollectionField;
        }

        /// <summary>
        /// Creates a dedicated container for this single complex field, named parent plus field
        /// (for example "Customer.Address"). DataType must be assigned before
        /// CreateImplicitParentField runs, because that method reads DataType to find the container
        /// to give a _parentContainer field. Child fields and logic are loaded into the new
        /// container last, so they can already resolve through its vocabulary and parent link.
        /// </summary>
        private static FieldInfo Load_Complex_Field(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef)
        {
            FieldInfo newField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);

            ContainerInfo cinfo = engine.AddNewContainer<ContainerInfo>();
            engine.CreateSourceDefInfo(fieldDef, cinfo);
            cinfo.ActivationSetting = ActivationSetting.ActiveByDefault;
            cinfo.ValueClass = ValueClass.ComplexFieldContainer;
            cinfo.Name = parentContainerInfo.Name + "." + fieldDef.Name;
            newField.DataType = cinfo;
            CreateImplicitParentField(newField);
            // The vocabulary is keyed by the new container's FullName, which depends on the Name
            // set just above.
            cinfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, cinfo.FullName, fieldDef);
            // Recurses through Load_Fields into Load_Field for each active child def, so a complex
            // field nested inside this one repeats this whole path.
            Load_Fields(currentTaskFrame, engine, cinfo, fieldDef.Fields);
            Load_Context_Logic(currentTaskFrame, engine, cinfo, fieldDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine));

            engine.BuildEngine.InfoProvider.SaveChanges();

            return newField;
        }

        /// <summary>
        /// Returns true only for a complex collection with exactly one child field, named "Value",
        /// whose type is a supported primitive. For example, a "Tags" collection whose only child
        /// is Value of a primitive type matches. Two children, or a single child named "Text", do
        /// not.
        /// </summary>
        private static bool IsFieldDefAMappedPrimitiveCollection(InfoLoadEngine engine, FieldDef fieldDef)
        {
            if (fieldDef.IsComplexCollection && (fieldDef.Fields.Count == 1))
            {
                FieldDef innerField = fieldDef.Fields[0];
                if (innerField.Name == "Value")
                {
                    if (engine.DataTypes.IsSupportedPrimitiveRepositoryDataType(innerField.DataType))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a member container that describes one element of the collection, then wraps it in
        /// an array type that becomes the field's DataType. Child fields and rule sets are loaded
        /// into the member container, not into the parent.
        /// </summary>
        private static FieldInfo Load_Complex_Collection(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef)
        {
            // The name is computed from the parent container's name before the field is added. For
            // example, "Order" and "Lines" give "Order.Lines$Member".
            string memberContainerName = parentContainerInfo.Name + "." + fieldDef.Name + ComplexCollectionMemberContainerSuffix;

            FieldInfo newField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);

            ContainerInfo memberContainerInfo = engine.AddNewContainer<ContainerInfo>();
            engine.CreateSourceDefInfo(fieldDef, memberContainerInfo);

            memberContainerInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
            memberContainerInfo.ValueClass = ValueClass.ComplexCollectionMemberContainer;
            memberContainerInfo.Name = memberContainerName;

            CollectionInfo collectionDataType = engine.EnsureArrayDataTypeFor(memberContainerInfo);

            newField.DataType = collectionDataType;

            // Both the collection type and its member container are flagged, so either one can be
            // checked to tell that the collection maps to plain primitive values.
            if (IsFieldDefAMappedPrimitiveCollection(engine, fieldDef))
            {
                collectionDataType.MapsToPrimitiveCollection = true;
                memberContainerInfo.IsMappedPrimitiveCollectionMember = true;
            }

            // Must follow the DataType assignment above. CreateImplicitParentField sees a
            // collection here and reaches the member container through MemberDataType.
            CreateImplicitParentField(newField);
            memberContainerInfo.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, memberContainerInfo.FullName, fieldDef);

            Load_Fields(currentTaskFrame, engine, memberContainerInfo, fieldDef.Fields);

            Load_Context_Logic(currentTaskFrame, engine, memberContainerInfo, fieldDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine));

            return newField;
        }

        /// <summary>
        /// Links a member container back to the container that holds the referencing field. The
        /// _parentContainer system field is added only once per member container, typed with the
        /// parent of the first field that reaches it. Every call, including later ones, sets
        /// AutoCascadeParentContext and adds the referencing field to AnchoredParentFields. For an
        /// entity field, the member container is the shared entity container, so several parents
        /// can anchor to it.
        /// </summary>
        public static void CreateImplicitParentField(FieldInfo referencingFieldOnParentContainer)
        {
            ContainerInfo parentContainerInfo = referencingFieldOnParentContainer.ParentContainer;
            bool isCollectionField = referencingFieldOnParentContainer.DataType.IsCollection;

            // A collection uses its member type. Any other DataType is cast straight to
            // ContainerInfo, and that cast throws InvalidCastException if the type is not a
            // container.
            ContainerInfo memberContainerInfo = isCollectionField
                ? referencingFieldOnParentContainer.DataType.ToCollectionInfo().MemberDataType.ToContainerInfo()
                : (ContainerInfo)referencingFieldOnParentContainer.DataType;

            if (memberContainerInfo.ParentContainerFieldInfo == null)
            {
                FieldInfo parentContainerField = AppendNewFieldInfo(memberContainerInfo, "_parentContainer", parentContainerInfo);
                parentContainerField.IsImplicitNameResolutionContext = true;
                // Priority 10 for the parent-container link. Context containers use 2 for
                // _parentContext and 1 for _childContext.
                parentContainerField.ImplicitNameResolutionPriority = 10;
                parentContainerField.SystemFieldType = SystemFieldType.ParentContainerField;
                parentContainerField.IsSystemField = true;
                memberContainerInfo.ParentContainerFieldInfo = parentContainerField;
            }

            referencingFieldOnParentContainer.AutoCascadeParentContext = true;
            memberContainerInfo.AnchoredParentFields.Add(referencingFieldOnParentContainer);

            // Only the first collection field to anchor this member container is recorded as its
            // anchored parent collection. Later collection fields only join AnchoredParentFields.
            if (isCollectionField && memberContainerInfo.AnchoredParentCollectionField == null)
            {
                memberContainerInfo.AnchoredParentCollectionField = referencingFieldOnParentContainer;
            }
        }

        /// <summary>
        /// True when the def has vocabulary, at least one child field, or at least one rule
        /// element. A null Fields or RuleElements collection counts as empty, so a bare entity def
        /// returns false.
        /// </summary>
        private static bool HasContextFieldsLogicOrVocab(FieldDef fieldDef)
        {
            if (VocabularyInfo.VocabularyLoader.HasVocabularly(fieldDef))
            {
                return true;
            }

            if (fieldDef.Fields != null)
            {
                if (fieldDef.Fields.Count > 0)
                {
                    return true;
                }
            }

            if (fieldDef.RuleElements != null)
            {
                if (fieldDef.RuleElements.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// The field's DataType is the resolved entity container itself, shared with every other
        /// field that names the same entity. Extra fields or logic authored on this one def go into
        /// a separate context container instead.
        /// </summary>
        private static FieldInfo Load_Entity_Field(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef, DataTypeInfo targetEntityDataType)
        {
            FieldInfo newField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);
            newField.DataType = targetEntityDataType;

            CheckLoad_EntityContextContainer(currentTaskFrame, engine, newField, fieldDef);
            return newField;
        }

        /// <summary>
        /// Finds the entity container, either directly or as a collection's member type. If neither
        /// applies, containerInfo stays null and is passed on as the _childContext type. A context
        /// container is created only when the def carries fields, logic or vocabulary.
        /// </summary>
        private static void CheckLoad_EntityContextContainer(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, FieldInfo entityFieldInfo, FieldDef entityFieldDef)
        {
            ContainerInfo containerInfo = null;
            if (entityFieldInfo.DataType.IsContainer)
            {
                containerInfo = entityFieldInfo.DataType.ToContainerInfo();
            }
            else if (entityFieldInfo.DataType.IsCollection)
            {
                CollectionInfo collInfo = entityFieldInfo.DataType.ToCollectionInfo();
                if (collInfo.MemberDataType.IsContainer)
                {
                    containerInfo = collInfo.MemberDataType.ToContainerInfo();
                }
            }

            if (HasContextFieldsLogicOrVocab(entityFieldDef))
            {
                if (!engine.AuthoringErrorCheckers.Ensure_EntityFieldForInvalidAndDuplicateChildren(entityFieldDef))
                {
                    return;
                }

                ContextContainerInfo contextContainer = EnsureContextContainer(engine, entityFieldInfo, containerInfo);
                contextContainer.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, contextContainer.FullName, entityFieldDef);

                // Child fields and rule sets load into the context container, which keeps the
                // shared entity container unchanged by anything authored on one particular field.
                Load_Fields(currentTaskFrame, engine, contextContainer, entityFieldDef.Fields);
                Load_Context_Logic(currentTaskFrame, engine, contextContainer, entityFieldDef.RuleElements.GetFolderFlattenedActiveRuleSets(engine));
            }
        }

        /// <summary>
        /// Returns the field's existing context container, or creates one named
        /// parent.field.Context (for example "Order.Customer.Context"). The new container holds two
        /// system fields: _parentContext points at the field's parent container and _childContext
        /// at the entity container.
        /// </summary>
        private static ContextContainerInfo EnsureContextContainer(InfoLoadEngine engine, FieldInfo contextFieldInfo, ContainerInfo childContainerInfo)
        {
            if (contextFieldInfo.ContextContainerInfo != null)
            {
                return contextFieldInfo.ContextContainerInfo;
            }

            var contextContainerInfo = engine.AddNewContainer<ContextContainerInfo>();
            // The container is attached to the field before its system fields are added, so any
            // later call returns this same instance.
            contextFieldInfo.ContextContainerInfo = contextContainerInfo;
            contextContainerInfo.Name = string.Format("{0}.{1}.{2}", contextFieldInfo.ParentContainer.Name, contextFieldInfo.Name, "Context");
            // Registering the context container in the rule application's DataTypes is done only
            // here; the other containers in this file come from AddNewContainer alone.
            engine.RuleAppInfo.DataTypes.Add(contextContainerInfo);

            contextContainerInfo.ActivationSetting = ActivationSetting.ActiveByDefault;
            contextContainerInfo.ValueClass = ValueClass.ContextContainer;
            contextContainerInfo.ContextOwner = contextFieldInfo;

            ContainerInfo parentContainer = contextFieldInfo.ParentContainer;
            FieldInfo parentContext = AppendNewFieldInfo(contextContainerInfo, "_parentContext", parentContainer);
            parentContext.IsImplicitNameResolutionContext = true;
            parentContext.ImplicitNameResolutionPriority = 2;
            parentContext.SystemFieldType = SystemFieldType.ContextContainerParent;
            parentContext.IsSystemField = true;
            contextContainerInfo.ContextParentContainerFieldInfo = parentContext;

            FieldInfo childContext = AppendNewFieldInfo(contextContainerInfo, "_childContext", childContainerInfo);
            childContext.IsImplicitNameResolutionContext = true;
            childContext.ImplicitNameResolutionPriority = 1;
            childContext.SystemFieldType = SystemFieldType.ContextContainerChild;
            childContext.IsSystemField = true;
            contextContainerInfo.ContextChildContainerFieldInfo = childContext;
            return contextContainerInfo;
        }

        private static FieldInfo Load_Entity_Collection(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDef fieldDef, DataTypeInfo memberEntityDataType)
        {
            FieldInfo newField = AppendNewFieldInfoFromDef(engine, parentContainerInfo, fieldDef);

            CollectionInfo collectionDataType = engine.EnsureArrayDataTypeFor(memberEntityDataType);
            newField.DataType = collectionDataType;

            CheckLoad_EntityContextContainer(currentTaskFrame, engine, newField, fieldDef);
            return newField;
        }

        /// <summary>
        /// A calculated field stores its formatted Calc expression and is switched to
        /// ExecutionModel.Infinite, replacing the None that Load_Field set just before.
        /// </summary>
        private static void Load_Calculation(InfoLoadEngine engine, FieldInfo fieldInfo, FieldDef fieldDef)
        {
            if (fieldDef.IsCalculated)
            {
                fieldInfo.IsCalculatedField = true;
                fieldInfo.CalculationSourceExpression = engine.BuildFormattedExpression(fieldDef.Calc);
                fieldInfo.ExecutionModel = ExecutionModel.Infinite;
            }
        }

        /// <summary>
        /// Each container gets at most one defaults rule set. It is created on first use, stored as
        /// ApplyDefaultsRuleSetInfo, and reused by every later field in that container. Its
        /// settings are ring 0, Explicit execution, at most one run and a Boolean result. Each call
        /// still returns a new load context.
        /// </summary>
        private static LogicDefLoadContext EnsureContainerHasApplyDefaultsRuleset(InfoLoadEngine engine, ContainerInfo containerInfo)
        {
            var ruleset = containerInfo.ApplyDefaultsRuleSetInfo;
            if (ruleset == null)
            {
                // The child is added under the key "ApplyDefaults", and its Name is then set to
                // "_defaultsRuleset" below.
                ruleset = ((ILogicalContainerInfo)containerInfo).AddNewChild<RuleSetInfo>("ApplyDefaults");

                ruleset.IsForDefaultValues = true;
                ruleset.DataType = engine.DataTypes.Boolean;

                ruleset.ActivationSetting = ActivationSetting.ActiveByDefault;
                ruleset.Name = "_defaultsRuleset";
                ruleset.RingNumber = 0;
                ruleset.ExecutionModel = ExecutionModel.Explicit;
                ruleset.MaxExecutionCount = 1;
                ruleset.LogicDependencyRole = LogicDependencyRole.None;
                ruleset.Provider.SaveChanges();
            }

            var context = LogicDefLoadContext.New(engine, ruleset, ruleset, "Child");
            // SetRingNumber hands back the context through its out parameter, and that replaces
            // the variable, so the returned context carries ring 0.
            context.SetRingNumber(ruleset.RingNumber, out context);
            return context;
        }

        /// <summary>
        /// Runs only when the def has a default and allows one to be set. The default expression is
        /// compiled against the owning container. Entity fields keep only a literal container
        /// state. Other fields get a TrySetDefaultValue action inside the container's defaults rule
        /// set.
        /// </summary>
        private static void Load_DefaultValue(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, FieldInfo fieldInfo, FieldDef fieldDef)
        {
            if (!fieldDef.HasDefaultValue)
            {
                return;
            }

            if (!fieldDef.CanSetDefaultValue())
            {
                return;
            }

            using (BuildTaskFrame frame = parentTaskFrame.BeginFrame("Default"))
            {
                ContainerInfo containerInfo = fieldInfo.ParentContainer;
                // The defaults rule set is ensured before the branch, so it also exists for an
                // entity field even though that path adds no action to it.
                LogicDefLoadContext logicLoadContext = EnsureContainerHasApplyDefaultsRuleset(engine, containerInfo);
                string expr = fieldDef.DefaultValue;
                try
                {
                    var evalToSettingDefaultValue = engine.BuildEngine.BuildEvalInfoForDefaultValue(frame, EvalSchemaContext.New(containerInfo), fieldInfo, expr);

                    if (fieldInfo.IsEntityField)
                    {
                        CreateContainerEvalInfo createContainerEval = evalToSettingDefaultValue as CreateContainerEvalInfo;
                        // If the default did not compile to a container-creation eval with a
                        // literal string state, createContainerEval or its state is null, the
                        // pattern fails and no literal is stored.
                        if (createContainerEval?.ContainerStateEval is LiteralStringEvalInfo containerState)
                        {
                            // Both the JavaScript and Universal platforms reject a literal entity
                            // default, and the error names JavaScript in both cases. Execution
                            // then continues to the assignments after the branch.
                            if ((engine.BuildEngine.Platform == PlatformValidation.JavaScript) || (engine.BuildEngine.Platform == PlatformValidation.Universal))
                            {
                                frame.RecordAuthoringError(AuthoringErrorMessages.Factory.PlatformNotSupportedDefaultValueXml(fieldInfo.Name, PlatformValidation.JavaScript.ToString()));
                            }
                            else
                            {
                                fieldInfo.DefaultValueContainerLiteral = containerState.StringValue;
                            }
                        }
                    }
                    else
                    {
                        var trySetFieldValueDefault = logicLoadContext.AddChildInfo<TrySetDefaultValueActionInfo>();
                        trySetFieldValueDefault.SourceDefInfo = fieldInfo.SourceDefInfo;
                        trySetFieldValueDefault.TargetEvalInfo = ValueEvalInfo.Factory.BuildEvalToValueInfo(engine.BuildEngine, fieldInfo);
                        trySetFieldValueDefault.ValueEvalInfo = evalToSettingDefaultValue;
                        // Links the action to the field's source def, so it can be traced from the
                        // authored field.
                        fieldInfo.SourceDefInfo.LinkedInfos.Add(trySetFieldValueDefault);
                    }

                    // These are reached on both branches, including after a platform error is
                    // recorded. HasDefaultValue stays false only when an exception is thrown
                    // first.
                    fieldInfo.DefaultValueEvalInfo = evalToSettingDefaultValue;
                    fieldInfo.HasDefaultValue = true;
                }
                catch (System.Exception ex)
                {
                    // Exceptions from building the default are caught here and passed to the
                    // "Default" frame, instead of leaving this method.
                    frame.ProcessException(ex);
                }
            }
        }

        /// <summary>
        /// Only entity fields have cascades. The field is looked up by name on the container, so it
        /// must have been created by Load_Field in an earlier pass.
        /// </summary>
        internal static void Load_Cascades(InfoLoadEngine engine, BuildTaskFrame currentTaskFrame, ContainerInfo containerDataType, FieldDef fieldDef)
        {
            if (fieldDef.DataType == DataType.Entity)
            {
                FieldInfo fieldInfo = containerDataType.GetField(fieldDef.Name);

                if (fieldDef.IsCollection)
                {
                    Load_Entity_Collection_Cascades(engine, currentTaskFrame, fieldInfo, fieldDef);
                }
                else
                {
                    Load_Entity_Field_Cascades(engine, currentTaskFrame, fieldInfo, fieldDef);
                }
            }
        }

        /// <summary>
        /// Handles the implicit parent-context cascade first, then each explicit cascade. A cascade
        /// that fails to resolve returns from the whole method, so later cascades for this field
        /// are not loaded. A cascade rejected for the platform only records an error, and the loop
        /// moves on to the next one.
        /// </summary>
        private static void Load_Entity_Field_Cascades(InfoLoadEngine engine, BuildTaskFrame currentTaskFrame, FieldInfo entityFieldInfo, FieldDef fieldDef)
        {
            Check_Load_Entity_Field_ParentContextCascade(engine, entityFieldInfo, fieldDef);

            foreach (CascadedReferenceDef cascadeDef in fieldDef.CascadedReferences)
            {
                FieldDef sourceFieldDef, targetFieldDef;
                if (!TryResolveCascadedFieldDefs(engine, cascadeDef, entityFieldInfo, fieldDef, out sourceFieldDef, out targetFieldDef))
                {
                    return;
                }

                BuildErrorMessage platformAuthoringError;
                if (!((IPlatformSupport)cascadeDef).SupportsPlatform(engine.BuildEngine.Platform, out platformAuthoringError))
                {
                    currentTaskFrame.RecordAuthoringError(platformAuthoringError);
                }
                else
                {
                    // The source field lives beside the entity field on the same parent container.
                    // The target field lives on the entity container itself.
                    var sourceFieldInfo = entityFieldInfo.ParentContainer.GetField(sourceFieldDef.Name);
                    var childContainerInfo = (ContainerInfo)entityFieldInfo.DataType;

                    var sourceEval = engine.BuildEngine.BuildEvalToValueInfo(sourceFieldInfo);
                    var targetFieldInfo = childContainerInfo.GetField(targetFieldDef.Name);
                    var entityFieldEval = engine.BuildEngine.BuildEvalToValueInfo(entityFieldInfo);
                    var entityFieldTargetValueEval = engine.BuildEngine.BuildEvalToContextValueEvalInfo(entityFieldEval, engine.BuildEngine.BuildEvalToValueInfo(targetFieldInfo));
                    var entityFieldNotNull = engine.BuildEngine.BuildEvalToIsNotNull(entityFieldEval);
                    var setEntityFieldByCascade = engine.BuildEngine.BuildEvalForSetValue(entityFieldTargetValueEval, sourceEval);
                    var literalFalse = LiteralBooleanFunctionBuilder.BuildEvalToLiteralBooleanFalse(engine.BuildEngine);
                    // Builds the rule "if the entity field is not null, set entity.target to
                    // source, otherwise false".
                    var ifThenNoFlip = engine.BuildEngine.BuildEvalToIfThen(entityFieldNotNull, setEntityFieldByCascade, literalFalse);
                    // The same eval is added to both fields' value-changed actions. The target is
                    // therefore refreshed both when the entity reference changes and when the
                    // source value changes.
                    entityFieldInfo.OnValueChangedActions.Add(ifThenNoFlip);
                    sourceFieldInfo.OnValueChangedActions.Add(ifThenNoFlip);
                }
            }
        }

        /// <summary>
        /// Resolves both ends of a cascade by def id and accepts them only if both exist, neither
        /// is a collection or complex, and both are entities or both are not. When both are
        /// entities, the entity names must also match: Customer to Customer passes, Customer to
        /// Account fails. Each rejection records its own error against the cascade def.
        /// </summary>
        private static bool TryResolveCascadedFieldDefs(InfoLoadEngine engine, CascadedReferenceDef cascadeDef, IInfo cascadeOwner, FieldDef entityFieldDef, out FieldDef sourceFieldDef, out FieldDef targetFieldDef)
        {
            sourceFieldDef = engine.RuleAppDef.LookupFieldDefByDefGuid(cascadeDef.ParentId);
            targetFieldDef = engine.RuleAppDef.LookupFieldDefByDefGuid(cascadeDef.ChildId);

            if (sourceFieldDef == null)
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.UnableToResolveCascadeSource());
                return false;
            }

            if (targetFieldDef == null)
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.UnableToResolveCascadeTarget());
                return false;
            }

            if (sourceFieldDef.IsCollection || targetFieldDef.IsCollection)
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.CascadingCollectionFieldIsNotSupported());
                return false;
            }
            if (sourceFieldDef.DataType == DataType.Complex || targetFieldDef.DataType == DataType.Complex)
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.CascadingComplexFieldIsNotSupported());
                return false;
            }
            if (sourceFieldDef.IsAnEntityDataType != targetFieldDef.IsAnEntityDataType)
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.CascadeSourceAndTargetAreNotCompatable());
                return false;
            }
            if (sourceFieldDef.IsAnEntityDataType && (targetFieldDef.DataTypeEntityName != sourceFieldDef.DataTypeEntityName))
            {
                engine.RecordAuthoringError(cascadeDef, AuthoringErrorMessages.Factory.CascadeSourceAndTargetAreNotCompatable());
                return false;
            }
            return true;
        }

        /// <summary>
        /// If the def has an implicit parent-context cascade, the entity container gets the
        /// _parentContainer link through CreateImplicitParentField.
        /// </summary>
        private static void Check_Load_Entity_Field_ParentContextCascade(InfoLoadEngine engine, FieldInfo entityFieldInfo, FieldDef fieldDef)
        {
            CascadedReferenceDef implicitCascade = GetImplicitParentContextCascade(fieldDef);
            if (implicitCascade != null)
            {
                CreateImplicitParentField(entityFieldInfo);
            }
        }

        private static CascadedReferenceDef GetImplicitParentContextCascade(FieldDef fieldDef)
        {
            return fieldDef.GetImplicitCascade();
        }

        /// <summary>
        /// For each cascade, builds "using CascadedValue = source, for each Member of the
        /// collection set Member.target = CascadedValue". This runs when the source or the
        /// collection changes. A second eval copies the source into the target of each newly added
        /// member. As with single fields, a failed resolution returns from the method, while a
        /// platform rejection only records an error.
        /// </summary>
        private static void Load_Entity_Collection_Cascades(InfoLoadEngine engine, BuildTaskFrame currentTaskFrame, FieldInfo entityCollectionFieldInfo, FieldDef fieldDef)
        {
            Check_Load_Entity_Collection_ParentContextCascade(engine, entityCollectionFieldInfo, fieldDef);

            foreach (CascadedReferenceDef cascadeDef in fieldDef.CascadedReferences)
            {
                FieldDef sourceFieldDef, targetFieldDef;
                if (!TryResolveCascadedFieldDefs(engine, cascadeDef, entityCollectionFieldInfo, fieldDef, out sourceFieldDef, out targetFieldDef))
                {
                    return;
                }

                BuildErrorMessage platformAuthoringError;
                if (!((IPlatformSupport)cascadeDef).SupportsPlatform(engine.BuildEngine.Platform, out platformAuthoringError))
                {
                    currentTaskFrame.RecordAuthoringError(platformAuthoringError);
                }
                else
                {
                    ContainerInfo parentContainerInfo = entityCollectionFieldInfo.ParentContainer;
                    FieldInfo sourceFieldInfo = parentContainerInfo.GetField(sourceFieldDef.Name);

                    CollectionInfo collectionInfo = entityCollectionFieldInfo.DataType.ToCollectionInfo();
                    ContainerInfo memberContainerInfo = collectionInfo.MemberDataType.ToContainerInfo();
                    FieldInfo targetFieldInfo = memberContainerInfo.GetField(targetFieldDef.Name);

                    var parentFieldEval = engine.BuildEngine.BuildEvalToValueInfo(sourceFieldInfo);
                    var collectionFieldEval = engine.BuildEngine.BuildEvalToValueInfo(entityCollectionFieldInfo);
                    var checkedCollectionFieldEval = new CheckedEvalToComplexOrEntityCollection(collectionFieldEval);
                    // The stack value name "Member" must match the member name passed to
                    // BuildEvalToReadCollection below, or the target lookup would not bind to the
                    // current element.
                    var memberEval = engine.BuildEngine.BuildEvalToStackValue("Member", memberContainerInfo);
                    var memberTargetFieldEval = engine.BuildEngine.BuildEvalToContextValueEvalInfo(memberEval, engine.BuildEngine.BuildEvalToValueInfo(targetFieldInfo));
                    
                    // b/c its "forEach Member as CascadedValue, SetValue Member.field = CascadedValue"
                    // we need to use the *parent's* ValueEvalInfo's result type, because at runtime the parent can be primitive
                    var memberCascadeValueEval = engine.BuildEngine.BuildEvalToStackValue("CascadedValue", parentFieldEval.ResultDataType);
                    // The assignment reads "CascadedValue", which is only defined inside the
                    // UsingStackValue wrapper built below under the same name.
                    var setMemberTargetCascade = engine.BuildEngine.BuildEvalForSetValue(memberTargetFieldEval, memberCascadeValueEval);
                    // A null is passed for the fourth argument. "Collection" and "Member" name the
                    // stack values that the per-member action reads.
                    var readMemberCollection = engine.BuildEngine.BuildEvalToReadCollection(currentTaskFrame, EvalSchemaContext.New(parentContainerInfo), checkedCollectionFieldEval, null, "Collection", "Member");
                    readMemberCollection.PerMemberActions.Add(setMemberTargetCascade);
                    var getAndReadMemberCollection = UsingStackValueEvalInfo.BuildEvalToUsingStackValueEval(engine.BuildEngine, "CascadedValue", parentFieldEval);
                    getAndReadMemberCollection.Actions.Add(readMemberCollection);

                    // The shared wrapper eval is attached to both the source field and the
                    // collection field, as in the single-field case.
                    sourceFieldInfo.OnValueChangedActions.Add(getAndReadMemberCollection);
                    entityCollectionFieldInfo.OnValueChangedActions.Add(getAndReadMemberCollection);

                    // New members are reached through the stack value named "NewMember". Their
                    // target is set straight from the source eval, not from CascadedValue.
                    var newMemberEval = engine.BuildEngine.BuildEvalToStackValue("NewMember", memberContainerInfo);
                    var newMemberTargetEvalInfo = engine.BuildEngine.BuildEvalToContextValueEvalInfo(newMemberEval, engine.BuildEngine.BuildEvalToValueInfo(targetFieldInfo));
                    var newMemberValueEvalInfo = parentFieldEval;
                    var evalToSetNewMemberValue = engine.BuildEngine.BuildEvalForSetValue(newMemberTargetEvalInfo, newMemberValueEvalInfo);

                    entityCollectionFieldInfo.OnCollectionMemberAdded.Add(evalToSetNewMemberValue);
                }
            }
        }        

        private static void Check_Load_Entity_Collection_ParentContextCascade(InfoLoadEngine engine, FieldInfo entityCollectionFieldInfo, FieldDef fieldDef)
        {
            CascadedReferenceDef implicitCascade = GetImplicitParentContextCascade(fieldDef);
            if (implicitCascade != null)
            {
                // We do not expect this cascade for entity collections because we place a dummy 'new Member' child ctx element on member add, and
                // do NOT cascade the parent context (the collection container in that case)
                CreateImplicitParentField(entityCollectionFieldInfo);
            }
        }

        /// <summary>
        /// Does nothing when there is no value-list reference or the source name is null or empty.
        /// The FieldValueListInfo is attached before the source list is resolved. If resolution
        /// fails, the field keeps an associated list whose ValueList is unset, and no parameters
        /// are loaded.
        /// </summary>
        private static void Load_AssociatedValueList(InfoLoadEngine engine, FieldInfo fieldInfo, FieldDef fieldDef)
        {
            ValueListReferenceDef valueListRefDef = fieldDef.ValueList;

            if (valueListRefDef == null || string.IsNullOrEmpty(valueListRefDef.SourceValueListName))
            {
                return;
            }

            FieldValueListInfo fieldValueListInfo = engine.NewInfo<FieldValueListInfo>();
            fieldInfo.AssociatedValueList = fieldValueListInfo;

            // The "as" cast also yields null when the named data info exists but is not a value
            // list. That case reports the same unresolved-source error.
            var sourceValueList = engine.RuleAppInfo.DataInfos[valueListRefDef.SourceValueListName] as ValueListInfo;

            if (sourceValueList == null)
            {
                engine.RecordAuthoringError(fieldDef, AuthoringErrorMessages.Factory.UnableToResolveValueListSource(valueListRefDef.SourceValueListName));
                return;
            }

            fieldValueListInfo.ValueList = sourceValueList;

            // Each parameter is copied in order, with its expression formatted as a rule formula
            // and its source def linked.
            foreach (ValueListReferenceParameterDef vlParamDef in valueListRefDef.Parameters)
            {
                FieldValueListParameterInfo parameterInfo = fieldValueListInfo.PassThroughParameters.AddNew();
                engine.CreateSourceDefInfo(vlParamDef, parameterInfo);
                parameterInfo.SourceExpression = vlParamDef.Expression.BuildFormattedRuleFormula();
                parameterInfo.ParameterName = vlParamDef.Name;
            }
        }

        /// <summary>
        /// Only non-temporary, non-system fields whose def belongs to an entity get a bound member
        /// name. With no bound type, the field's own name is used. Otherwise the bound type's
        /// properties and fields are searched for one whose alias equals the field name. For
        /// example, property CustNo aliased as CustomerNumber binds field CustomerNumber to CustNo.
        /// </summary>
        private static void Load_BoundObjectSettings(InfoLoadEngine engine, FieldInfo fieldInfo, FieldDef fieldDef)
        {
            if (!fieldInfo.IsMarkedAsTempField && !fieldInfo.IsSystemField && fieldDef.ThisEntity != null)
            {
                var entity = fieldDef.ThisEntity;

                if (entity.BoundEntityTypeInfo == null)
                {
                    fieldInfo.BoundMemberName = fieldInfo.Name;
                }
                else
                {
                    var propAliasPairs = entity.BoundEntityTypeInfo.Properties.Where(p => p.AliasSpecified).Select(p => new { Name = p.Name, Alias = p.Alias });
                    var fieldAliasPairs = entity.BoundEntityTypeInfo.Fields.Where(f => f.AliasSpecified).Select(f => new { Name = f.Name, Alias = f.Alias });
                    // Union drops duplicate pairs, because anonymous types compare by value. If
                    // two different members share the matching alias, SingleOrDefault throws
                    // InvalidOperationException.
                    var aliasPairs = propAliasPairs.Union(fieldAliasPairs);
                    var mappedName = aliasPairs.Where(pair => pair.Alias == fieldInfo.Name).Select(pair => pair.Name).SingleOrDefault();
                    // No match, or a blank mapped name, falls back to the field's own name.
                    fieldInfo.BoundMemberName = string.IsNullOrWhiteSpace(mappedName) ? fieldInfo.Name : mappedName;
                }
            }
        }

        /// <summary>
        /// A field with at least one constraint gets its own "Validations" rule set on the
        /// container, with ring 2, Infinite execution, a Boolean result and SequenceOwner role. The
        /// constraint checks are then loaded into it. The rule set is only created after every
        /// constraint has passed the platform check.
        /// </summary>
        private static void Load_FieldValidations(InfoLoadEngine engine, BuildTaskFrame currentTaskFrame, ILogicalContainerInfo containerDataType, FieldDef fieldDef, FieldInfo fieldInfo)
        {
            if (fieldDef.Constraints != null)
            {
                if (fieldDef.Constraints.Count > 0)
                {
                    using (var constraintsFrame = currentTaskFrame.BeginFrame("Constraints"))
                    {
                        foreach (var constraint in fieldDef.Constraints)
                        {
                            BuildErrorMessage platformAuthoringError;
                            // The first constraint not supported on the current platform records
                            // an error and returns, so none of this field's constraints are
                            // loaded.
                            if (!((IPlatformSupport)constraint).SupportsPlatform(engine.BuildEngine.Platform, out platformAuthoringError))
                            {
                                constraintsFrame.RecordAuthoringError(platformAuthoringError);
                                return;
                            }
                        }

                        var constraintRuleset = containerDataType.AddNewChild<RuleSetInfo>("Validations");
                        
                        constraintRuleset.IsFromConstraint = true;
                        constraintRuleset.FunctionId = FunctionIds.RuleSetFunction;
                        constraintRuleset.ActivationSetting = ActivationSetting.ActiveByDefault;
                        constraintRuleset.DataType = engine.DataTypes.Boolean;
                        constraintRuleset.RingNumber = 2;
                        constraintRuleset.ExecutionModel = ExecutionModel.Infinite;
                        constraintRuleset.LogicDependencyRole = LogicDependencyRole.SequenceOwner;
                        constraintRuleset.Name = fieldDef.Name + "_Constraints"; // should not be serialized; just for debugging
                         
                        var childRuleContext = LogicDefLoadContext.New(engine, constraintRuleset, constraintRuleset, "Child");
                        // The load context is switched to ring 2 to match the rule set's
                        // RingNumber set above.
                        childRuleContext.SetRingNumber(2, out childRuleContext);

                        CheckConstraintsActionInfo.CheckConstraintsActionDefLoader.LoadCheckConstraintsActionDef(constraintsFrame, childRuleContext, fieldInfo, fieldDef);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the nested container's flattened active rule sets to the shared logic loader.
        /// </summary>
        private static void Load_Context_Logic(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, IEnumerable<RuleSetDef> rulesetDefs)
        {
            LogicDefLoader.Load_ContainerLogicElements(parentTaskFrame, engine, parentContainerInfo, rulesetDefs);
        }

        /// <summary>
        /// Loads each active field def in its own "Load" frame through InvokeWithErrorCheck, which
        /// calls back into Load_Field. This is the recursive step for nested containers. Changes
        /// are saved once after the whole list.
        /// </summary>
        private static void Load_Fields(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, ContainerInfo parentContainerInfo, FieldDefCollection fieldDefCollection)
        {
            foreach (FieldDef fieldDef in fieldDefCollection.GetActiveFields(engine))
            {
                using (BuildTaskFrame frame = parentTaskFrame.BeginFrame("Load", fieldDef))
                {
                    frame.InvokeWithErrorCheck(Load_Field, frame, engine, parentContainerInfo, fieldDef);
                }
            }

            engine.BuildEngine.InfoProvider.SaveChanges();
        }

        /// <summary>
        /// Idempotent: the HasIsInvalidFieldInfo flag stops a second call. Otherwise it adds a
        /// Boolean system field beside the given field on the same parent container, so "Amount"
        /// gets "Amount__isInvalid".
        /// </summary>
        public static void EnsureFieldHasIsInvalidFieldInfo(BuildEngine engine, FieldInfo field)
        {
            if (field.HasIsInvalidFieldInfo)
            {
                return;
            }
            var isInvalidField = AppendNewFieldInfo(field.ParentContainer, field.Name + "__isInvalid", engine.DataTypes.Boolean);
            isInvalidField.SystemFieldType = SystemFieldType.ValueValidityField;
            isInvalidField.IsSystemField = true;
            isInvalidField.EnsureCachedRightHandElementId();

            field.HasIsInvalidFieldInfo = true;
            field.IsInvalidFieldInfo = isInvalidField;
        }

        /// <summary>
        /// The container form adds the Boolean flag inside the container itself, named after the
        /// container. A container named "Order" gets a field "Order__isInvalid", and repeat calls
        /// return early.
        /// </summary>
        public static void EnsureContainerHasIsInvalidFieldInfo(BuildEngine engine, ContainerInfo container)
        {
            if (container.HasIsInvalidFieldInfo)
            {
                return;
            }
            var isInvalidField = AppendNewFieldInfo(container, container.Name + "__isInvalid", engine.DataTypes.Boolean);
            isInvalidField.SystemFieldType = SystemFieldType.ValueValidityField;
            isInvalidField.IsSystemField = true;
            isInvalidField.EnsureCachedRightHandElementId();

            container.HasIsInvalidFieldInfo = true;
            container.IsInvalidFieldInfo = isInvalidField;
        }

        /// <summary>
        /// Creates a bare field with only a name and data type. Unlike AppendNewFieldInfoFromDef,
        /// it sets no activation or flags, links no source def and does not save changes.
        /// </summary>
        public static FieldInfo AppendNewFieldInfo(ContainerInfo containerInfo, string fieldName, DataTypeInfo fieldDataType)
        {
            FieldInfo outputField = containerInfo.Values.AddNew<FieldInfo>();

            outputField.Name = fieldName;
            outputField.DataType = fieldDataType;
            return outputField;
        }

        /// <summary>
        /// Sets the endpoint on the container and copies XML name, namespace and attribute flag
        /// from the schema def info to matching entity-state fields. Def fields with no matching
        /// FieldInfo are skipped. Complex fields recurse into their own container, or into the
        /// member container for collections, passing the matched def info down. Entity fields are
        /// not descended.
        /// </summary>
        internal static void AssignXsdBoundFieldXmlInfo(InfoLoadEngine engine, SchemaEndPointXmlInfo schemaEndPointXmlInfo, IContainsFieldsCore parentDef, IContainsFieldsCore parentDefInfo, ContainerInfo containerInfo)
        {
            containerInfo.SchemaEndPointXmlInfo = schemaEndPointXmlInfo;
            foreach (FieldDef fieldDef in parentDef.Fields)
            {
                FieldInfo fieldInfo = containerInfo.GetField(fieldDef.Name);
                if (fieldInfo != null)
                {
                    // Null when there is no parent def info or it has no entry with this name. In
                    // that case XML settings are not copied for this field, and the child level
                    // receives null as its parent def info.
                    FieldDefInfo fieldDefInfo = parentDefInfo == null
                        ? null
                        : (parentDefInfo.Fields.Contains(fieldDef.Name)
                            ? (FieldDefInfo)parentDefInfo.Fields[fieldDef.Name]
                            : null);

                    if (fieldDef.StateLocation == StateLocation.EntityState && fieldDefInfo != null)
                    {
                        fieldInfo.XmlName = fieldDefInfo.MappedSourceFieldName;
                        // A null namespace on the def info falls back to the owning container's
                        // XmlNamespace.
                        fieldInfo.XmlNamespace = fieldDefInfo.Namespace ?? containerInfo.XmlNamespace;
                        fieldInfo.XmlIsAttribute = fieldDefInfo.IsAttribute;
                    }

                    if (fieldDef.DataType == DataType.Complex)
                    {
                        if (fieldDef.IsCollection)
                        {
                            // Don't forget to descend into collection ... fixes a crash with groups that contain complex asset collections
                            CollectionInfo collectionInfo = (CollectionInfo)fieldInfo.DataType;
                            // The cast relies on Load_Complex_Collection having made the member
                            // type a ContainerInfo.
                            AssignXsdBoundFieldXmlInfo(engine, schemaEndPointXmlInfo, fieldDef, fieldDefInfo, (ContainerInfo)collectionInfo.MemberDataType);
                        }
                        else
                        {
                            AssignXsdBoundFieldXmlInfo(engine, schemaEndPointXmlInfo, fieldDef, fieldDefInfo, (ContainerInfo)fieldInfo.DataType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For fields without a schema binding, sets the XML name to the def name and the namespace
        /// to empty, and takes the attribute flag from the def. Complex fields recurse into their
        /// container, or member container, the same way as the bound version.
        /// </summary>
        internal static void AssignUnboundFieldXmlInfo(SchemaEndPointXmlInfo schemaEndPointXmlInfo, IContainsFieldsCore parentDef, ContainerInfo containerInfo)
        {
            containerInfo.SchemaEndPointXmlInfo = schemaEndPointXmlInfo;
            foreach (FieldDef fieldDef in parentDef.Fields)
            {
                FieldInfo fieldInfo = containerInfo.GetField(fieldDef.Name);
                if (fieldInfo != null)
                {
                    fieldInfo.XmlName = fieldDef.Name;
                    fieldInfo.XmlNamespace = string.Empty;
                    fieldInfo.XmlIsAttribute = fieldDef.CustomXmlNameIsAttribute;
                    // Collection members are indented only when the rule application asks for
                    // indented unbound collection XML and the field is an entity collection.
                    fieldInfo.XmlIndentCollectionMembers = fieldDef.ThisRuleApp.IndentUnboundCollectionXml && fieldInfo.IsEntityCollection;
                    if (fieldDef.DataType == DataType.Complex)
                    {
                        if (fieldDef.IsCollection)
                        {
                            // Don't forget to descend into collection ... fixes a crash with groups that contain complex asset collections
                            CollectionInfo collectionInfo = (CollectionInfo)fieldInfo.DataType;
                            AssignUnboundFieldXmlInfo(schemaEndPointXmlInfo, fieldDef, (ContainerInfo)collectionInfo.MemberDataType);
                        }
                        else
                        {
                            AssignUnboundFieldXmlInfo(schemaEndPointXmlInfo, fieldDef, (ContainerInfo)fieldInfo.DataType);
                        }
                    }
                }
            }
        }
    }
}
