/*
 * Resolves names, expression templates and instance methods for expression building by walking a
 * chain of scopes. An EvalSchemaContext keeps the context the build started from, the active scope
 * where lookups happen, and an optional enclosing EvalSchemaContext. The New factories start a
 * chain, ChangeActiveContext returns a copy with a different active scope, and the BeginInner
 * methods push the current context as the outer one. Each candidate comes back as a
 * ResolvableNamePath whose chain of steps the BuildEngine renders into an EvalInfo only after the
 * candidate with the lowest priority value is chosen. MemberResultContext, the path step classes
 * and ResultContext supply the scopes and steps this walk uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxbeLix.Internal;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
    class EvalSchemaContext
    {
        /// <summary>
        /// Copied unchanged into every context derived from this one, so access checks always refer
        /// to where the chain started.
        /// </summary>
        SchemaContext _callingContext;
        SchemaContext _activeContext;
        EvalSchemaContext _outerContext;
        /// <summary>
        /// Defaults to false and is not copied by ChangeActiveContext or the BeginInner methods, so
        /// each derived context performs authored-value checks again unless the flag is set anew.
        /// </summary>
        private bool _skipChecksForAuthoredValueAccess;

        public SchemaContext ActiveContext { get { return _activeContext; } }

        public SchemaContext CallingContext { get { return _callingContext; } }

        public EvalSchemaContext OuterContext { get { return _outerContext; } }

        public bool SkipChecksForAuthoredValueAccess
        {
            get { return _skipChecksForAuthoredValueAccess; }
            set { _skipChecksForAuthoredValueAccess = value; }
        }

        /// <summary>
        /// Only the active scope and the rule application's vocabulary are searched; unlike name
        /// resolution, outer contexts are not consulted. Active-scope templates are yielded before
        /// vocabulary ones.
        /// </summary>
        internal IEnumerable<ExpressionTemplateInfo> GetResolvableExpressionTemplates(BuildEngine engine)
        {
            InfoHashSet checkList = new InfoHashSet();

            foreach (var expressionTemplateInfo in ActiveContext.GetResolvableExpressionTemplates(checkList))
                yield return expressionTemplateInfo;

            if (engine.RuleAppInfo.Vocabulary != null)
            {
                foreach (var expressionTemplateInfo in engine.RuleAppInfo.Vocabulary.ExpressionTemplates)
                    yield return expressionTemplateInfo;
            }
        }

        /// <summary>
        /// Each call starts a fresh check list, so separate calls never share visited entries.
        /// </summary>
        internal IEnumerable<ResolvableNamePath> GetAllResolvableSchemaNames(Boolean localOnly, string matchingName)
        {
            InfoHashSet checkList = new InfoHashSet();
            return GetAllResolvableNamesChecked(checkList, localOnly, matchingName);
        }

        /// <summary>
        /// Yields active-scope names first. Then, unless localOnly, it yields every name the outer
        /// context can resolve, recursing to the end of the chain with localOnly forced to false.
        /// Each level appends one OuterContextPathStep bound to the context doing the appending, so
        /// a name found two levels out carries two Outer steps, and its priority becomes 6.
        /// </summary>
        IEnumerable<ResolvableNamePath> GetAllResolvableNamesChecked(InfoHashSet checkList, Boolean localOnly, string matchingName)
        {
            foreach (var resolvableNamePath in ActiveContext.GetResolvableNames(checkList, localOnly, matchingName))
                yield return resolvableNamePath;

            // NOTE: Checklist is intentionally not shared. We want to catch all schema members
            if ((!localOnly) && HasOuterContext)
            {
                foreach (var resolvableNamePath in OuterContext.GetAllResolvableNamesChecked(new InfoHashSet(), false, matchingName))
                {
                    resolvableNamePath.AppendOuterContext(this);
                    yield return resolvableNamePath;
                }
            }
        }

        public bool HasOuterContext { get { return _outerContext != null; } }

        internal bool TryResolveName(BuildEngine buildEngine, BuildTaskFrame taskFrame, String name, bool localMembersOnly, out EvalInfo evalInfo)
        {
            return TryResolveNameInternal(buildEngine, taskFrame, name, localMembersOnly, out evalInfo);
        }

        bool TryResolveNameInternal(BuildEngine buildEngine, BuildTaskFrame parentTaskFrame, String name, bool localMembersOnly, out EvalInfo evalInfo)
        {
            // The frame is disposed on every exit, including exceptions thrown while rendering the
            // chosen path.
            using (var taskFrame = parentTaskFrame.BeginFrame($"Resolve {name} LocalOnly={localMembersOnly}"))
            {
                // Candidates are filtered again by exact, case-sensitive equality on StepName and
                // sorted ascending by the priority of their outermost step. OrderBy is stable, so
                // ties keep enumeration order, with active-scope names ahead of outer ones.
                // Example: a name reachable directly (priority 0) and through an outer context (6)
                // resolves to the direct one.
                var resolutionPaths =
                    GetAllResolvableSchemaNames(localMembersOnly, name)
                        .Where(m => m.StepName == name)
                        .ToList()
                        .OrderBy(m => m.Path.Priority).ToList();
                // Feedback numbers candidates from 0 in sorted order, so the chosen one is always
                // logged as Path 0.
                int pathCount = 0;
                foreach (var resolutionPath in resolutionPaths)
                {
                    taskFrame.WriteFeedback($"Path {pathCount++} {resolutionPath.Path}");
                }
             
                // Only the first candidate is rendered; others, even with equal priority, are
                // ignored without an ambiguity error.
                var firstPath = resolutionPaths.FirstOrDefault();
                if (firstPath != null)
                {
                    evalInfo = firstPath.GetEvalInfo(buildEngine, taskFrame);
                    return true;
                }

                // Data Nodes are integrated into resolvable schema names
                return TryResolve_AsDataElement(buildEngine, taskFrame, name, out evalInfo);
            }
        }

        /// <summary>
        /// Reached whatever localMembersOnly is, so data elements can still resolve during a
        /// local-only lookup. It succeeds only if the rule application holds a data element under
        /// this name and the engine can build an evaluation to it from this context.
        /// </summary>
        private bool TryResolve_AsDataElement(BuildEngine engine, BuildTaskFrame taskFrame, String name, out EvalInfo evalInfo)
        {
            var dataInfo = engine.RuleAppInfo.DataInfos[name];
            if (dataInfo != null && engine.TryBuildEvalToDataInfo(taskFrame, this, dataInfo, out DataContainerEvalInfo evalToResult))
            {
                evalInfo = evalToResult;
                return true;
                 
            }

            evalInfo = null;
            return false;
        }



        /// <summary>
        /// Starts a chain in which the given scope is both the calling and the active context, with
        /// no outer context and access checks enabled.
        /// </summary>
        public static EvalSchemaContext New(SchemaContext schemaContext)
        {
            return new EvalSchemaContext
                       {
                           _callingContext = schemaContext,
                           _activeContext = schemaContext,
                       };
        }

        /// <summary>
        /// Uses the container's data type result context as the starting scope.
        /// </summary>
        public static EvalSchemaContext New(ContainerInfo containerInfo)
        {
            return EvalSchemaContext.New(containerInfo.GetDataTypeResultContext());
        }

        /// <summary>
        /// Wrapping the element in a SourceCallingContext is what makes
        /// EnsureAuthoredValueAccessPermitted check access, in this context and every one derived
        /// from it.
        /// </summary>
        public static EvalSchemaContext NewFromSource(ValueInfo fromElement)
        {
            return EvalSchemaContext.New(new SourceCallingContext(fromElement));
        }

        /// <summary>
        /// Moves sideways: the result becomes the active scope while the calling and outer contexts
        /// stay the same, so later lookups gain no Outer step. The result context must be a logical
        /// container, or the result data type must be a container; otherwise a BuildException is
        /// thrown.
        /// </summary>
        public EvalSchemaContext ChangeActiveContext(EvalInfo toContextOnEvalInfoResult)
        {
            var resultContext = toContextOnEvalInfoResult.ResultContext;
            if (resultContext == null)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Internal error - Schema context is null"));

            if ((!toContextOnEvalInfoResult.ResultContext.IsLogicalContainer)
            && (!toContextOnEvalInfoResult.ResultDataType.IsContainer))
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage((toContextOnEvalInfoResult) + "' is not a valid schema context"));

            return new EvalSchemaContext
                       {
                           _callingContext = this._callingContext,
                           _outerContext = this._outerContext,
                           _activeContext = resultContext,
                       };
        }

        /// <summary>
        /// Pushes this context as the outer one and makes the collection member's scope active.
        /// Names inside the member are tried first, and names here stay reachable through an Outer
        /// step. Throws when the collection's result context has no member context, as with a
        /// DataElementInfoResultContext or a non-collection DataTypeResultContext.
        /// </summary>
        internal EvalSchemaContext BeginInnerCollectionMemberContext(CheckedEvalToCollection checkedEvalToCollection)
        {
            EvalSchemaContext newContext = new EvalSchemaContext
                       {
                           _callingContext = _callingContext,
                           _outerContext = this,
                       };

            var resultContext = checkedEvalToCollection.InnerEvalInfo.ResultContext.GetMemberContext();
            if (resultContext == null)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Collection member is not a complex or entity member context"));

            newContext._activeContext = resultContext;
            return (newContext);
        }

        /// <summary>
        /// Like BeginInnerCollectionMemberContext, but the evaluated result itself becomes the
        /// active scope. Only a null result context is rejected here, whereas ChangeActiveContext
        /// also demands a container.
        /// </summary>
        internal EvalSchemaContext BeginInnerContext(EvalInfo evalToContext)
        {
            EvalSchemaContext newContext = new EvalSchemaContext
                       {
                           _callingContext = _callingContext,
                           _outerContext = this,
                       };
            var resultContext = evalToContext.ResultContext;
            if (resultContext == null)
                throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Context is not a complex or entity context"));

            newContext._activeContext = resultContext;
            return (newContext);
        }

        public override string ToString()
        {
            return ActiveContext.ToString();
        }

        /// <summary>
        /// Walks the active scope's instance method containers in the order yielded and stops at
        /// the first whose bound class offers methods with this name and argument count. That
        /// container's path is rendered into evalToMethodContext, and the matches are returned with
        /// it. Each yielded Info is cast to ContainerInfo, so any other kind raises
        /// InvalidCastException. This method does not walk the outer chain itself.
        /// </summary>
        internal bool TryResolveToExternalInstanceMethod(BuildEngine engine, BuildTaskFrame taskFrame, String methodName, int argumentCount, bool localOnly, out EvalInfo evalToMethodContext, out List<ExternalMethodInfo> matchingMethods)
        {
            InfoHashSet checkList = new InfoHashSet();

            foreach (var resolutionNamePath in ActiveContext.GetResolvableInstanceMethodContainers(checkList, localOnly))
            {

                var containerInfo = (ContainerInfo)resolutionNamePath.Info;
                if (containerInfo.BoundClassInfo != null)
                {
                    matchingMethods = containerInfo.BoundClassInfo.GetMethods(methodName, argumentCount, false);
                    if (matchingMethods.Count > 0)
                    {
                        evalToMethodContext = resolutionNamePath.GetEvalInfo(engine, taskFrame);
                        return true;
                    }
                }
            }
            evalToMethodContext = null;
            matchingMethods = null;
            return false;
        }

        /// <summary>
        /// Checks only when the chain started from a SourceCallingContext and the skip flag is
        /// false. toValueInfo is then asked whether the starting element may access it, and a
        /// refusal's message becomes the BuildException.
        /// </summary>
        public void EnsureAuthoredValueAccessPermitted(ValueInfo toValueInfo)
        {
            if (!_skipChecksForAuthoredValueAccess && CallingContext is SourceCallingContext sourceCallingContext)
            {
                if (!toValueInfo.SupportsAuthoredValueAccess(sourceCallingContext.ValueInfo, out var errorMessage))
                    throw new BuildException(errorMessage);
            }
        }

        /// <summary>
        /// Builds text tables of what the wrapped context can resolve, for diagnostics; it does not
        /// change the context.
        /// </summary>
        internal class EvalSchemaContextDebug
        {
            EvalSchemaContext _inner;

            public EvalSchemaContextDebug(EvalSchemaContext inner)
            {
                _inner = inner;
            }

            public string GetResolvableExpressionTemplatesTable(BuildEngine engine, bool sortByName = false)
            {
                var resolvableNamePaths = _inner.GetResolvableExpressionTemplates(engine).ToList();
                // string.CompareTo is culture-sensitive, so the sorted order can depend on the
                // current culture.
                if (sortByName)
                    resolvableNamePaths.Sort((p1, p2) => p1.FunctionName.CompareTo(p2.FunctionName));

                FormattedTextTable table = new FormattedTextTable(_inner.ActiveContext.FullName + "-> Resolvable Expression Templates");
                foreach (var resolvableNamePath in resolvableNamePaths)
                {
                    table.AddRow();
                    table.AddCell("Name", resolvableNamePath.FunctionName);
                    table.AddCell("FullName", resolvableNamePath.FullName);
                }

                return table.ToString();
            }

            public string GetResolvableNamesTable(bool localOnly, bool sortByName = false)
            {
                // Lists the same candidate list name resolution starts from, before name filtering
                // and priority sorting; the Path column shows each candidate's priority in
                // brackets.
                var resolvableNamePaths = _inner.GetAllResolvableSchemaNames(localOnly, null).ToList();
                if (sortByName)
                    resolvableNamePaths.Sort((p1, p2) => p1.StepName.CompareTo(p2.StepName));

                FormattedTextTable table = new FormattedTextTable(_inner.ActiveContext.FullName + "-> Resolvable Names");
                foreach (var resolvableNamePath in resolvableNamePaths)
                {
                    table.AddRow();
                    table.AddCell("Name", resolvableNamePath.StepName);
                    table.AddCell("Target", resolvableNamePath.Info.ToString());
                    table.AddCell("Path", resolvableNamePath.Path);
                }
                return table.ToString();
            }

            public void DumpResolvableExpressionTemplatesToDebug(BuildEngine engine)
            {
            }

            public void DumpResolvableNamesTableToDebug(bool localOnly = false)
            {
            }
        }

        /// <summary>
        /// Each access creates a new wrapper around this context.
        /// </summary>
        public EvalSchemaContextDebug Debug
        {
            get { return new EvalSchemaContextDebug(this); }
        }
    }

    /// <summary>
    /// Scope for one member of a collection field: the base type is the collection's member type,
    /// and the field is kept to reach its context container and its parent container.
    /// </summary>
    class MemberResultContext : DataTypeResultContext
    {
        FieldInfo _sourceArrayField;

        /// <summary>
        /// The base call reads the field's collection member type, so this expects a
        /// collection-typed field.
        /// </summary>
        public MemberResultContext(FieldInfo originalArraySourceField)
            : base(originalArraySourceField.DataType.ToCollectionInfo().MemberDataType)
        {
            _sourceArrayField = originalArraySourceField;
        }

        public FieldInfo OriginalCollectionFieldInfo { get { return _sourceArrayField; } }

        /// <summary>
        /// For a member type that is not a container, such as a collection of numbers, the
        /// container that owns the collection field stands in as the current container.
        /// </summary>
        public override ContainerInfo ExpectedCurrentContainerInfo
        {
            get
            {
                if (this.DataTypeInfo.IsContainer)
                    return this.DataTypeInfo.ToContainerInfo();
                return _sourceArrayField.ParentContainer;
            }
        }

        /// <summary>
        /// Member-type names come first, then names from the field's context container with a
        /// GetContextContainerPathStep appended; both searches share one check list.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            foreach (var resolvableNamePath in base.GetResolvableNames(checkList, localOnly, matchingName))
                yield return resolvableNamePath;

            if (this.OriginalCollectionFieldInfo != null)
            {
                if (OriginalCollectionFieldInfo.HasContextContainer)
                {
                    ContextContainerInfo contextContainerInfo = OriginalCollectionFieldInfo.ContextContainerInfo;

                    foreach (var resolvableNamePath in contextContainerInfo.GetResolvableNames(checkList, localOnly, matchingName))
                    {
                        resolvableNamePath.AppendGetContextContainer(_sourceArrayField);
                        yield return resolvableNamePath;
                    }
                }
            }
        }
    }

    /// <summary>
    /// One candidate for a name: the schema object it reaches, the name it matches under, and a
    /// chain of steps describing how to reach it from the active scope. Each Append method wraps
    /// the current Path in a new step, so the step appended last is outermost, sets the sort
    /// priority and is rendered first. It renders its inner steps before wrapping their result.
    /// </summary>
    class ResolvableNamePath : IComparable<ResolvableNamePath>
    {
        /// <summary>
        /// nameOverride lets the candidate match under a name other than info.Name.
        /// </summary>
        public ResolvableNamePath(INamedInfo info, string nameOverride = null)
        {
            Info = info;
            this.Path = new RootResolutionPathStep(this);
            if (nameOverride != null)
                StepName = nameOverride;
            else
                StepName = info.Name;
        }
        
        public string StepName { get; private set; }

        public ResolutionPathStep Path { get; private set; }

        /// <summary>
        /// The root step reads this again at render time, so changing it after construction changes
        /// what the path evaluates to.
        /// </summary>
        public INamedInfo Info { get; set; }

        /// <summary>
        /// Compares only the outermost step's priority; lower values sort first.
        /// </summary>
        public int CompareTo(ResolvableNamePath other)
        {
            return this.Path.CompareTo(other.Path);
        }

        public override string ToString()
        {
            return this.StepName+" "+Path.ToString();
        }

        internal void AppendContext(FieldInfo fieldInfo)
        {
            Path = new FieldPathStep(Path, fieldInfo);
        }

        internal void AppendGetContextContainer(FieldInfo fieldInfo)
        {
            Path = new GetContextContainerPathStep(Path, fieldInfo);
        }

        internal void AppendOuterContext(EvalSchemaContext evalSchemaContext)
        {
            Path = new OuterContextPathStep(Path, evalSchemaContext);
        }

        public EvalInfo GetEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            return Path.RenderEvalInfo(engine, taskFrame);
        }

        /// <summary>
        /// One step of a path; InnerPath is null only for the root step.
        /// </summary>
        internal abstract class ResolutionPathStep : IComparable<ResolutionPathStep>
        {
            protected ResolutionPathStep(ResolutionPathStep innerPath)
            {
                InnerPath = innerPath;
            }

            public ResolutionPathStep InnerPath { get; private set; }

            public abstract EvalInfo RenderEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame);

            public int CompareTo(ResolutionPathStep other)
            {
                return this.Priority.CompareTo(other.Priority);
            }
            
            public abstract int Priority { get; }
        }

        internal class RootResolutionPathStep : ResolutionPathStep
        {
            public ResolvableNamePath NamePath { get; private set; }

            public RootResolutionPathStep(ResolvableNamePath namePath)
                : base(null)
            {
                this.NamePath = namePath;
            }

            public override string ToString()
            {
                return "("+Priority.ToString()+") "+ NamePath.StepName;
            }

            /// <summary>
            /// ValueInfo is tested before ContainerInfo; any other INamedInfo fails the build with
            /// a CriticalBuildException.
            /// </summary>
            public override EvalInfo RenderEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame)
            {
                var r = NamePath.Info;
                if (r is ValueInfo)
                    return engine.BuildEvalToValueInfo((ValueInfo)NamePath.Info);
                if (r is ContainerInfo)
                    return engine.BuildEvalToCurrentContainer((ContainerInfo)NamePath.Info);
                throw new CriticalBuildException(taskFrame, AuthoringErrorMessages.Factory.AdhocErrorMessage("Unexpected Schema Reference"));
            }

            /// <summary>
            /// A direct hit has priority 0, so it sorts ahead of any candidate whose outermost step
            /// has a higher value.
            /// </summary>
            public override int Priority
            {
                get
                {
                    return (0);
                }
            }
        }

        internal class FieldPathStep : ResolutionPathStep
        {
            public FieldInfo FieldInfo { get; private set; }

            public FieldPathStep(ResolutionPathStep innerPathContext, FieldInfo fieldInfo) : base(innerPathContext)
            {
                this.FieldInfo = fieldInfo;
            }

            public override string ToString()
            {
                return "(" + Priority.ToString() + ") " +
                    $"Context({this.FieldInfo.Name},{InnerPath.ToString()})";
            }

            /// <summary>
            /// Evaluates to the context field's value, then evaluates the inner path inside that
            /// value.
            /// </summary>
            public override EvalInfo RenderEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame)
            {
                var contextField = engine.BuildEvalToValueInfo(this.FieldInfo);
                return engine.BuildEvalToContextValueEvalInfo(contextField, this.InnerPath.RenderEvalInfo(engine, taskFrame));
            }

            /// <summary>
            /// Set per field, so fields rank against each other and against the fixed 6 of outer
            /// steps.
            /// </summary>
            public override int Priority
            {
                get { return (FieldInfo.ImplicitNameResolutionPriority);}
            }
        }

        internal class OuterContextPathStep : ResolutionPathStep
        {
            public EvalSchemaContext SchemaContext { get; private set; }

            public OuterContextPathStep(ResolutionPathStep innerPathContext, EvalSchemaContext schemaContext) : base(innerPathContext)
            {
                this.SchemaContext = schemaContext;
            }
            public override string ToString()
            {
                return "(" + Priority.ToString() + ") " +
                    $"Outer({this.InnerPath.ToString()})";
            }

            /// <summary>
            /// SchemaContext is the inner context that appended this step. Its OuterContext's
            /// active scope supplies the container that the inner path is evaluated against,
            /// reached through an Outer function.
            /// </summary>
            public override EvalInfo RenderEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame)
            {
                var toOuterContextContainer = SchemaContext.OuterContext.ActiveContext.ExpectedCurrentContainerInfo;

                return OuterContextFunctionBuilder.BuildEvalToOuterContext(engine, toOuterContextContainer, this.InnerPath.RenderEvalInfo(engine, taskFrame), "Outer");
            }

            /// <summary>
            /// Fixed at 6 whatever the inner path's priority, so an outer candidate loses to any
            /// active-scope candidate with a lower value, such as a direct hit at 0.
            /// </summary>
            public override int Priority
            {
                get { return 6; }
            }
        }

        internal class GetContextContainerPathStep : ResolutionPathStep
        {
            public FieldInfo OwningField { get; private set; }
            public ContainerInfo SourceContainerTypeInfo { get; private set; }

            /// <summary>
            /// Works out the container type the context container is taken from: the field's own
            /// type if it is a container, otherwise the collection's member type when that is a
            /// container, otherwise null.
            /// </summary>
            public GetContextContainerPathStep(ResolutionPathStep innerPathContext, FieldInfo owningField) : base(innerPathContext)
            {
                this.OwningField = owningField;
                if (OwningField.DataType.IsContainer)
                {
                    SourceContainerTypeInfo = OwningField.DataType.ToContainerInfo();
                }
                else if (OwningField.DataType.IsCollection)
                {
                    var memberDataType = OwningField.DataType.ToCollectionInfo().MemberDataType;
                    if (memberDataType.IsContainer)
                    {
                        SourceContainerTypeInfo = memberDataType.ToContainerInfo();
                    }
                }
            }

            /// <summary>
            /// Borrows the inner priority, so reaching a name through a context container adds
            /// nothing to its ranking.
            /// </summary>
            public override int Priority
            {
                get { return this.InnerPath.Priority; }
            }

            public override string ToString()
            {
                return "(" + Priority.ToString() + ") " +
                    $"Context(GetContextContainer({this.OwningField.Name}),{InnerPath.ToString()})";
            }

            /// <summary>
            /// The inner path is rendered before the null check, so its failures surface first; a
            /// null source type then fails with a BuildException. The context container is built
            /// from the current container of the source type, and the inner path is evaluated
            /// inside it.
            /// </summary>
            public override EvalInfo RenderEvalInfo(BuildEngine engine, BuildTaskFrame taskFrame)
            {
                var sourceEvalToContext = InnerPath.RenderEvalInfo(engine, taskFrame);

                if (this.SourceContainerTypeInfo == null)
                    throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unexpected data tape for accessing context container"));

                var contextContainer = ContextContainerEvalInfo.BuildEvalToContextContainer(engine,OwningField,new CheckedEvalToContainer(engine.BuildEvalToCurrentContainer(this.SourceContainerTypeInfo)));
                return engine.BuildEvalToContextValueEvalInfo(contextContainer, sourceEvalToContext);
            }
        }
    }

    /// <summary>
    /// Base for scopes that wrap one schema object; Is and To test and cast that object, not the
    /// data type.
    /// </summary>
    abstract class ResultContext : SchemaContext
    {
        protected abstract IInfo InnerSchemaObject { get; }
        public bool Is<T>()
        {
            return InnerSchemaObject is T;
        }

        public T To<T>() where T : class
        {
            return InnerSchemaObject as T;
        }

        /// <summary>
        /// True for a logical container or a container data type.
        /// </summary>
        public bool SupportsLocalChildNameResolution { get { return (this.IsLogicalContainer || this.DataTypeInfo.IsContainer); } }

        public bool IsLogicalContainer
        {
            get { return Is<ILogicalContainerInfo>(); }
        }

        internal ILogicalContainerInfo ToIsLogicalContainer()
        {
            return this.To<ILogicalContainerInfo>();
        }

        public bool IsValueInfo
        {
            get { return Is<ValueInfo>(); }
        }

        internal ValueInfo ToValueInfo()
        {
            return this.To<ValueInfo>();
        }

        public bool IsFieldInfo
        {
            get { return Is<FieldInfo>(); }
        }

        internal FieldInfo ToFieldInfo()
        {
            return this.To<FieldInfo>();
        }

        public bool IsRuleSetInfo
        {
            get { return Is<RuleSetInfo>(); }
        }

        internal RuleSetInfo ToRuleSetInfo()
        {
            return this.To<RuleSetInfo>();
        }

        public bool IsSqlQueryInfo
        {
            get { return Is<SqlQueryInfo>(); }
        }

        internal SqlQueryInfo ToSqlQueryInfo()
        {
            return this.To<SqlQueryInfo>();
        }

        public bool IsSqlQueryValueListInfo
        {
            get { return Is<SqlQueryValueListInfo>(); }
        }

        internal SqlQueryValueListInfo ToSqlQueryValueListInfo()
        {
            return this.To<SqlQueryValueListInfo>();
        }

        public abstract DataTypeInfo DataTypeInfo { get; }

        /// <summary>
        /// A null inner object formats as an empty string.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}",InnerSchemaObject);
        }

        /// <summary>
        /// Returns a scope for a single collection member, or null when there is none, which
        /// BeginInnerCollectionMemberContext turns into a BuildException.
        /// </summary>
        public abstract ResultContext GetMemberContext();
    }
}
