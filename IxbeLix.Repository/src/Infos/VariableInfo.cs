/*
 * Models a variable declared inside a ruleset. The nested loader turns a declare-variable action
 * into a VariableInfo. It rejects the action under an optimized action and resolves the type to a
 * primitive or to an entity container, and any other type records an error without creating a
 * variable. The variable is then set always active, gets any default-value text, and for entity
 * types is registered among the ruleset's transient child containers. Its overrides make it
 * assignable transient state that publishes and owns no dependencies, stores no result, and can be
 * reached only from logic inside its own ruleset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class VariableInfo : LogicInfo, IVariableInfo, ITraceEventInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        /// <summary>
        /// The source to use for the initial value of this variable (if defined) when the ruleset is initialized 
        /// </summary>
        public string DefaultValueSourceExpression { get; set; }

        /// <summary>
        /// If this variable has a source for its default value, whether to assign that default when the ruleset is initialized
        /// </summary>
        public bool AssignDefaultWhenInitializingRuleset { get; set; }
        protected override string GetIconName()
        {
            return "Variable";
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            // Build adds only the function id for declaring a variable to the inherited build.
            FunctionId = FunctionIds.DeclareVariableActionFunction;
        }

        public override bool SupportsAuthoredValueAssignment(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
        {
            // Because && short-circuits, a data-type failure returns its own reason without
            // checking access; otherwise the access check sets the reason, which is null on
            // success.
            return DataTypeInfoExtentions.DataTypeSupportsAuthoredValueAssignment(DataType, out reasonForNotSupporting)
                   && SupportsAuthoredValueAccess(fromCallingContext, out reasonForNotSupporting);
        }

        public override bool SupportsAuthoredValueAccess(ISchemaContext fromCallingContext, out BuildErrorMessage reasonForNotSupporting)
        {
            var callingLogic = fromCallingContext as LogicInfo;
            // Only a LogicInfo caller that descends from this variable's logical parent may access
            // it; any other context, null included, gets the same-ruleset error.
            if (callingLogic == null || !callingLogic.IsDescendentOf(LogicalParentContainer))
            {
                reasonForNotSupporting = AuthoringErrorMessages.Factory.VariablesCanOnlyBeAccessedByElementsInTheSameRuleset();
                return false;
            }

            reasonForNotSupporting = null;
            return true;
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            // A false result from Add means this InfoId was already visited in this lookup, so
            // nothing is yielded.
            if (!checkList.Add(InfoId))
            {
                yield break;
            }

            // Only container-typed variables expose names, those of their container type, with
            // localOnly passed through; a primitive or missing type yields none.
            if (DataType != null && DataType.IsContainer)
            {
                foreach (var namePath in DataTypeInfoExtentions.ToContainerInfo(DataType, null).GetResolvableNames(checkList, localOnly, matchingName))
                {
                    yield return namePath;
                }
            }
        }

        /// <summary>
        /// Variables are never marked dirty, neither publish nor own dependencies, and store no
        /// execution result.
        /// </summary>
        public override MarkDirtyBehavior MarkDirtyBehavior
        {
            get { return MarkDirtyBehavior.None; }
        }

        public override bool DependencyPublisher
        {
            get { return false; }
        }

        public override bool DependencyOwner
        {
            get { return false; }
        }

        public override bool StoresExecutionResult
        {
            get { return false; }
        }

        public override bool IsTransientState
        {
            get { return true; }
        }

        public override bool IsDeclaredVariable
        {
            get { return true; }
        }

        public override bool IsAssignable
        {
            get { return true; }
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            // Looks only among non-passthrough child frames and takes the first one named as the
            // default-value argument.
            var defaultValueFrame = frame.GetNonPassthroughChildFrames()
                .FirstOrDefault(child => LogicInfoArgument.DefaultValue.EqualsName(child.Name));
            if (defaultValueFrame == null)
            {
                yield break;
            }

            // A single apply-field-default event carries the default frame's result, and an empty
            // frame list is handed on with it.
            yield return new TraceEventFrameSet(
                infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ApplyFieldDefault, null, defaultValueFrame.Result, false, languageRuleDefId, legacyDecisionTableDefId),
                Enumerable.Empty<ITraceFrame>());
        }

        internal static class DeclareVariableActionDefLoader
        {
            public static void LoadDeclareVariableActionDef(LogicDefLoadContext loadContext, DeclareVariableActionDef declareVariableActionDef)
            {
                // Is this action under an Optimized Action?
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, declareVariableActionDef))
                {
                    return;
                }

                var loadEngine = loadContext.InfoLoadEngine;

                // Deal with the variable's data type
                DataTypeInfo dataTypeInfo;
                // Primitive types are tried first; the entity check applies only when the type is
                // not a supported primitive.
                if (loadEngine.DataTypes.IsSupportedPrimitiveRepositoryDataType(declareVariableActionDef.DataType))
                {
                    dataTypeInfo = loadEngine.DataTypes.ResolveToPrimitiveDataType(declareVariableActionDef.DataType);
                }
                else if (declareVariableActionDef.IsAnEntityDataType)
                {
                    ContainerInfo resolvedEntityInfo;
                    if (!loadEngine.AuthoringErrorCheckers.
                        Ensure_Property_DataTypeEntityName(
                            declareVariableActionDef, declareVariableActionDef.DataTypeEntityName, out resolvedEntityInfo))
                    {
                        // An unresolved entity name ends the load before any variable is created.
                        return;
                    }
                    dataTypeInfo = resolvedEntityInfo;
                }
                else
                {
                    // Any other type is reported with its name, and no variable is created.
                    loadEngine.RecordAuthoringError(
                        declareVariableActionDef,
                        AuthoringErrorMessages.Factory.UnsupportedVariableDatatype(
                            declareVariableActionDef.DataType.ToString()));
                    return;
                }

                // Create the variable
                var variable = loadContext.AddChildInfo<VariableInfo>(declareVariableActionDef);
                variable.DataType = dataTypeInfo;
                variable.ActivationSetting = ActivationSetting.AlwaysActive;
                // Links the definition to the new variable as its source definition.
                loadEngine.CreateSourceDefInfo(declareVariableActionDef, variable);

                // Deal with the declaration's default value
                if (declareVariableActionDef.DefaultValue != null)
                {
                    // A null default leaves DefaultValueSourceExpression unset.
                    variable.DefaultValueSourceExpression = declareVariableActionDef.DefaultValue;
                }
                // Set to true even when no default expression was given.
                variable.AssignDefaultWhenInitializingRuleset = true;

                // If the variable is of an entity, it needs to be an explicit child of the ruleset schema so that the entity
                // participates in the transient state bubble
                if (variable.DataType.IsEntity)
                {
                    loadContext.RuleSetInfo.TransientChildContainers.Add(variable);
                }
            }
        }
    }
}
