/*
 * Holds a function's authored definition (name, return type, parameters) and turns its
 * value-refresh settings into evaluation nodes during a build. Loading calls LoadRuleWriteInfos,
 * which sets one of two refresh flags or a list of refresh paths. Building calls
 * AppendRefreshValueEvalsToExternalMethodEval, which hands one eval per flag or path to a delegate
 * supplied by the caller. A path that begins with a parameter alias is resolved against that
 * argument's container; any other path is resolved against the current container. SetInfoProvider
 * must run before the collections are used, because it is what creates them.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
    internal abstract class FunctionInfo : IRequiresInfoProvider, IFunctionInfo, IDefInfo, IVisualDisplayInfo
    {
        /// <summary>
        /// Set only by SetInfoProvider; protected so subclasses can read it.
        /// </summary>
        protected IRuleAppInfoProvider _provider;
        private FunctionInfoParametersCollection _parameters;
        private FunctionInfoRefreshExternalSourcePathsCollection _refreshExternalSourcePaths;

        /// <summary>
        /// Creates the parameter and refresh-path collections with this object as their owner. It
        /// runs only from SetInfoProvider, so Parameters and RefreshExternalSourcePaths stay null
        /// until a provider is set. An override that skips the base call leaves both collections
        /// null.
        /// </summary>
        protected virtual void Initialize()
        {
            _parameters = new FunctionInfoParametersCollection(this);
            _refreshExternalSourcePaths = new FunctionInfoRefreshExternalSourcePathsCollection(this);
        }

        public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            // Records that the function depends on its return type.
            infoUsageTable.AddUsage(this, InfoUsageType.UsesType, ReturnType);
        }

        #region IRequiresInfoProvider members
        void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
        {
            // The provider is stored before Initialize so that it is already available when the
            // collections are built.
            _provider = provider;
            Initialize();
        }
        
        public IRuleAppInfoProvider Provider
        {
            get { return _provider; }
        }
        #endregion

        #region Info members
        public int InfoId
        {
            get;
            set;
        }
        #endregion

        #region IFunctionInfo members

        ISourceDefInfo IFunctionInfo.SourceDefInfo
        {
            get { return SourceDefInfo; }
        }

        IDataTypeInfo IFunctionInfo.ReturnType
        {
            get { return ReturnType; }
        }

        ICLRTypeInfo IFunctionInfo.CLRReturnType
        {
            get { return CLRReturnType; }
        }

        IFunctionInfoParametersCollection IFunctionInfo.Parameters
        {
            // Callers using the interface get the collection's ReadOnly view, not the editable
            // collection that build code fills.
            get { return Parameters.ReadOnly; }
        }
        #endregion
     

        #region IDefInfo members
        public Guid SourceDefGuid
        {
            // Guid.Empty stands for a function with no source definition attached.
            get { return (SourceDefInfo != null) ? SourceDefInfo.SourceDefGuid : Guid.Empty; }
        }

        void IDefInfo.SetSourceDefInfo(SourceDefInfo sourceDefInfo)
        {
            SourceDefInfo = sourceDefInfo;
        }

        public SourceDefInfo SourceDefInfo
        {
            get;
            set;
        }
        #endregion

        public string Name
        {
            get;
            set;
        }

        public DataTypeInfo ReturnType
        {
            get;
            set;
        }

        public CLRTypeInfo CLRReturnType
        {
            get;
            set;
        }

        public bool HasReturnValue
        {
            get;
            set;
        }

        public FunctionInfoParametersCollection Parameters
        {
            get { return _parameters; }
        }

        public bool Parameters_HasMembers
        {
            get;
            set;
        }

        public FunctionInfoRefreshExternalSourcePathsCollection RefreshExternalSourcePaths
        {
            get { return _refreshExternalSourcePaths; }
        }

        public bool RefreshExternalSourcePaths_HasMembers
        {
            get;
            set;
        }

        /// <summary>
        /// RefreshAllExternalValues takes precedence over RefreshChildExternalValues, both in
        /// LoadRuleWriteInfos and in the build step.
        /// </summary>
        public bool RefreshAllExternalValues
        {
            get;
            set;
        }

        public bool RefreshChildExternalValues
        {
            get;
            set;
        }

        #region IVisualDisplayInfo Members
        bool IVisualDisplayInfo.SupportsTraceEvaluationDetail
        {
            // Function definitions never offer trace evaluation detail in the visual display.
            get { return false; }
        }

        string IVisualDisplayInfo.TreeIconName
        {
            get { return GetIconName(); }
        }
        #endregion

        protected abstract string GetIconName();
        public abstract string FullName { get; }

        /// <summary>
        /// Builds a signature such as "Total(a T) returns R". Each parameter is shown as its alias
        /// followed by its CLR type, separated by commas, and no parameters gives empty
        /// parentheses. Needs Parameters, so SetInfoProvider must have run.
        /// </summary>
        public override string ToString()
        {
            List<string> parms = new List<string>();
            foreach (FunctionParameterInfo p in Parameters)
            {
                parms.Add(string.Format("{0} {1}", p.ParameterAlias, p.ParameterCLRType));
            }
            string joinedParms = string.Join(", ", parms);
            return string.Format("{0}({1}) returns {2}", Name, joinedParms, ReturnType);
        }

        /// <summary>
        /// Searches all parameters by alias first and only then by declared name, so an alias wins
        /// over another parameter whose name is the same string. Returns null when nothing matches.
        /// </summary>
        public FunctionParameterInfo GetParameterByNameOrAlias(string name)
        {
            FunctionParameterInfo parm = Parameters.FirstOrDefault(info => info.ParameterAlias == name);

            if (parm != null)
                return parm;

            return Parameters.FirstOrDefault(info => info.ParameterName == name);

        }
        /// <summary>
        /// Checks parameters in collection order and stops at the first whose alias is the whole
        /// expression or a dotted prefix of it. For alias "cust", "cust.Address.City" matches with
        /// relative path "Address.City" and "cust" matches with a null relative path. "customer.Id"
        /// and "cust." match nothing, because a prefix needs the dot plus at least one character
        /// after it.
        /// </summary>
        internal bool TryMatchParameterNameAsExpressionPrefix(string expression, out FunctionParameterInfo matchingParm, out string relativeExpressionFromArg)
        {
            foreach (FunctionParameterInfo parmInfo in Parameters)
            {

                string varName = parmInfo.ParameterAlias;

                // is parameter name prefix of expression.
                if (expression.StartsWith(varName + ".") && expression.Length > varName.Length + 1)
                {
                    matchingParm = parmInfo;
                    relativeExpressionFromArg = expression.Substring(varName.Length + 1);
                    return true;
                }

                // does expression match parameter name exactly
                if (expression == varName)
                {
                    matchingParm = parmInfo;
                    relativeExpressionFromArg = null;
                    return true;
                }
            }
            // On failure both out values are null, since every return path must assign them.
            matchingParm = null;
            relativeExpressionFromArg = null;
            return false;
        }

        #region Serialization - Load

        /// <summary>
        /// Applies exactly one refresh mode. refreshAll sets RefreshAllExternalValues; otherwise
        /// refreshSelfAndChildren sets RefreshChildExternalValues. Only when both are false are
        /// ruleWriteInfos turned into refresh paths, and a null or empty array adds nothing. Each
        /// path keeps its recursion flag. A blank path throws a BuildException naming the function,
        /// and paths added before it stay in the collection.
        /// </summary>
        protected static void LoadRuleWriteInfos(FunctionInfo methodInfo, bool refreshAll, bool refreshSelfAndChildren, RuleWriteInfo[] ruleWriteInfos)
        {
            if (refreshAll)
            {
                methodInfo.RefreshAllExternalValues = true;
            }
            else if (refreshSelfAndChildren)
            {
                methodInfo.RefreshChildExternalValues = true;
            }
            else if (ruleWriteInfos != null && ruleWriteInfos.Length != 0)
            {
                foreach (RuleWriteInfo ruleWriteInfo in ruleWriteInfos)
                {
                    if (string.IsNullOrEmpty(ruleWriteInfo.Path))
                    {
                        throw new BuildException(AuthoringErrorMessages.Factory.ValueRefreshPathIsBlank(methodInfo.FullName));
                    }
                    ExternalRefreshPathInfo refreshInfo = methodInfo.RefreshExternalSourcePaths.AddNew();
                    refreshInfo.Path = ruleWriteInfo.Path;
                    refreshInfo.IsRecursive = ruleWriteInfo.RuleWriteEnableRecursion;
                }
            }
        }

        #endregion

        #region Serialization - Build

        /// <summary>
        /// Passes each refresh eval to delegateForAddToRefreshList: at most one for the refresh-all
        /// or refresh-children flag, then one per non-blank path in RefreshExternalSourcePaths. The
        /// paths are processed whatever the flags say. Refreshing children needs a current
        /// container, so a static function (null currentContainer) throws.
        /// </summary>
        public static void AppendRefreshValueEvalsToExternalMethodEval(BuildEngine engine, BuildTaskFrame taskFrame, FunctionInfo functionInfo, ContainerInfo currentContainer, Action<EvalInfo> delegateForAddToRefreshList)
        {
            try
            {
                if (functionInfo.RefreshAllExternalValues)
                {
                    delegateForAddToRefreshList(engine.NewInfo<RefreshAllExternalValuesEvalInfo>());
                }
                else if (functionInfo.RefreshChildExternalValues)
                {
                    if (currentContainer == null)
                    {
                        throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveValueRefreshFromStaticFunction());
                    }

                    delegateForAddToRefreshList(BuildEvalFromCurrentContainerToRefreshExternalValue(engine, taskFrame, currentContainer, null, true));
                }

                // Blank paths are skipped here rather than rejected; LoadRuleWriteInfos rejects
                // them at load time.
                foreach (ExternalRefreshPathInfo externalPath in functionInfo.RefreshExternalSourcePaths)
                {
                    if (!string.IsNullOrEmpty(externalPath.Path))
                    {
                        delegateForAddToRefreshList(BuildEvalInfoForExternalRefresh(engine, taskFrame, externalPath, functionInfo, currentContainer));
                    }
                }
            }
            catch (BuildException buildException)
            {
                // Tags the error with this build step, and the bare throw keeps the original stack
                // trace.
                buildException.AppendStepToTaskPath("Value Refresh");
                throw;
            }

        }

        /// <summary>
        /// Trims the path, then resolves it against the first parameter whose alias prefixes it,
        /// and that parameter's type must be a container. A path that matches no parameter is
        /// resolved against currentContainer, which must not be null. Any BuildException is tagged
        /// with the untrimmed path.
        /// </summary>
        private static EvalInfo BuildEvalInfoForExternalRefresh(BuildEngine engine, BuildTaskFrame taskFrame, ExternalRefreshPathInfo externalPath, FunctionInfo functioninfo, ContainerInfo currentContainer)
        {
            try
            {
                string path = externalPath.Path.Trim();

                FunctionParameterInfo matchingParm;
                string relativeExpressionFromArg;

                if (functioninfo.TryMatchParameterNameAsExpressionPrefix(path, out matchingParm, out relativeExpressionFromArg))
                {
                    // A refresh path that starts at a parameter is only accepted when that
                    // parameter's type is a container.
                    if (!matchingParm.ParameterType.IsContainer)
                    {
                        throw new BuildException(AuthoringErrorMessages.Factory.ValueRefreshPathsFromParameterOnlyAllowedOnEntityParameters(externalPath.Path));
                    }
                    ContainerInfo relativeTo = (ContainerInfo)matchingParm.ParameterType;
                    // A bare alias gives a null relative path, which makes the target the argument
                    // container itself.
                    return relativeExpressionFromArg == null 
                               ? BuildEvalFromArgumentContainerToRefreshExternalValue(engine, taskFrame, relativeTo, matchingParm.ParameterIndex, null, externalPath.IsRecursive) 
                               : BuildEvalFromArgumentContainerToRefreshExternalValue(engine, taskFrame, relativeTo, matchingParm.ParameterIndex, relativeExpressionFromArg, externalPath.IsRecursive);
                }
                
                if (currentContainer == null)
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveValueRefreshPath(externalPath.Path));
                }
                    
                return BuildEvalFromCurrentContainerToRefreshExternalValue(engine, taskFrame, currentContainer, path, externalPath.IsRecursive);
            }
            catch (BuildException buildex)
            {
                // associate bad expression to exception
                buildex.RecordInvalidExpressionNode(externalPath.Path);
                throw;
            }
        }

        /// <summary>
        /// Builds a refresh eval that switches evaluation context to the argument at argumentIndex,
        /// with the target wrapped by BuildEvalToElement. The result is typed as the engine's Null
        /// data type.
        /// </summary>
        private static RefreshExternalValueEvalInfo BuildEvalFromArgumentContainerToRefreshExternalValue(BuildEngine engine, BuildTaskFrame taskFrame, ContainerInfo argumentContainerInfo, int argumentIndex, string optionalRelativePath, bool refreshTargetRecursivly)
        {
            EvalInfo refreshTargetEvalInfo = GetRefreshTargetEvalInfo(engine, taskFrame, argumentContainerInfo, optionalRelativePath);

            RefreshExternalValueEvalInfo refreshInfo = engine.NewInfo<RefreshExternalValueEvalInfo>();
            refreshInfo.RefreshTargetRecursivly = refreshTargetRecursivly;
            refreshInfo.SwitchContextToArgument = true;
            refreshInfo.SwitchContextToArgumentIndex = argumentIndex;
            refreshInfo.ResultDataType = engine.DataTypes.Null;
            refreshInfo.RefreshTargetEvalInfo = engine.BuildEvalToElement(refreshTargetEvalInfo);

            return refreshInfo;
        }

        /// <summary>
        /// Works like the argument form but without the context switch: SwitchContextToArgument
        /// keeps its default false, and the target is resolved from the current container.
        /// </summary>
        private static RefreshExternalValueEvalInfo BuildEvalFromCurrentContainerToRefreshExternalValue(BuildEngine engine, BuildTaskFrame taskFrame, ContainerInfo currentContainerInfo, string optionalRelativePath, bool refreshTargetRecursivly)
        {
            RefreshExternalValueEvalInfo refreshInfo = engine.NewInfo<RefreshExternalValueEvalInfo>();
            refreshInfo.RefreshTargetRecursivly = refreshTargetRecursivly;

            EvalInfo refreshTargetEvalInfo = GetRefreshTargetEvalInfo(engine, taskFrame, currentContainerInfo, optionalRelativePath);
            refreshInfo.RefreshTargetEvalInfo = engine.BuildEvalToElement(refreshTargetEvalInfo);

            refreshInfo.ResultDataType = engine.DataTypes.Null;
            return refreshInfo;
        }

        /// <summary>
        /// With no relative path the target is the container itself. Otherwise the path is compiled
        /// in the container's schema context, and the result must be a value info or of container
        /// type, or a BuildException is thrown.
        /// </summary>
        private static EvalInfo GetRefreshTargetEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame, ContainerInfo relativeToContainerInfo, string optionalRelativePath)
        {
            EvalInfo refreshTargetEvalInfo;
            if (optionalRelativePath == null)
            {
                refreshTargetEvalInfo = engine.BuildEvalToCurrentContainer(relativeToContainerInfo);
            }
            else
            {
                refreshTargetEvalInfo = engine.BuildEvalInfo(taskFrame, EvalSchemaContext.New(relativeToContainerInfo), optionalRelativePath);
                if (!refreshTargetEvalInfo.ResultContext.IsValueInfo && !refreshTargetEvalInfo.ResultDataType.IsContainer)
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.UnableToResolveValueRefreshPathToASchemaElement());
                }
            }
            return refreshTargetEvalInfo;
        }


        #endregion


    }

}
