/*
 * Describes an action that calls a method — a user-defined function, a static external method, or
 * an instance method — passing arguments and optionally writing the return value and output
 * parameters to targets. The loader copies the library alias, method name, return-assignment
 * expression and each argument's expression and CLR type from the definition. Build first resolves
 * the target function, trying a user-defined function, then an external class found by alias, then
 * an instance method on the value that the alias evaluates to. If nothing resolves, Build stops.
 * Otherwise it binds arguments to parameters, builds the return assignment, and collects
 * value-refresh evals, each in its own aspect. The helper methods report problems by recording
 * authoring errors or throwing BuildException.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Infos.Loaders;
	using Data=System.Data;
	using RuleElements=IxbeLix.Repository.RuleElements;
	using IxbeLix.Runtime.Tracing;
	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;


    /// <summary>
    /// Holds information about a Defined Repository Action
    /// </summary>
    internal class ExecuteMethodActionInfo : ActionInfo, IExecuteMethodActionInfo
    {
        /// <summary>
        /// Created in Initialize together with the refresh collection; both read this info's
        /// Provider.
        /// </summary>
        private ExecuteMethodActionInfoArgumentsCollection _arguments;
        private ExecuteMethodActionInfoValueRefreshEvalInfosCollection _valueRefreshEvalInfos;

        /// <summary>
        /// Trace detail layout: five attributes describing the method, followed by the composed
        /// result action.
        /// </summary>
        static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
        {
            new EvaluationDetailConfig(LogicInfoArgument.FunctionLibrary, EvaluationDetailType.Attribute,
                TraceLiterals.FunctionLibrary),
            new EvaluationDetailConfig(LogicInfoArgument.LibraryType, EvaluationDetailType.Attribute,
                TraceLiterals.LibraryType),
            new EvaluationDetailConfig(LogicInfoArgument.MethodName, EvaluationDetailType.Attribute,
                TraceLiterals.MethodName),
            new EvaluationDetailConfig(LogicInfoArgument.MethodAlias, EvaluationDetailType.Attribute,
                TraceLiterals.MethodAlias),
            new EvaluationDetailConfig(LogicInfoArgument.IsStatic, EvaluationDetailType.Attribute,
                TraceLiterals.IsStatic),
            new EvaluationDetailConfig(LogicInfoArgument.ResultAction, EvaluationDetailType.ComposedAction)
        };
        
        static class TraceLiterals
        {
            public const string FunctionLibrary = "Function Library";
            public const string LibraryType = "Library Type";
            public const string MethodName = "Method Name";
            public const string MethodAlias = "Method Alias";
            public const string IsStatic = "Is Static";
        }

        protected override void Initialize() {
            base.Initialize();
            _arguments = new ExecuteMethodActionInfoArgumentsCollection(this);
            _valueRefreshEvalInfos = new ExecuteMethodActionInfoValueRefreshEvalInfosCollection(this);
        }

        /// <summary>
        /// Appends any required InfoUsages in the usageTable for this and any child infos.
        /// The InfoUsage api is most typically used by ILogicInfoScanners to retrieve the relationships
        /// so that logic can be ordered appropriately.
        /// The precedented InfoType is: UpdatesInfo
        /// </summary>
        /// <param name="infoUsageTable"></param>
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
             // The return target is recorded as updated, not consumed, so logic that reads that
             // target is ordered after this action.
             base.AppendInfoUsages(infoUsageTable);
             infoUsageTable.AddUsage(this, InfoUsageType.Consumes, FunctionInfo);
             infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InstanceContainerEval);
             infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Arguments.Cast<IInfo>());
             infoUsageTable.AddUsage(this, InfoUsageType.Updates, EvalToResultTarget);
        }

        #region Fields
        
        IFunctionInfo IExecuteMethodActionInfo.FunctionInfo
        {
            get { return this.FunctionInfo; }
        }
        
        IEvalInfo IExecuteMethodActionInfo.InstanceContainerEval
        {
            get { return this.InstanceContainerEval; }            
        }
        
        IExecuteMethodActionInfoArgumentsCollection IExecuteMethodActionInfo.Arguments
        {
            // Callers through the interface get the cached read-only view rather than the mutable
            // collection.
            get { return this.Arguments.ReadOnly; }            
        }
        
        IExecuteMethodActionInfoValueRefreshEvalInfosCollection IExecuteMethodActionInfo.ValueRefreshEvalInfos
        {
            get { return this.ValueRefreshEvalInfos.ReadOnly; }            
        }
        
        IEvalInfo IExecuteMethodActionInfo.EvalToResultTarget
        {
            get { return this.EvalToResultTarget; }            
        }

        /// <summary>
        /// Method Name
        /// </summary>
        public string SourceMethodName { get; set; }
        
        /// <summary>
        /// Function Library
        /// </summary>
        public string SourceLibraryName { get; set; }

        /// <summary>
        /// FunctionInfo
        /// </summary>
        public FunctionInfo FunctionInfo { get; set; }
        
        /// <summary>
        /// References Global Instance created when Method is non-static
        /// </summary>
        public EvalInfo InstanceContainerEval { get; set; }
        
        /// <summary>
        /// Assignment Target
        /// </summary>
        public string TargetAssignmentExpression { get; set; }
        
        /// <summary>
        /// collection of values to execute method with
        /// </summary>
        public ExecuteMethodActionInfoArgumentsCollection Arguments
        {
            get { return _arguments; }
        }

        
        public bool Arguments_HasMembers { get; set; }
        
        /// <summary>
        /// Refresh External Method Eval => Target Eval statements used by INDirect value to indicate whether this is in fact fresh
        /// </summary>
        public ExecuteMethodActionInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos
        {
            get { return _valueRefreshEvalInfos; }
        }

        
        public bool ValueRefreshEvalInfos_HasMembers { get; set; }
        
        /// <summary>
        /// Stays null when no return-assignment expression was given.
        /// </summary>
        public EvalInfo EvalToResultTarget { get; set; }
        #endregion

        /// <summary>
        /// Returns the filename (relative to the images location)
        /// of the small image most closely associated with the conditionInfo instance.
        /// </summary>
        protected override String GetIconName() {
            return "ExecuteMethod";
        }

        public override IEnumerable<IxbeLix.Repository.Infos.LogicDebugItem> GetLogicDebugItems() {
            // Union merges the base items without duplicates; one extra item is then added for
            // each argument that has an output target, for example "ArgAction total".
            List<LogicDebugItem> items = new List<LogicDebugItem>(base.GetLogicDebugItems().Union(new[] {
                new LogicDebugItem("EvalToResultTarget", EvalToResultTarget),
                new LogicDebugItem("Arguments", Arguments.Cast<ILogicDebugString>()),
                new LogicDebugItem("ValueRefreshEvalInfos", ValueRefreshEvalInfos.Cast<ILogicDebugString>()),
            }));

            foreach (var arg in Arguments) {
                if (arg.EvalToOutputValueTarget != null) {
                    items.Add(new LogicDebugItem("ArgAction " + arg.ArgumentName, arg.EvalToOutputValueTarget));
                }
            }

            return items;
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame) {
            base.Build(engine, taskFrame);
            DataType = engine.DataTypes.Boolean;
            
            FunctionId = FunctionIds.ExecuteMethodActionFunction;

            // Resolution runs first because every later step reads FunctionInfo.
            BuildAspectWithErrorCheck(engine, "TargetMethod", () => ResolveTargetFunction(engine, taskFrame));
            
            // A failed resolution leaves FunctionInfo null, so the argument, target and refresh
            // steps are skipped.
            if (this.FunctionInfo == null) {
                return;
            }

            BuildAspectWithErrorCheck(engine, "Arguments", () => BuildArguments(engine, taskFrame));
            BuildAspectWithErrorCheck(engine, "Target", () => BuildResultAssignmentAction(engine, taskFrame));
            BuildAspectWithErrorCheck(engine, "RefreshValues", () => BuildValueRefreshInfos(engine, taskFrame));
        }

        private void BuildValueRefreshInfos(BuildEngine engine, BuildTaskFrame taskFrame) {
            // Passes the collection's Add as a callback; every eval that is added also sets
            // ValueRefreshEvalInfos_HasMembers.
            FunctionInfo.AppendRefreshValueEvalsToExternalMethodEval(engine, taskFrame, FunctionInfo, ParentContainer, ValueRefreshEvalInfos.Add);
        }

        /// <summary>
        /// Resolve the function using the FunctionLibrary, function ID and Param types
        /// </summary>
        /// <param name="engine"></param>
        private void ResolveTargetFunction(BuildEngine engine, BuildTaskFrame taskFrame) {
            // Both the method name and the library are required, and the method name is checked
            // first.
            if (String.IsNullOrWhiteSpace(SourceMethodName)) {
                engine.RecordAuthoringError(this, "TargetMethod", AuthoringErrorMessages.Factory.MethodNameIsRequired());
                return;
            }

            if (String.IsNullOrWhiteSpace(SourceLibraryName)) {
                engine.RecordAuthoringError(this, "MethodContext", AuthoringErrorMessages.Factory.MethodContextIsRequired());
                return;
            }

            UdfInfo udfInfo;
            var problemMatchingMethods = new List<BuildErrorMessage>();
            // A user-defined function is tried first, matched by library, name and argument count.
            // A found-but-failed reason is kept and reported only if every later attempt also
            // fails.
            if (engine.TryResolveToUdfInfo(SourceLibraryName, SourceMethodName, Arguments.Count, out udfInfo, out var foundButFailedReason)) {
                this.FunctionInfo = udfInfo;
                return;
            }
            
            if (foundButFailedReason != null) {
                problemMatchingMethods.Add(foundButFailedReason);
            }

            ExternalMethodInfo matchingMethodInfo;
            // Argument CLR types come from the loader and decide between overloads that have the
            // same argument count.
            var argumentCLRTypes = Arguments.Select(info => info.SourceArgumentCLRTypeInfo).ToArray();
            if (TryResolveToExternalMethodInfo(engine, SourceLibraryName, SourceMethodName, argumentCLRTypes, out matchingMethodInfo, out foundButFailedReason)) {
                this.FunctionInfo = matchingMethodInfo;
                // A non-static method on an external class needs an instance, which is obtained by
                // evaluating the library name as an expression.
                if (matchingMethodInfo.IsStatic == false) {
                    EvalInfo containerEvalInfo = engine.BuildEvalInfo(taskFrame, this, this.SourceLibraryName);
                    this.InstanceContainerEval = containerEvalInfo;
                }
                return;
            }
            
            if (foundButFailedReason != null) {
                problemMatchingMethods.Add(foundButFailedReason);
            }

            // Last attempt: the library name is evaluated in the source schema context, and the
            // method is looked up on the resulting value's type.
            var localToContextEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "MethodContext", 
                EvalSchemaContext.NewFromSource(this), this.SourceLibraryName);
            if (localToContextEval.HasAuthoringError) {
                return;
            }

            EvalInfo instanceMethodContext;
            if (TryResolveToExternalInstanceMethodInfo(engine, taskFrame, localToContextEval, SourceMethodName,
                argumentCLRTypes, out instanceMethodContext, out matchingMethodInfo, out foundButFailedReason)) {
                this.FunctionInfo = matchingMethodInfo;
                this.InstanceContainerEval = instanceMethodContext;
                return;
            }

            if (foundButFailedReason != null) {
                problemMatchingMethods.Add(foundButFailedReason);
            }
            
            // Every collected reason is recorded under "TargetMethod" before the general failure
            // is thrown; if none was collected, only the thrown error remains.
            foreach (var problemDescription in problemMatchingMethods) {
                engine.RecordAuthoringError(this, "TargetMethod", problemDescription);
            }

            throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveExternalMethod(SourceLibraryName, SourceMethodName));
        }

        private void BuildArguments(BuildEngine engine, BuildTaskFrame taskFrame) {
            var argValues = Arguments.ToList();
            FunctionInfo function = this.FunctionInfo;
            for (var index = 0; index < argValues.Count; index++) {
                var argValue = argValues[index];
                FunctionParameterInfo functionParmInfo = null;
                // The aspect name defaults to the position, for example "0" or "1"; named
                // arguments use their name instead.
                String aspectName = index.ToString();

                if (String.IsNullOrEmpty(argValue.ArgumentName)) {
                    // Positional arguments take the parameter at the same index;
                    // ElementAtOrDefault gives null when there are more arguments than parameters.
                    functionParmInfo = function.Parameters.ElementAtOrDefault(index);
                } else {
                    // A name is looked up by parameter name or alias, and an unknown name stops
                    // this argument with a BuildException.
                    functionParmInfo = function.GetParameterByNameOrAlias(argValue.ArgumentName);
                    if (functionParmInfo == null) {
                        throw new BuildException(AuthoringErrorMessages.Factory.UnmatchedParameterName(argValue.ArgumentName));
                    }
                    aspectName = argValue.ArgumentName;
                }
				BuildAspectWithErrorCheck(engine, aspectName, () => BuildMethodArgument(engine, taskFrame, argValue, functionParmInfo));
            }
        }

        private void BuildMethodArgument(BuildEngine engine, BuildTaskFrame taskFrame, ExecuteMethodArgumentInfo argValue, FunctionParameterInfo functionParmInfo) {
            argValue.ParameterInfo = functionParmInfo;
            var expression = argValue.SourceExpression;

            // The same expression serves as the value for input parameters and as the assignment
            // target for output parameters.
            EvalInfo sourceEval = engine.BuildEvalInfo(taskFrame, this, expression);

            // Input uses the expression as a value and type-checks it. InputOutput uses it both as
            // a value and as the output target. Output uses it only as the target. Any other
            // direction leaves the argument unchanged apart from its ParameterInfo.
            switch (functionParmInfo.ParameterDirection) {
                case Data.ParameterDirection.Input:
                    argValue.InputValueEval = sourceEval;
                    if (argValue.InputValueEval != null) {
                        // Checks that the parameter type accepts the argument's result type.
                        EnsureTypeCompatabilityForAssignment(functionParmInfo.ParameterType, argValue.InputValueEval.ResultDataType, expression);
                    }
                    return;
                case Data.ParameterDirection.InputOutput:
                    argValue.InputValueEval = sourceEval;
                    argValue.EvalToOutputValueTarget = BuildEvalToAssignmentTargetElement(engine, taskFrame, sourceEval, functionParmInfo.ParameterType);
                    return;
                case Data.ParameterDirection.Output:
                    argValue.EvalToOutputValueTarget = BuildEvalToAssignmentTargetElement(engine, taskFrame, sourceEval, functionParmInfo.ParameterType);
                    return;
            }
        }

        private void BuildResultAssignmentAction(BuildEngine engine, BuildTaskFrame taskFrame) {
            // Null means the method's return value is not assigned anywhere.
            if (TargetAssignmentExpression != null) {
                var sourceEval = engine.BuildEvalInfo(taskFrame, this, TargetAssignmentExpression);
                // The method's return type is the source, so the target must accept values of that
                // type.
                EvalToResultTarget = BuildEvalToAssignmentTargetElement(engine, taskFrame, sourceEval, this.FunctionInfo.ReturnType);
            }
        }

        private static bool TryResolveToExternalMethodInfo(BuildEngine engine, string libraryName, string methodName, CLRTypeInfo[] fullParmTypeNames,
            out ExternalMethodInfo matchingMethodInfo, out BuildErrorMessage foundButFailedReason) {
            
            foundButFailedReason = null;
            matchingMethodInfo = null;
            // Looks up the external class registered under the alias; a missing class or no
            // candidate with that name and argument count returns false with no reason.
            var externalClassInfo = engine.RuleAppInfo.GetExternalClassByAlias(libraryName);
            if (externalClassInfo != null) {
                var potentiallyMatchingMethods = externalClassInfo.GetMethods(methodName, fullParmTypeNames.Length);
                if (potentiallyMatchingMethods != null && potentiallyMatchingMethods.Count > 0) {
                    return TryResolveMethodFromListOfMatchingMethods(potentiallyMatchingMethods, methodName, fullParmTypeNames, out matchingMethodInfo, out foundButFailedReason);
                }
            }

            return false;
        }

        /// <summary>
        /// Resolve function to any one of the methods in the list. If the list contains only one entry, use that. 
        /// Otherwise the single method that is a perfect match for the argument types is used.
        /// </summary>
        /// <param name="methodInfos"></param>
        /// <param name="methodName"></param>
        /// <param name="fullParmTypeNames"></param>
        /// <param name="matchingMethodInfo"></param>
        /// <param name="foundButFailedReason"></param>
        /// <returns></returns>
        private static bool TryResolveMethodFromListOfMatchingMethods(List<ExternalMethodInfo> methodInfos,
            string methodName, CLRTypeInfo[] fullParmTypeNames, out ExternalMethodInfo matchingMethodInfo,
            out BuildErrorMessage foundButFailedReason) {
            // If there's only one method found with the specified name and number of args, go with it. 
            if (methodInfos.Count == 1) {
                // The single candidate is taken without comparing argument types.
                matchingMethodInfo = methodInfos[0];
                foundButFailedReason = null;
                return true;
            }

            // Gather candidates; this will either have a single high-confidence match or multiple methods with the same confidence
            var confidenceMatchPairs = methodInfos.Where(methodInfo => methodInfo.IsPerfectMatchForClrArguments(fullParmTypeNames)).ToList();

            // For example, with overloads Foo(int) and Foo(string) and one int argument, only
            // Foo(int) is a perfect match, so it is chosen.
            if (confidenceMatchPairs.Count == 1) {
                matchingMethodInfo = confidenceMatchPairs[0];
                foundButFailedReason = null;
                return true;
            }

            // Several perfect matches are ambiguous, so a reason is returned for the caller to
            // record.
            if (confidenceMatchPairs.Count > 0) {
                matchingMethodInfo = null;
                foundButFailedReason = AuthoringErrorMessages.Factory.MultipleMatchingMethodsFoundWithNoneMatchingSourceTypes(methodName);
                return false;
            }

            // When no candidate is a perfect match, false is returned with no reason, and only the
            // general failure is reported.
            matchingMethodInfo = null;
            foundButFailedReason = null;
            return false;
        }

        private static bool TryResolveToExternalInstanceMethodInfo(BuildEngine engine, BuildTaskFrame taskFrame, EvalInfo localToContextEval, string methodName,
            CLRTypeInfo[] fullParmTypeNames, out EvalInfo evalToMethodContext, out ExternalMethodInfo matchingMethodInfo, out BuildErrorMessage foundButFailedReason) {
            foundButFailedReason = null;
            matchingMethodInfo = null;
            // The engine resolves the method on the context value's type and returns the eval that
            // yields the instance; if it finds no candidates, the result is false with no reason.
            if (engine.TryResolveToExternalInstanceMethod(taskFrame, localToContextEval, methodName, fullParmTypeNames.Length,
                out evalToMethodContext, out var potentiallyMatchingMethods)) {

                if (potentiallyMatchingMethods != null && potentiallyMatchingMethods.Count > 0) {
                    return TryResolveMethodFromListOfMatchingMethods(potentiallyMatchingMethods, methodName, fullParmTypeNames, out matchingMethodInfo, out foundButFailedReason);
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// The target must resolve to a value element, must accept authored assignment, and must
        /// accept the source type; the same eval is then returned as the target.
        /// </summary>
        private EvalInfo BuildEvalToAssignmentTargetElement(BuildEngine engine, BuildTaskFrame taskFrame, EvalInfo targetEval, DataTypeInfo sourceValueType) {
            if (!targetEval.ResultContext.IsValueInfo) {
                throw new BuildException(AuthoringErrorMessages.Factory.ExpressionCouldNotBeResolvedToAnAssignableElement(targetEval.ExpressionSyntax));
            }

            this.EnsureAuthoredAccessToAssignmentTarget(targetEval, sourceValueType);
            EnsureTypeCompatabilityForAssignment(targetEval.ResultDataType, sourceValueType, targetEval.ExpressionSyntax);
            return targetEval;
        }

        private void EnsureAuthoredAccessToAssignmentTarget(EvalInfo targetEval, DataTypeInfo sourceValueType) {
            // A collection target is checked for collection compatibility; any other target must
            // allow authored assignment of a value.
            if(targetEval.ResultDataType.IsCollection) {
                if(!IsSupportedCollectionAssignment(targetEval.ResultDataType.ToCollectionInfo(), sourceValueType)) {
                    throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedAssignmentOfCollectionFromMethodResult(targetEval.ExpressionSyntax));
                }
            } else {
                BuildErrorMessage notModifiableMessage;
                if(targetEval.ResultContext.IsValueInfo 
                    && !targetEval.ResultContext.ToValueInfo().SupportsAuthoredValueAssignment(this, out notModifiableMessage)) {
                    throw new BuildException(notModifiableMessage);
                }
            }
        }

        private void EnsureAuthoredAccessToAssignmentTarget(EvalInfo targetEval) {
            BuildErrorMessage notModifiableMessage;
            if (targetEval.ResultContext.IsValueInfo
                && !targetEval.ResultContext.ToValueInfo().SupportsAuthoredValueAssignment(this, out notModifiableMessage)) {
                throw new BuildException(notModifiableMessage);
            }
        }

        /// <summary>
        /// A collection target accepts a source of null or unknown type; any other target needs
        /// SupportsAssignmentFrom, except a value-list target, which skips that check.
        /// </summary>
        public static void EnsureTypeCompatabilityForAssignment(DataTypeInfo targetDataType, DataTypeInfo sourceValueDataType, string expression) {
            if(targetDataType.IsCollection) {
                if(!sourceValueDataType.IsNullOrUnknown && !IsSupportedCollectionAssignment(targetDataType.ToCollectionInfo(), sourceValueDataType)) {
                        throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedAssignmentOfCollectionFromMethodResult(expression));
                }
            } else if (!targetDataType.SupportsAssignmentFrom(sourceValueDataType) && !targetDataType.IsValueList) {
                throw new BuildException(
                    AuthoringErrorMessages.Factory.TargetTypeDoesNotSupportAssignmentFromSourceType(sourceValueDataType.FullName, targetDataType.FullName));
            }
        }

        /// <summary>
        /// A non-collection source is never accepted. A primitive-mapped target accepts any
        /// collection; otherwise the member types must be assignable.
        /// </summary>
        private static bool IsSupportedCollectionAssignment(CollectionInfo collectionInfo, DataTypeInfo sourceValueType) {
            if(!sourceValueType.IsCollection) {
                return false;
            }
            if(collectionInfo.MapsToPrimitiveCollection) {
                return true;
            }
            var sourceCollectionInfo = sourceValueType.ToCollectionInfo();
            if(collectionInfo.MemberDataType.SupportsAssignmentFrom(sourceCollectionInfo.MemberDataType)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Generates a trace event reflecting the confg of this situation.
        /// </summary>
        /// <returns></returns>
        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, IxbeLix.Runtime.Tracing.Frames.ITraceFrame frame,
            IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId) {
            // State changes and errors are both taken into the trace details.
            var traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ExecuteMethodAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);
            // Both flags are passed as true, and the detail configs add the method attributes and
            // the composed result action.
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId,
                true, true, EvaluationDetailConfigs);
        }

        /// <summary>
        /// Performs initial Load of ExecuteMethodAction
        /// </summary>
        internal class ExecuteMethodActionDefLoader
        {
            /// <summary>
            /// Create and load a new ExecuteMethodActionInfo from a ExecuteMethodActionDef
            /// </summary>
            public static void LoadExecuteMethodActionDef(LogicDefLoadContext loadContext, RuleElements.ExecuteMethodActionDef executeMethodDef) {
                // If the check fails, no info is added for this definition.
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, executeMethodDef)) {
                    return;
                }

                var loadEngine = loadContext.InfoLoadEngine;
                
                // create this ExecuteMethodAction 
                var executeMethodInfo = loadContext.AddChildInfo<ExecuteMethodActionInfo>(executeMethodDef);
                // The alias may name a function library or external class, or it may be an
                // expression resolved during Build.
                executeMethodInfo.SourceLibraryName = executeMethodDef.AliasName;
                executeMethodInfo.SourceMethodName = executeMethodDef.MethodName;
                // A blank assignment target is left null, so Build does not create a result
                // assignment.
                if (!String.IsNullOrWhiteSpace(executeMethodDef.MethodReturnAssignTo)) {
                    executeMethodInfo.TargetAssignmentExpression = executeMethodDef.MethodReturnAssignTo;
                }
                // create args
                foreach (RuleElements.ExecuteMethodActionParamDef paramDef in executeMethodDef.ParameterValues) {
                    ExecuteMethodArgumentInfo valueInfo = executeMethodInfo.Arguments.AddNew();
                    SourceDefInfo.SourceDefLoader.CreateSourceDefInfo(loadContext.InfoLoadEngine, paramDef);
                    valueInfo.ArgumentName = paramDef.ArgName;
                    valueInfo.SourceExpression = paramDef.ArgValue.BuildFormattedRuleFormula();
                    // The CLR type comes from the assembly name and full type name, and is used
                    // later to choose among overloads.
                    valueInfo.SourceArgumentCLRTypeInfo = loadEngine.DataTypes.GetOrCreateCLRTypeInfo(paramDef.AssemblyName, paramDef.FullTypeName);
                }
            }
        }
    }
}
