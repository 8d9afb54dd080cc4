/*
 * Builds the logic info tree from repository rule definitions. LogicDefLoadContext carries the
 * settings for one branch of the load: parent container, group key, ring number, flags, a pending
 * name override and a pending associated source info. Each Set* method and ForChildLogicContainer
 * clone the context and return the copy, so the caller's context keeps its own settings.
 * LogicDefLoader walks ruleset and element definitions and checks platform support for each. It
 * then sends each definition by type to a per-type loader, which creates child infos through the
 * context's AddChildInfo methods.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Logic_Infos.Actions;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Infos.Loaders
{
    #region LogicDefLoadContext
    /// <summary>
    /// Holds the settings that each new child logic info takes on during loading. A derived context
    /// is made with CloneInternal and is changed only in the copy, so settings reach only the
    /// branch that was handed the new context.
    /// </summary>
    internal sealed class LogicDefLoadContext
    {
        #region Private Members

        private readonly InfoLoadEngine _engine;
        private readonly RuleSetInfo _ruleSetInfo;
        /// <summary>
        /// The container that receives new children and supplies their default role, execution
        /// model and execution count. Only New and ForChildLogicContainer set it; a context built
        /// by the bare constructor leaves it null and must not be used to add or list children.
        /// </summary>
        private ILogicalContainerInfo _parentLogicContainer;
        /// <summary>
        /// Defaults to 0. It is copied onto each child and passed to the clear-agenda action built
        /// for that child.
        /// </summary>
        private int _ringNumber;
        /// <summary>
        /// When true, each new child other than exclusive rules and exclusive rule conditions gets
        /// a post-execute clear-agenda behavior.
        /// </summary>
        private bool _insertClearAgendaActionAfterActions;
        /// <summary>
        /// One-shot name. The next AddChildInfo(def) call on this same instance uses it and sets it
        /// back to null. Clones made earlier still hold it.
        /// </summary>
        private string _oneTimeNameOverride;
        private bool _autoRepairElementNameProblems;
        private bool _isVisibleToAuthor;
        /// <summary>
        /// Selects which group of the parent's children new infos join and ChildLogic lists.
        /// </summary>
        private string _logicGroupKey;
        /// <summary>
        /// One-shot association. It is given to the next child created through this instance and
        /// then cleared.
        /// </summary>
        private TransformedSourceDefInfo _associatedSourceRuleInfo;
            
        #endregion
				
        #region Constructor

        /// <summary>
        /// Sets only the engine and ruleset. All other fields keep their defaults (null, 0, false),
        /// so IsVisibleToAuthor starts false here.
        /// </summary>
        public LogicDefLoadContext(InfoLoadEngine engine, RuleSetInfo ruleSetInfo)
        {
            _engine = engine;
            _ruleSetInfo = ruleSetInfo;
        }

        /// <summary>
        /// Unlike the bare constructor, this marks children visible to the author by default.
        /// </summary>
        public static LogicDefLoadContext New(InfoLoadEngine engine, RuleSetInfo ruleSetInfo, ILogicalContainerInfo parentLogicContainer, string logicGroupKey)
        {
            return new LogicDefLoadContext(engine, ruleSetInfo) { _logicGroupKey = logicGroupKey, _parentLogicContainer = parentLogicContainer, _isVisibleToAuthor = true };
        }
			
        #endregion

        #region Private Members

        /// <summary>
        /// Copies every field into a new instance. This is a shallow copy: the engine, ruleset,
        /// parent container and source info objects are shared, not duplicated.
        /// </summary>
        private LogicDefLoadContext CloneInternal()
        {
            return new LogicDefLoadContext(_engine, _ruleSetInfo)
            {
                _parentLogicContainer = _parentLogicContainer,
                _ringNumber = _ringNumber,
                _insertClearAgendaActionAfterActions = _insertClearAgendaActionAfterActions,
                _autoRepairElementNameProblems = _autoRepairElementNameProblems,
                _logicGroupKey = _logicGroupKey,
                _isVisibleToAuthor = _isVisibleToAuthor,
                _oneTimeNameOverride = _oneTimeNameOverride,
                _associatedSourceRuleInfo = _associatedSourceRuleInfo
            };
        }
			
        #endregion
				
        #region Public Properties

        /// <summary>
        /// Lists the children already added under the parent for this context's group key, by
        /// looking them up in the parent's container.
        /// </summary>
        public IEnumerable<LogicInfo> ChildLogic => _parentLogicContainer.ContainerInfo.Values.GetChildLogicFor(_parentLogicContainer, _logicGroupKey);

        public InfoLoadEngine InfoLoadEngine => _engine;

        public RuleSetInfo RuleSetInfo => _ruleSetInfo;

        public int RingNumber => _ringNumber;

        public bool InsertClearAgendaActionAfterActions => _insertClearAgendaActionAfterActions;

        public String OneTimeNameOverride => _oneTimeNameOverride;

        public bool AutoRepairElementNameProblems => _autoRepairElementNameProblems;

        public bool IsVisibleToAuthor => _isVisibleToAuthor;

        #endregion

        #region Public Methods

        /// <summary>
        /// Creates the child, registers def as its source, then names it. Example: with an override
        /// "X" pending, the first call names its child "X" and clears the override, and a second
        /// call uses def.Name.
        /// </summary>
        public T AddChildInfo<T>(RuleRepositoryDefBase def) where T : LogicInfo
        {
            var newInfo = AddChildInfo<T>();
            _engine.CreateSourceDefInfo(def, newInfo);
            if (_oneTimeNameOverride != null)
            {
                newInfo.Name = _oneTimeNameOverride;
                _oneTimeNameOverride = null;
            }
            else
            {
                newInfo.Name = def.Name;
            }
            return newInfo;
        }

        /// <summary>
        /// Adds a child with the inherited settings but no source definition. The name override is
        /// left pending.
        /// </summary>
        public T AddChildInfo<T>() where T : LogicInfo
        {
            var newInfo = _parentLogicContainer.AddNewChild<T>(_logicGroupKey);
            ApplyChildLogicInfoSettings(newInfo);
            return newInfo;
        }

        /// <summary>
        /// The action uses this context's ring number and mode NoContainers, and it replaces any
        /// post-execute behavior already on the info.
        /// </summary>
        private void AppendPostExecuteClearAgendaAction(LogicInfo afterInfo)
        {
            var clearAction = _engine.BuildEngine.GetClearAgendaAction(RingNumber, AgendaClearMode.NoContainers);
            afterInfo.PostExecuteAgendaBehavior = clearAction;
        }

        /// <summary>
        /// True only when the parent is a LogicInfo whose role is OptimizedOwner, SequenceOwner or
        /// SequenceChild. Any other parent type or role gives false.
        /// </summary>
        public bool ChildrenCanAutoRetract
        {
            get
            {
                if (_parentLogicContainer is LogicInfo)
                {
                    LogicInfo parent = (LogicInfo)_parentLogicContainer;
                    if (parent.LogicDependencyRole == LogicDependencyRole.OptimizedOwner)
                        return true;

                    if (parent.LogicDependencyRole == LogicDependencyRole.SequenceOwner)
                        return true;

                    if (parent.LogicDependencyRole == LogicDependencyRole.SequenceChild)
                        return true;

                }

                return false;
            }
        }

        /// <summary>
        /// Applies the parent's defaults first. It then hands over the pending associated source
        /// info, so only the first child created through this instance receives it.
        /// </summary>
        private void ApplyChildLogicInfoSettings<T>(T info) where T : LogicInfo
        {
            info.ActivationSetting = ActivationSetting.ActiveByDefault;
            info.RingNumber = RingNumber;
            info.DataType = _engine.DataTypes.Boolean;
            info.LogicDependencyRole = _parentLogicContainer.DefaultChildLogicDependencyRole;
            info.MaxExecutionCount = _parentLogicContainer.MaxExecutionCount;
            info.ExecutionModel = _parentLogicContainer.DefaultChildExecutionModel;
            info.IsVisibleToAuthor = _isVisibleToAuthor;
            if (_associatedSourceRuleInfo != null)
            {
                info.AssociatedSourceDefInfo = _associatedSourceRuleInfo;
                _associatedSourceRuleInfo = null;
            }
            if (InsertClearAgendaActionAfterActions)
            {
                // Exclusive rules and exclusive rule conditions never get the clear-agenda
                // behavior, even when the flag is set.
                if (!(info is ExclusiveRuleConditionInfo) && !(info is ExclusiveRuleInfo))
                    AppendPostExecuteClearAgendaAction(info);
            }
        }

        /// <summary>
        /// Returns a context for loading into childContainer. The clone keeps the ring number,
        /// flags and any pending override or association, while this context keeps its original
        /// parent and key.
        /// </summary>
        public LogicDefLoadContext ForChildLogicContainer(ILogicalContainerInfo childContainer, string logicGroupKey)
        {
            var result = CloneInternal();
            result._parentLogicContainer = childContainer;
            result._logicGroupKey = logicGroupKey;
            return result;
        }

        /// <summary>
        /// Like the other setters, this changes only the clone given back through resultContext.
        /// </summary>
        public void SetRingNumber(Int32 value, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            resultContext._ringNumber = value;
        }

        /// <summary>
        /// True only when the direct parent is a RuleSetInfo whose role is SequenceOwner.
        /// </summary>
        public bool IsAutoSequentialRulesetRoot
        {
            get
            {
                if ((_parentLogicContainer is RuleSetInfo) && ((RuleSetInfo)_parentLogicContainer).LogicDependencyRole == LogicDependencyRole.SequenceOwner)
                    return true;

                return false;
            }
        }

        public bool ChildrenCanOwnDependencies => _parentLogicContainer.ChildrenCanOwnDependencies;

        public void SetClearAgendaAfterExecute(Boolean value, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            resultContext._insertClearAgendaActionAfterActions = value;
        }

        public void SetOneTimeNameOverride(String value, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            resultContext._oneTimeNameOverride = value;
        }

        /// <summary>
        /// Chains associations. If this context already holds association A and B is passed in,
        /// B.ParentAssociatedSourceDefInfo becomes A and the new context holds B. The argument
        /// object itself is modified, and it must not be null when an association is already held.
        /// </summary>
        public void SetAssociatedSourceRuleInfo(TransformedSourceDefInfo associatedSourceRuleInfo, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            if (resultContext._associatedSourceRuleInfo != null)
            {
                associatedSourceRuleInfo.ParentAssociatedSourceDefInfo = resultContext._associatedSourceRuleInfo;
            }
            resultContext._associatedSourceRuleInfo = associatedSourceRuleInfo;
        }

        public void SetAutoRepairElementNameProblems(Boolean value, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            resultContext._autoRepairElementNameProblems = value;
        }

        public void Set_IsVisibleToAuthor(Boolean value, out LogicDefLoadContext resultContext)
        {
            resultContext = CloneInternal();
            resultContext._isVisibleToAuthor = value;
        }

        /// <summary>
        /// Gives a unique name to every child of logicContainer in the default (null) group whose
        /// name is blank or repeats an earlier one. The first holder of a name keeps it. It uses
        /// only its parameters, not this context's state.
        /// </summary>
        public void RepairBadElementNames(BuildEngine engine, ILogicalContainerInfo logicContainer)
        {
            // Holds names already taken. Comparison uses the default, case-sensitive string
            // comparer.
            Dictionary<string, LogicInfo> existingLookup = new Dictionary<string, LogicInfo>();
            List<LogicInfo> badElements = new List<LogicInfo>();
            foreach (var info in logicContainer.ContainerInfo.Values.GetChildLogicFor(logicContainer, null))
            {
                if (String.IsNullOrWhiteSpace(info.Name))
                {
                    badElements.Add(info);
                    continue;
                }

                if (existingLookup.ContainsKey(info.Name))
                {
                    badElements.Add(info);
                    continue;
                }

                existingLookup.Add(info.Name, info);
            }

            // Each bad element gets "R" plus the smallest number, from seq upward, that is not yet
            // taken. Example: names "R1", "", "Foo", "Foo". The blank one skips R1 and gets R2.
            // The second "Foo" then skips R2 and gets R3.
            int seq = 1;
            foreach (var info in badElements)
            {
                string nextName = "R" + seq;
                while (existingLookup.ContainsKey(nextName))
                {
                    seq++;
                    nextName = "R" + seq;
                }

                // Only elements that had a real, duplicated name are logged. Blank names are
                // replaced without a log line. The logged full name is the one held before
                // renaming.
                if (!String.IsNullOrWhiteSpace(info.Name))
                {
                    engine.BuildLog.WriteLine(String.Format("Auto assigned name '{0}' to element '{1}'", nextName, info.FullName));
                }

                info.Name = nextName;
                // Recording the new name stops later bad elements from being given the same one.
                existingLookup.Add(info.Name, info);
            }
        }
			
        #endregion
    }
    #endregion

    #region LogicDefLoader
			
    /// <summary>
    /// Static entry points that turn rule set and rule element definitions into infos, reporting
    /// problems through build task frames.
    /// </summary>
    internal sealed class LogicDefLoader
    {
        #region OuterLevel Load Methods

        /// <summary>
        /// Loads each ruleset definition in its own task frame. Here an unsupported platform is
        /// recorded as an authoring error and the ruleset is still loaded afterwards.
        /// </summary>
        public static void Load_ContainerLogicElements(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, ILogicalContainerInfo parentContainerInfo, IEnumerable<RuleSetDef> ruleDefs)
        {
            foreach (var e in ruleDefs)
            {
                using (var loadTaskFrame = parentTaskFrame.BeginFrame("Load", e))
                {
                    BuildErrorMessage errorMessage;
                    if (!((IPlatformSupport)e).SupportsPlatform(engine.BuildEngine.Platform, out errorMessage))
                    {
                        loadTaskFrame.RecordAuthoringError(errorMessage);
                    }
                    loadTaskFrame.InvokeWithErrorCheck(RuleSetInfo.RuleSetDefLoader.Load_ContainerRulesetDef, loadTaskFrame, engine, parentContainerInfo, e);
                }
            }
        }
			
        #endregion

        #region Public Load Methods

        /// <summary>
        /// Wraps the whole list in a single "Load ChildLogic" frame. Each element then opens its
        /// own nested frame in LoadLogicElement.
        /// </summary>
        public static void Load_ChildLogic(BuildTaskFrame parentTaskFrame, LogicDefLoadContext loadContext, IEnumerable<RuleElementDef> logicDefsCollection)
        {
            using (var buildTaskFrame = parentTaskFrame.BeginFrame("Load ChildLogic"))
            {
                buildTaskFrame.InvokeWithErrorCheck(Load_ChildLogic_Internal, buildTaskFrame, loadContext, logicDefsCollection);
            }
        }

        /// <summary>
        /// Elements are loaded in the order the collection yields them.
        /// </summary>
        private static void Load_ChildLogic_Internal(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, IEnumerable<RuleElementDef> logicDefsCollection)
        {
            foreach (var logicDef in logicDefsCollection)
            {
                LoadLogicElement(currentTaskFrame, loadContext, logicDef);
            }
        }
			
        #endregion
				
        #region Public Load Methods
			
        /// <summary>
        /// Loads one definition in its own frame. If the definition does not support the build
        /// platform, the error is recorded and the element is skipped.
        /// </summary>
        public static void LoadLogicElement(BuildTaskFrame parentTaskFrame, LogicDefLoadContext loadContext, RuleElementDef ruleDef)
        {
            using (var buildTaskFrame = parentTaskFrame.BeginFrame("Load", ruleDef))
            {
                BuildErrorMessage errorMessage;
                if (!((IPlatformSupport)ruleDef).SupportsPlatform(loadContext.InfoLoadEngine.BuildEngine.Platform, out errorMessage))
                {
                    buildTaskFrame.RecordAuthoringError(errorMessage);
                    return;
                }
                buildTaskFrame.InvokeWithErrorCheck(Inner_LoadLogicElement, buildTaskFrame, loadContext, ruleDef);
            }
        }

        /// <summary>
        /// Chooses the loader by the definition's runtime type. For simple and exclusive rules, the
        /// guarded case must come before the unguarded one for the same type, because the compiler
        /// rejects a case that an earlier case already covers.
        /// </summary>
        private static void Inner_LoadLogicElement(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, RuleElementDef ruleElementDef)
        {
            switch (ruleElementDef)
            {
                case TemplateValueDef templateValueDef:
                    TemplatedLogicInfo.TemplateValueDefLoader.LoadTemplateValueDef(currentTaskFrame, loadContext, templateValueDef);
                    break;
                case WhileRuleDef whileRule:
                    WhileRuleInfo.WhileRuleDefLoader.LoadWhileRuleDef(currentTaskFrame, loadContext, whileRule);
                    break;
                // When the parent lets children own dependencies, simple rules load as optimized
                // rules. The created info returned through out is discarded.
                case SimpleRuleDef simpleRule when loadContext.ChildrenCanOwnDependencies:
                    OptimizedRuleInfo.OptimizedRuleDefLoader.Load_Optimized_SimpleRuleDef(
                        currentTaskFrame, loadContext, simpleRule, out _);
                    break;
                case SimpleRuleDef simpleRule:
                    SimpleRuleInfo.SimpleRuleDefLoader.Load_Seq_SimpleRuleDef(currentTaskFrame, loadContext, simpleRule);
                    break;
                // Exclusive rules follow the same split: optimized loading when the parent lets
                // children own dependencies, sequential loading otherwise.
                case ExclusiveRuleDef exclusiveRule when loadContext.ChildrenCanOwnDependencies:
                    OptimizedExclusiveRuleInfo.OptimizedExclusiveRuleDefLoader.Load_Optimized_ExclusiveRuleDef(
                        currentTaskFrame, loadContext, exclusiveRule);
                    break;
                case ExclusiveRuleDef exclusiveRule:
                    ExclusiveRuleInfo.ExclusiveRuleDefLoader.Load_Seq_ExclusiveRuleDef(currentTaskFrame, loadContext, exclusiveRule);
                    break;
                case DecisionTableDef decisionTable:
                    // The legacy loader is used when the table asks for compatibility mode or its
                    // ruleset runs in Optimized mode. Otherwise the current decision table loader
                    // is used.
                    if (decisionTable.UseCompatibilityMode || decisionTable.ThisRuleSet.RunMode == RuleSetRunMode.Optimized)
                        LegacyDecisionTableInfo.LegacyDecisionTableDefLoader.LoadLegacyDecisionTableDef(currentTaskFrame, loadContext, decisionTable);
                    else
                        DecisionTableInfo.Loader.Load(currentTaskFrame, loadContext, decisionTable);
                    break;
                case SetValueActionDef setAction:
                    // Plain action loaders receive only the context. Loaders that can hold nested
                    // logic also receive the task frame.
                    SetValueActionInfo.SetValueActionDefLoader.LoadSetValueActionDef(loadContext, setAction);
                    break;
                case LanguageRuleDef languageRuleDef:
                    LanguageRuleInfo.LanguageRuleDefLoader.LoadLanguageRuleDef(currentTaskFrame, loadContext, languageRuleDef);
                    break;
                case HaltRuleSetActionDef haltAction:
                    HaltExecutionActionInfo.HaltRuleSetActionDefLoader.LoadHaltRuleSetActionDef(loadContext, haltAction);
                    break;
                case FireNotificationActionDef fireNotifyAction:
                    FireNotificationActionInfo.FireNotificationActionDefLoader.LoadFireNotificationActionDef(loadContext, fireNotifyAction);
                    break;
                case SetFieldInvalidActionDef setFieldInvalidAction:
                    SetFieldInvalidActionInfo.SetFieldInvalidActionDefLoader.LoadSetFieldInvalidActionDef(loadContext, setFieldInvalidAction);
                    break;
                case ActivateRuleSetActionDef setRuleSetActiveAction:
                    SetRulesetActivationActionInfo.SetRuleSetActivationDefLoader.LoadActivateRulesetActionDef(loadContext, setRuleSetActiveAction);
                    break;
                case DeactivateRuleSetActionDef setRuleSetActiveAction:
                    SetRulesetActivationActionInfo.SetRuleSetActivationDefLoader.LoadDeactivateRulesetActionDef(loadContext, setRuleSetActiveAction);
                    break;
                case ActivateCategoryActionDef setCategoryActiveAction:
                    SetCategoryActivationActionInfo.CategoryActivationActionDefLoader.LoadActivateCategoryActionDef(loadContext, setCategoryActiveAction);
                    break;
                case DeactivateCategoryActionDef setCategoryActiveAction:
                    SetCategoryActivationActionInfo.CategoryActivationActionDefLoader.LoadDeactivateCategoryActionDef(loadContext, setCategoryActiveAction);
                    break;
                case ExecuteSqlQueryActionDef executeQueryAction:
                    ExecuteSqlQueryActionInfo.ExecuteSqlQueryActionDefLoader.LoadExecuteSqlQueryActionDef(loadContext, executeQueryAction);
                    break;
                case DeclareVariableActionDef declareVariableAction:
                    VariableInfo.DeclareVariableActionDefLoader.LoadDeclareVariableActionDef(loadContext, declareVariableAction);
                    break;
                case AddCollectionMemberActionDef addMemberAction:
                    AddCollectionMemberActionInfo.AddCollectionMemberActionDefLoader.LoadAddCollectionMemberActionDef(loadContext, addMemberAction);
                    break;
                case RemoveCollectionMemberActionDef removeMemberAction:
                    RemoveCollectionMemberActionInfo.RemoveCollectionMemberActionDefLoader.LoadRemoveCollectionMemberActionDef(loadContext, removeMemberAction);
                    break;
                case ClearCollectionActionDef clearCollectionAction:
                    ClearCollectionActionInfo.ClearCollectionActionDefLoader.LoadClearCollectionActionDef(loadContext, clearCollectionAction);
                    break;
                case SortCollectionActionDef sortCollectionAction:
                    SortCollectionActionInfo.SortCollectionActionDefLoader.LoadSortCollectionActionDef(loadContext, sortCollectionAction);
                    break;
                case CopyCollectionActionDef copyCollectionAction:
                    CopyCollectionActionInfo.CopyCollectionActionDefLoader.LoadCopyCollectionActionDef(loadContext, copyCollectionAction);
                    break;
                case CopyEntityActionDef copyEntityAction:
                    CopyEntityActionInfo.CopyEntityActionDefLoader.LoadCopyEntityActionDef(loadContext, copyEntityAction);
                    break;
                case ExecuteActionDef loadRulesAction:
                    ExecuteRuleSetActionInfo.ExecuteActionDefLoader.LoadExecuteRuleSetActionDef(loadContext, loadRulesAction);
                    break;
                case ExecuteMemberRuleSetActionDef executeMemberRuleSetAction:
                    ExecuteMemberRuleSetActionInfo.ExecuteMemberRuleSetActionDefLoader.LoadExecuteMemberRuleSetActionDef(loadContext, executeMemberRuleSetAction);
                    break;
                case SendMailActionDef sendMailAction:
                    SendMailActionInfo.SendMailActionDefLoader.LoadSendMailActionDef(loadContext, sendMailAction);
                    break;
                case ExecuteXPathQueryActionDef executeXPathAction:
                    ExecuteXPathQueryActionInfo.ExecuteXPathQueryActionDefLoader.LoadExecuteXPathQueryActionDef(loadContext, executeXPathAction);
                    break;
                case ExecuteMethodActionDef executeMethodAction:
                    ExecuteMethodActionInfo.ExecuteMethodActionDefLoader.LoadExecuteMethodActionDef(loadContext, executeMethodAction);
                    break;
                case ExecuteWebServiceOperationActionDef executeWebServiceCallAction:
                    // When the build engine excludes NetFx-only actions, this definition is
                    // skipped without creating an info or recording an error. The workflow case
                    // below does the same.
                    if (!loadContext.InfoLoadEngine.BuildEngine.IncludeNetFxOnlyActions) break;
                    ExecuteWebServiceActionInfo.ExecuteWebServiceOperationActionDefLoader.LoadExecuteWebServiceActionDef(loadContext, executeWebServiceCallAction);
                    break;
                case ExecuteWorkflowActionDef executeWorkflowAction:
                    if (!loadContext.InfoLoadEngine.BuildEngine.IncludeNetFxOnlyActions) break;
                    ExecuteWorkflowActionInfo.ExecuteWorkflowActionDefLoader.LoadExecuteWorkflowActionDef(loadContext, executeWorkflowAction);
                    break;
                case RefreshFieldsActionDef refreshFieldsAction:
                    RefreshFieldsActionInfo.RefreshFieldsActionDefLoader.LoadRefreshFieldsActionDef(loadContext, refreshFieldsAction);
                    break;
                case ExecuteRestServiceActionDef executeRestServiceCallAction:
                    ExecuteRestServiceActionInfo.ExecuteRestServiceActionDefLoader.LoadExecuteRestServiceActionDef(loadContext, executeRestServiceCallAction);
                    break;
                case MapDataActionDef mapDataAction:
                    MapDataActionInfo.MapDataActionDefLoader.LoadMapDataActionDef(loadContext, mapDataAction);
                    break;
                case ExecuteJavaScriptFunctionActionDef executeJavaScriptFunctionAction:
                    ExecuteJavaScriptFunctionActionInfo.ExecuteJavaScriptFunctionActionDefLoader.LoadExecuteJavaScriptFunctionActionDef(loadContext, executeJavaScriptFunctionAction);
                    break;
                case ForEachActionDef forEachActionDef:
                    ForEachActionInfo.ForEachActionDefLoader.LoadForEachActionDef(currentTaskFrame, loadContext, forEachActionDef);
                    break;
                case IxbeLix.Repository.RuleElements.ExecuteDecisionActionDef execDecisionActionDef:
                    IxbeLix.Repository.Infos.Logic_Infos.Actions.ExecuteDecisionActionInfo.ExecuteDecisionActionDefLoader.LoadExecuteDecisionActionDef(loadContext, execDecisionActionDef);
                    break;
                // Any type not listed, including a null definition (type patterns never match
                // null), ends here and throws a BuildException.
                default:
                    throw new BuildException(AuthoringErrorMessages.Factory.UnexpectedRepositoryElement(ruleElementDef));
            }
        }
			
        #endregion

        #region Independent RuleSet Methods

        /// <summary>
        /// Creates a top-level container for an independent ruleset, active by default and named
        /// after the definition. The source def is registered before the vocabulary is loaded, and
        /// the vocabulary loader receives the container's full name.
        /// </summary>
        public static void Load_IndependentRuleSetDataType(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, RuleSetDef ruleSetDef)
        {
            var info = engine.AddNewContainer<ContainerInfo>();
            info.ActivationSetting = ActivationSetting.ActiveByDefault;
            info.Name = ruleSetDef.Name;
            info.ValueClass = ValueClass.IndependentRuleset;
            engine.CreateSourceDefInfo(ruleSetDef, info);

            info.Vocabulary = VocabularyInfo.VocabularyLoader.Load_ExpressionTemplateVocabulary(engine, info.FullName, ruleSetDef);
        }
			
        #endregion

        #region Version Methods

        /// <summary>
        /// Turns a zero-based index into a one-based key: index 0 gives "VersionedLogic1", and
        /// index 2 gives "VersionedLogic3".
        /// </summary>
        public static string GetVersionKey(int versionIndex)
        {
            return "VersionedLogic" + (versionIndex + 1);
        }
			
        #endregion
    }
    #endregion
}
