/*
 * Defines the evaluation nodes of a rule expression tree: literals, binary and unary operators,
 * reads of parameters, stack values and fields, invalid-value checks, user-defined function calls,
 * container creation and appending a member to a collection. The node classes report their
 * dependencies by calling the base AppendInfoUsages and then adding Consumes or Updates entries
 * for the infos they link to. They also render readable ExpressionSyntax text, and some supply
 * trace detail pairs or a tail container context built through a BuildEngine. Nested Factory and
 * Loader classes create nodes through NewInfo and then set the function id, syntax and result
 * type. The child collections keep a lazily built read-only view, which is dropped and the
 * parent's HasMembers flag set whenever the collection changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos {
        /// <summary>
        /// Evaluation node holding a constant boolean; its value is supplied through the
        /// BooleanValue property rather than computed.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class LiteralBooleanEvalInfo : LiteralValueEvalInfo, ILiteralBooleanEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }


                #region Properties

                /// <summary>
                /// The stored literal; marked InfoProperty so it is carried with the other
                /// persisted properties of the info.
                /// </summary>
                [InfoProperty]
                public Boolean BooleanValue { get; set; }

                #endregion

                #region Public Methods

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Produces lowercase "true" or "false", unlike Boolean.ToString which yields
                /// "True" or "False"; GetValueAsString below returns the same text so both views
                /// agree.
                /// </summary>
                public override string ExpressionSyntax => BooleanValue ? "true" : "false";

                public override string GetValueAsString() {
                        return BooleanValue ? "true" : "false";
                }

                #endregion
        }

        /// <summary>
        /// Evaluation node holding a constant 64-bit integer literal.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class LiteralIntegerEvalInfo : LiteralValueEvalInfo, ILiteralIntegerEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }


                #region Properties

                [InfoProperty]
                public long IntegerValue { get; set; }

                #endregion

                #region Public Methods

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Formats the value with "{0}", which gives the same digits as ToString in
                /// GetValueAsString; for example IntegerValue 42 renders as "42" in both.
                /// </summary>
                public override string ExpressionSyntax => string.Format("{0}", IntegerValue);

                public override string GetValueAsString() {
                        return IntegerValue.ToString();
                }

                #endregion
        }

        /// <summary>
        /// Pairs a name and an ordinal position with a child evaluation, such as one named argument
        /// value; it does not derive from EvalInfo and tracks its own provider and InfoId.
        /// </summary>
        [Info(InfoType.Other)]
        internal class NamedEvalValuePairInfo : IRequiresInfoProvider, INamedEvalValuePairInfo {
                #region Private Fields

                /// <summary>
                /// Set only through IRequiresInfoProvider.SetInfoProvider; it stays null until that
                /// call.
                /// </summary>
                protected IRuleAppInfoProvider _provider;

                #endregion

                #region Initialize Methods

                /// <summary>
                /// Hook for subclasses, run right after the provider is stored, so overrides can
                /// rely on Provider being set.
                /// </summary>
                protected virtual void Initialize() {}

                #endregion
                #region Properties

                [InfoProperty]
                public string Name { get; set; }

                /// <summary>
                /// Position of the pair among its siblings; ToString prints it as "Index:" followed
                /// by the number.
                /// </summary>
                [InfoProperty(InfoType.Other)]
                public int OrdinalIndex { get; set; }

                /// <summary>
                /// Interface view returning the same object as the public ValueEvalInfo property,
                /// typed as IEvalInfo; the interface side is tagged SharedReference while the
                /// public property is tagged ParentChild.
                /// </summary>
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IEvalInfo INamedEvalValuePairInfo.ValueEvalInfo => ValueEvalInfo;
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                public EvalInfo ValueEvalInfo { get; set; }

                #endregion

                #region IRequiresInfoProvider Interface

                /// <summary>
                /// Stores the provider before calling Initialize; reversing the two lines would let
                /// Initialize run with a null Provider.
                /// </summary>
                void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider) {
                        _provider = provider;
                        Initialize();
                }

                public IRuleAppInfoProvider Provider => _provider;

                #endregion
                #region Methods you might need to override

                /// <summary>
                /// Only the value evaluation counts as a dependency; Name and OrdinalIndex are
                /// plain data and add no usage.
                /// </summary>
                public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ValueEvalInfo);
                }

                /// <summary>
                /// Builds three labelled parts and hands them to RenderToFunctionString; for
                /// example Name "Qty", index 2 and no value give the parts "Name:Qty", "Index:2"
                /// and "Value:Null".
                /// </summary>
                public override string ToString() {
                        var sName = "Name:" + Name;
                        var sIndex = "Index:" + OrdinalIndex.ToString();
                        var sValue = "Value:Null";
                        if (ValueEvalInfo != null)
                                sValue = "Value:" + ValueEvalInfo.ToString();
                        
                        return FunctionEvalInfo.RenderToFunctionString("NamedEvalValuePair", sName, sIndex, sValue);
                }

                #endregion
                #region IInfo Interface

                /// <summary>
                /// Identifier of this info, kept here because the class does not inherit one from
                /// an info base class.
                /// </summary>
                public int InfoId { get; set; }

                #endregion
        }

        /// <summary>
        /// Function node for a binary operator, displayed in infix form instead of the
        /// function-call form.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class OperatorEvalInfo : FunctionEvalInfo, IOperatorEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }
                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #region Properties

                /// <summary>
                /// Reported as an Operator node when evaluation detail is built for tracing.
                /// </summary>
                public override EvaluationDetailNodeType NodeType => EvaluationDetailNodeType.Operator;

                public override bool IsOperator => true;

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Reads Arguments[0] and Arguments[1], so it needs at least two arguments; with
                /// left "a", syntax "+" and right "b" the result is "(a + b)".
                /// </summary>
                public override string ExpressionSyntax => string.Format("({0} {1} {2})", Arguments[0].ExpressionSyntax, FunctionSyntax, Arguments[1].ExpressionSyntax);

                #endregion

        }

        /// <summary>
        /// Function node that evaluates its argument against an expected enclosing container
        /// instead of the current one.
        /// </summary>
        [Info(InfoType.Evaluation), DebuggerDisplay("{ToDebuggerDisplay()}")]
        internal class OuterContextFunctionEvalInfo : FunctionEvalInfo, IOuterContextFunctionEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }

                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IContainerInfo IOuterContextFunctionEvalInfo.ExpectedOuterContainer => ExpectedOuterContainer;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public ContainerInfo ExpectedOuterContainer { get; set; }

                #endregion

                #region Public Methods

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        // Adds the expected outer container as a consumed dependency, on top of
                        // whatever the base function node reports.
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ExpectedOuterContainer);
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Recursively resolves the first argument's own tail container context, then
                /// passes that evaluation, the expected outer container and this node's syntax to
                /// OuterContextFunctionBuilder to build the new context evaluation.
                /// </summary>
                public override EvalInfo GetEvalToTailContainerContext(Builders.BuildEngine engine) {
                        return Builders.OuterContextFunctionBuilder.BuildEvalToOuterContext(engine, ExpectedOuterContainer, Arguments[0].GetEvalToTailContainerContext(engine), FunctionSyntax);
                }

                #endregion
        }

        /// <summary>
        /// Evaluation node that refers to a named parameter; its text and trace detail come from
        /// the parameter name and the argument frame.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class ParameterReferenceEvalInfo : EvalInfo, IParameterReferenceEvalInfo {
                /// <summary>
                /// Creates parameter reference nodes while logic definitions are loaded, using the
                /// load engine instead of a build engine.
                /// </summary>
                public static class Loader
                {
                        public static ParameterReferenceEvalInfo Load(Builders.BuildTaskFrame currentTaskFrame, Loaders.LogicDefLoadContext loadContext, DataTypeInfo dataType, string parameterName)
                        {
                                var parameterReferenceEvalInfo = loadContext.InfoLoadEngine.NewInfo<ParameterReferenceEvalInfo>();
                                ((EvalInfo)parameterReferenceEvalInfo).FunctionId = FunctionId;
                                parameterReferenceEvalInfo.DataType = dataType;
                                parameterReferenceEvalInfo.ParameterName = parameterName;
                                
                                return parameterReferenceEvalInfo;
                        }
                }

                /// <summary>
                /// Fixed function identifier stamped on every node created by Loader.Load.
                /// </summary>
                public static readonly Guid FunctionId = new Guid("{9773E212-EF93-4AA2-8F0A-8E3588DB7001}");

                protected override void Initialize() {
                        base.Initialize();
                }


                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IDataTypeInfo IParameterReferenceEvalInfo.DataType => DataType;
                [InfoProperty]
                public string ParameterName { get; set; }
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public DataTypeInfo DataType { get; set; }

                #endregion

                #region Public Methods

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Uses the argument frame's result both as the display text and as the value, and
                /// marks the node as Literal, so the trace shows the resolved parameter value
                /// rather than its name.
                /// </summary>
                protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey) {
                        var funcArgString = evalFunctionArgFrame.Result;
                        return EvalDetailArg.Create(funcArgString, funcArgString, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Literal);
                }
                
                /// <summary>
                /// Renders as just the parameter name, with no call syntax around it.
                /// </summary>
                public override string ExpressionSyntax => ParameterName;

                #endregion
        }

        /// <summary>
        /// Evaluation node returning a boolean that reports whether a container read is invalid; it
        /// depends on the source container it inspects.
        /// </summary>
        [Info(InfoType.Evaluation), DebuggerDisplay("{ToDebuggerDisplay()}")]
        internal class ReadContainerInvalidEvalInfo : EvalInfo, IReadContainerInvalidEvalInfo {
                #region Public Methods

                public class Factory {
                        /// <summary>
                        /// Builds the node with the ReadContainerInvalidEvalFunction id and takes
                        /// the display syntax from FunctionIds.GetFunctionName for that id.
                        /// </summary>
                        public static ReadContainerInvalidEvalInfo Create(Builders.BuildEngine engine, ContainerInfo containerInfo) {
                                var eval = engine.NewInfo<ReadContainerInvalidEvalInfo>();

                                eval.SourceContainerInfo = containerInfo;
                                eval.FunctionId = FunctionIds.ReadContainerInvalidEvalFunction;
                                eval.FunctionSyntax = FunctionIds.GetFunctionName(eval.FunctionId);

                                // The result is typed as the engine's Boolean data type, because
                                // the node answers a yes or no question about the container.
                                eval.ResultDataType = engine.DataTypes.Boolean;
                                
                                return eval;
                        }
                }
                protected override void Initialize() {
                        base.Initialize();
                }

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        // The inspected container is recorded as consumed, so changes to it reach
                        // this node's dependents.
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceContainerInfo);
                }

                #endregion
                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IContainerInfo IReadContainerInvalidEvalInfo.SourceContainerInfo => SourceContainerInfo;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public ContainerInfo SourceContainerInfo { get; set; }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Needs SourceContainerInfo to be set; a container named "Order" renders as
                /// "ReadInvalid(Order)".
                /// </summary>
                public override string ExpressionSyntax => "ReadInvalid(" + SourceContainerInfo.Name + ")";

                public override string ToString() {
                        return ExpressionSyntax;
                }
                        
                /// <summary>
                /// The tail context is the source container itself, built through the engine's
                /// BuildEvalToCurrentContainer.
                /// </summary>
                public override EvalInfo GetEvalToTailContainerContext(Builders.BuildEngine engine) {
                        return engine.BuildEvalToCurrentContainer(SourceContainerInfo);
                }

                #endregion
        }

        /// <summary>
        /// Field counterpart of ReadContainerInvalidEvalInfo: it checks one field instead of a
        /// whole container.
        /// </summary>
        [Info(InfoType.Evaluation), DebuggerDisplay("{ToDebuggerDisplay()}")]
        internal class ReadFieldInvalidEvalInfo : EvalInfo, IReadFieldInvalidEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        // Records the inspected field as consumed, in addition to the base usages.
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceFieldInfo);
                }
                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IFieldInfo IReadFieldInvalidEvalInfo.SourceFieldInfo => SourceFieldInfo;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public FieldInfo SourceFieldInfo { get; set; }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Needs SourceFieldInfo to be set; a field named "Amount" renders as
                /// "ReadInvalid(Amount)".
                /// </summary>
                public override string ExpressionSyntax => "ReadInvalid(" + SourceFieldInfo.Name + ")";

                public override string ToString() {
                        return ExpressionSyntax;
                }

                /// <summary>
                /// Unlike the container variant, the context is the field's parent container, since
                /// that container holds the field.
                /// </summary>
                public override EvalInfo GetEvalToTailContainerContext(Builders.BuildEngine engine) {
                        return engine.BuildEvalToCurrentContainer(SourceFieldInfo.ParentContainer);
                }

                #endregion
        }

        /// <summary>
        /// Evaluation node that reads a value stored under a string key in the context object.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class StackValueEvalInfo : EvalInfo, IStackValueEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }


                #region Properties

                /// <summary>
                /// Key of the value to read; it may be null, which ExpressionSyntax renders as an
                /// empty key.
                /// </summary>
                [InfoProperty]
                public string ValueKey { get; set; }

                #endregion

                #region Public Methods

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Builds "ContextObject['key']"; ValueKey "Total" gives "ContextObject['Total']",
                /// and a null key gives "ContextObject['']".
                /// </summary>
                public override string ExpressionSyntax {
                        get {
                                var sb = new StringBuilder();
                                sb.Append("ContextObject['");
                                if (ValueKey != null)
                                        sb.Append(ValueKey);
                                sb.Append("']");

                                return sb.ToString();
                        }
                }


                /// <summary>
                /// Unlike the value and parameter nodes, the value and frame id come from the
                /// function frame rather than the argument frame, and the key serves as the display
                /// name.
                /// </summary>
                protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey) {
                        return EvalDetailArg.Create(ValueKey, evalFunctionFrame.Result, evalFunctionFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Value);
                }

                #endregion
        }

        /// <summary>
        /// Read-only wrapper over a list of child evaluations that satisfies the UDF
        /// refresh-evaluations collection interface.
        /// </summary>
        internal class ReadOnlyUdfFunctionEvalInfoValueRefreshEvalInfosCollection : ReadOnlyInfoCollection<IEvalInfo>, IUdfFunctionEvalInfoValueRefreshEvalInfosCollection {
                internal ReadOnlyUdfFunctionEvalInfoValueRefreshEvalInfosCollection(List<IEvalInfo> inner) : base(inner) {}
        }

        /// <summary>
        /// Editable list of the evaluations a UDF call runs before execution, tied to the owning
        /// UdfFunctionEvalInfo.
        /// </summary>
        internal class UdfFunctionEvalInfoValueRefreshEvalInfosCollection : InfoCollection<EvalInfo, IEvalInfo> {
                public UdfFunctionEvalInfo UdfFunctionEvalInfo { get; private set; }
                /// <summary>
                /// Takes the provider from the parent, so the parent's Provider must already be
                /// available when this collection is created.
                /// </summary>
                public UdfFunctionEvalInfoValueRefreshEvalInfosCollection(UdfFunctionEvalInfo parentInfo) : base(parentInfo.Provider, null) {
                        UdfFunctionEvalInfo = parentInfo;
                }

                private ReadOnlyUdfFunctionEvalInfoValueRefreshEvalInfosCollection _readOnlyCopy;
                /// <summary>
                /// Built on first read from ToReadOnlyList and reused until the collection changes,
                /// so repeated reads return the same wrapper object.
                /// </summary>
                public ReadOnlyUdfFunctionEvalInfoValueRefreshEvalInfosCollection ReadOnly {
                        get {
                                if (_readOnlyCopy == null)
                                        _readOnlyCopy = new ReadOnlyUdfFunctionEvalInfoValueRefreshEvalInfosCollection(ToReadOnlyList());
                                return _readOnlyCopy;
                        }
                }

                /// <summary>
                /// Any change, including a removal, sets the parent's HasMembers flag to true and
                /// drops the cached view before the base handler runs, so anything triggered from
                /// there sees a rebuilt ReadOnly.
                /// </summary>
                protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e) {
                        UdfFunctionEvalInfo.ValueRefreshEvalInfos_HasMembers = true;
                        _readOnlyCopy = null;
                        base._onCollectionChanged(e);
                }
        }

        /// <summary>
        /// Function node that calls a user-defined function, optionally with a rule or calculated
        /// field as its context.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class UdfFunctionEvalInfo : FunctionEvalInfo, IUdfFunctionEvalInfo {
                /// <summary>
                /// Created in Initialize rather than at declaration, because its constructor reads
                /// this node's Provider.
                /// </summary>
                private UdfFunctionEvalInfoValueRefreshEvalInfosCollection _valueRefreshEvalInfos;
                /// <summary>
                /// Calls base.Initialize first, then creates the collection with this node as its
                /// parent.
                /// </summary>
                protected override void Initialize() {
                        base.Initialize();
                        _valueRefreshEvalInfos = new UdfFunctionEvalInfoValueRefreshEvalInfosCollection(this);
                }

                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IUdfInfo IUdfFunctionEvalInfo.Udf => Udf;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                ILogicInfo IUdfFunctionEvalInfo.ContextRule => ContextRule;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IFieldInfo IUdfFunctionEvalInfo.ContextCalcField => ContextCalcField;
                /// <summary>
                /// Hands interface callers the cached ReadOnly view instead of the editable
                /// collection.
                /// </summary>
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                /// <summary>
                /// Retrieves the evaluations used to calculate the value of named parameters prior to function execution.
                /// </summary>
                IUdfFunctionEvalInfoValueRefreshEvalInfosCollection IUdfFunctionEvalInfo.ValueRefreshEvalInfos => ValueRefreshEvalInfos.ReadOnly;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public UdfInfo Udf { get; set; }
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public LogicInfo ContextRule { get; set; }
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public FieldInfo ContextCalcField { get; set; }
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                /// <summary>
                /// Retrieves the evaluations used to calculate the value of named parameters prior to function execution.
                /// </summary>
                public UdfFunctionEvalInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos => _valueRefreshEvalInfos;
                /// <summary>
                /// Set to true by the collection's change handler as soon as any change happens; it
                /// can also be set directly, since it has a public setter.
                /// </summary>
                [InfoProperty]
                public bool ValueRefreshEvalInfos_HasMembers { get; set; }
                    
                #endregion

                #region Public Methods

                /// <summary>
                /// Only the UDF definition is added here; ContextRule, ContextCalcField and the
                /// refresh evaluations are not reported as usages by this method.
                /// </summary>
                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Udf);
                }

                #endregion
        }

        /// <summary>
        /// Function node for a prefix operator such as negation.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class UnaryOperatorEvalInfo : FunctionEvalInfo, IUnaryOperatorEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }

                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                }

                #region Properties

                /// <summary>
                /// Reported as a UnaryOperator node when evaluation detail is built for tracing.
                /// </summary>
                public override EvaluationDetailNodeType NodeType => EvaluationDetailNodeType.UnaryOperator;

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Reads Arguments[1], the second argument, so the list needs at least two entries;
                /// with syntax "-" and that argument "x" the result is "(-x)".
                /// </summary>
                public override string ExpressionSyntax => string.Format("({0}{1})", FunctionSyntax, Arguments[1].ExpressionSyntax);

                #endregion

        }

        /// <summary>
        /// Evaluation node that reads, references or creates the value behind a ValueInfo, with the
        /// exact action chosen by FunctionId.
        /// </summary>
        [Info(InfoType.Evaluation), DebuggerDisplay("{ToDebuggerDisplay()}")]
        internal class ValueEvalInfo : EvalInfo, IValueEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }

                #region Private Methods

                /// <summary>
                /// Adds the usages that depend on the kind of read: GetOrCreateContainer also marks
                /// the value as updated, and a ClassificationInfo also consumes the info that owns
                /// the classification.
                /// </summary>
                private void OnAppendInfoUsages(InfoUsageTable infoUsageTable) {
                        if (FunctionId == FunctionIds.GetOrCreateContainerFunction)
                                infoUsageTable.AddUsage(this, InfoUsageType.Updates, ValueInfo);

                        if (ValueInfo is ClassificationInfo)
                                infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ((ClassificationInfo)ValueInfo).ClassificationOwner);
                }

                /// <summary>
                /// Every value read consumes its ValueInfo; the conditional extras from
                /// OnAppendInfoUsages are added after that.
                /// </summary>
                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ValueInfo);

                        OnAppendInfoUsages(infoUsageTable);
                }

                #endregion

                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IValueInfo IValueEvalInfo.ValueInfo => ValueInfo;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public ValueInfo ValueInfo { get; set; }

                #endregion

                #region Contstructor Helpers

                /// <summary>
                /// Constructors for the three kinds of value evaluation; each sets ValueInfo,
                /// FunctionId and the syntax looked up from FunctionIds.
                /// </summary>
                public static class Factory {
                        /// <summary>
                        /// Caches the node on valueInfo.CachedValueEvalInfo, so the first call
                        /// creates it and later calls for the same ValueInfo return that same
                        /// instance, even if they pass a different engine.
                        /// </summary>
                        public static ValueEvalInfo BuildEvalToValueInfo(Builders.BuildEngine engine, ValueInfo valueInfo) {
                                if (valueInfo.CachedValueEvalInfo == null) {
                                        var eval = engine.NewInfo<ValueEvalInfo>();

                                        eval.ValueInfo = valueInfo;
                                        eval.FunctionId = FunctionIds.GetFieldValueFunction;
                                        eval.FunctionSyntax = FunctionIds.GetFunctionName(eval.FunctionId);
                                        eval.ResultContext = valueInfo.GetValueInfoResultContext();
                                        valueInfo.CachedValueEvalInfo = eval;
                                }

                                return valueInfo.CachedValueEvalInfo;
                        }

                        /// <summary>
                        /// Not cached, so each call returns a new node; the result is an element
                        /// reference rather than the value itself.
                        /// </summary>
                        public static ValueEvalInfo BuildEvalToGetElement(Builders.BuildEngine engine, ValueInfo valueInfo) {
                                var eval = engine.NewInfo<ValueEvalInfo>();

                                eval.ValueInfo = valueInfo;
                                eval.FunctionId = FunctionIds.GetFieldReferenceFunction;
                                eval.FunctionSyntax = FunctionIds.GetFunctionName(eval.FunctionId);
                                eval.ResultDataType = engine.DataTypes.ElementReference;
                                
                                return eval;
                        }

                        /// <summary>
                        /// Not cached either; the node gets the same result context as a plain read
                        /// but the GetOrCreateContainer id, which makes AppendInfoUsages record an
                        /// Updates usage.
                        /// </summary>
                        public static ValueEvalInfo BuildEvalToGetOrCreateContainer(Builders.BuildEngine engine, ValueInfo valueInfo) {
                                var eval = engine.NewInfo<ValueEvalInfo>();

                                eval.ValueInfo = valueInfo;
                                eval.FunctionId = FunctionIds.GetOrCreateContainerFunction;
                                eval.FunctionSyntax = FunctionIds.GetFunctionName(eval.FunctionId);
                                eval.ResultContext = valueInfo.GetValueInfoResultContext();

                                return eval;
                        }
                }

                #endregion

                #region Methods you might need to override

                /// <summary>
                /// Renders only the value's name, whatever the FunctionId.
                /// </summary>
                public override string ExpressionSyntax => ValueInfo.Name;
                        
                /// <summary>
                /// Only the GetFieldValue and GetOrCreateContainer kinds count as reading the
                /// value; a GetFieldReference node yields nothing because it returns a reference.
                /// </summary>
                public override IEnumerable<ValueInfo> GetValuesRead() {
                        if (FunctionId == FunctionIds.GetFieldValueFunction)
                                yield return ValueInfo;
                        else if (FunctionId == FunctionIds.GetOrCreateContainerFunction)
                                yield return ValueInfo;
                }
                /// <summary>
                /// Classifications are labelled by DisplayName and other values by Name; value and
                /// frame id come from the argument frame.
                /// </summary>
                protected override TraceEventEvaluationDetail CreateEvaluationDetailPairs(IInfoResolver infoResolver, ITraceFrame evalFunctionArgFrame, ITraceFrame evalFunctionFrame, TraceEventEvaluationDetailSourceKey sourceKey) {
                        return EvalDetailArg.Create(ValueInfo.IsClassification ? ((ClassificationInfo)ValueInfo).DisplayName : ValueInfo.Name, evalFunctionArgFrame.Result, evalFunctionArgFrame.FrameId, sourceKey.ToString(), evalFunctionArgFrame, EvaluationDetailNodeType.Value);          
                }

                /// <summary>
                /// The tail context is the container that holds the value, taken from
                /// ValueInfo.ParentContainer.
                /// </summary>
                public override EvalInfo GetEvalToTailContainerContext(Builders.BuildEngine engine) {
                        return engine.BuildEvalToCurrentContainer(ValueInfo.ParentContainer);
                }

                /// <summary>
                /// Marks this node as an element evaluation.
                /// </summary>
                public override bool IsElementEvaluation => true;
        #endregion
        }

        /// <summary>
        /// Read-only wrapper over the new-member action list that satisfies the interface for that
        /// collection.
        /// </summary>
        internal class ReadOnlyAddCollectionMemberEvalInfoNewMemberActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IAddCollectionMemberEvalInfoNewMemberActionsCollection {
                internal ReadOnlyAddCollectionMemberEvalInfoNewMemberActionsCollection(List<IEvalInfo> inner) : base(inner) {}
        }

        /// <summary>
        /// Editable list of the actions applied to a newly appended collection member, tied to the
        /// owning AddCollectionMemberEvalInfo.
        /// </summary>
        internal class AddCollectionMemberEvalInfoNewMemberActionsCollection : InfoCollection<EvalInfo, IEvalInfo> {
                public AddCollectionMemberEvalInfo AddCollectionMemberEvalInfo { get; private set; }
                public AddCollectionMemberEvalInfoNewMemberActionsCollection(AddCollectionMemberEvalInfo parentInfo) : base(parentInfo.Provider, null) {
                        AddCollectionMemberEvalInfo = parentInfo;
                }

                private ReadOnlyAddCollectionMemberEvalInfoNewMemberActionsCollection _readOnlyCopy;
                public ReadOnlyAddCollectionMemberEvalInfoNewMemberActionsCollection ReadOnly {
                        get {
                                if (_readOnlyCopy == null)
                                        _readOnlyCopy = new ReadOnlyAddCollectionMemberEvalInfoNewMemberActionsCollection(ToReadOnlyList());
                                return _readOnlyCopy;
                        }
                }

                /// <summary>
                /// Same pattern as the UDF collection: any change sets NewMemberActions_HasMembers
                /// to true and drops the cached ReadOnly view before the base handler runs.
                /// </summary>
                protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e) {
                        AddCollectionMemberEvalInfo.NewMemberActions_HasMembers = true;
                        _readOnlyCopy = null;
                        base._onCollectionChanged(e);
                }
        }

        /// <summary>
        /// Evaluation node that appends a member to a target collection, taking it from a source
        /// evaluation and running follow-up actions on it; it also builds its own trace output.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class AddCollectionMemberEvalInfo : EvalInfo, IAddCollectionMemberEvalInfo, ITraceEvaluationInfo {
                /// <summary>
                /// Created in Initialize because its constructor reads this node's Provider.
                /// </summary>
                private AddCollectionMemberEvalInfoNewMemberActionsCollection _newMemberActions;
                protected override void Initialize() {
                        base.Initialize();
                        _newMemberActions = new AddCollectionMemberEvalInfoNewMemberActionsCollection(this);
                }

                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IEvalInfo IAddCollectionMemberEvalInfo.TargetCollectionEvalInfo => TargetCollectionEvalInfo;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IEvalInfo IAddCollectionMemberEvalInfo.NewMemberSource => NewMemberSource;
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                IAddCollectionMemberEvalInfoNewMemberActionsCollection IAddCollectionMemberEvalInfo.NewMemberActions => NewMemberActions.ReadOnly;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public EvalInfo TargetCollectionEvalInfo { get; set; }
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public EvalInfo NewMemberSource { get; set; }
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                public AddCollectionMemberEvalInfoNewMemberActionsCollection NewMemberActions => _newMemberActions;
                [InfoProperty]
                public bool NewMemberActions_HasMembers { get; set; }
                [InfoProperty]
                public string NewMemberStackKey { get; set; }
                [InfoProperty]
                public string ExistingContainerLookupKey { get; set; }
                [InfoProperty]
                public Boolean EnsureAutoSeqRingIsComplete { get; set; }
                [InfoProperty]
                public CopyMode CopyContainerMode { get; set; }
                    
                #endregion

                #region Public Methods

                /// <summary>
                /// The target collection is recorded as updated, while each new-member action and
                /// the member source are recorded as consumed.
                /// </summary>
                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEvalInfo);
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, NewMemberActions.Cast<IInfo>());
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, NewMemberSource);
                }

                #endregion
                #region Methods you might need to override

                /// <summary>
                /// Renders the target, the source and the actions as one function string, then
                /// passes the text through FormatExpressionForDebug.
                /// </summary>
                public override string ExpressionSyntax {
                        get {
                                EvalInfo targetCollection = TargetCollectionEvalInfo;
                                string sNewMemberSource = "Source:Null";
                                // A null source renders as "Source:Null" rather than leaving the
                                // text empty.
                                if (NewMemberSource != null)
                                        sNewMemberSource = "Source:" + NewMemberSource?.ToString();

                                // The arguments are, in order, the target evaluation object, the
                                // labelled source text and a nested "NewMemberActions" rendering
                                // of the action list.
                                var args = new List<object>(1 ) {
                                        targetCollection,
                                        sNewMemberSource,
                                        FunctionEvalInfo.RenderToFunctionString("NewMemberActions", NewMemberActions)
                                };

                                var s = FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, args.ToArray());

                                return FormatExpressionForDebug(s);
                        }
                }

                /// <summary>
                /// An iterator, so nothing runs, including the AddEvaluation calls on traceEvent,
                /// until the caller enumerates the result; nested calculation events come first and
                /// the frame set for this node comes last.
                /// </summary>
                IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(Int32 parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId) {
                        var childFrames = new List<ITraceFrame>();
                        // Frames that are not function-argument evaluations are passed through
                        // unchanged as child frames of this node's set.
                        foreach (var childFrame in frame.GetNonPassthroughChildFrames()) {
                                if (childFrame.ActivityType != TraceActivityType.EvaluateFunctionArgument) {
                                        childFrames.Add(childFrame);
                                        continue;
                                }

                                // The target-collection argument first yields its nested
                                // calculation events, then is added to this trace event under the
                                // "Target Collection" label.
                                if (LogicInfoArgument.TargetCollection.EqualsName(childFrame.Name)) {
                                        foreach (var nestedTraceEvent in GenerateNestedCalculationTraceEvents(parentEventId, childFrame, infoResolver, languageRuleDefId))
                                                yield return nestedTraceEvent;

                                        traceEvent.AddEvaluation(TraceLiterals.TargetCollection, childFrame, infoResolver);
                                } else if (LogicInfoArgument.AppendedCollectionMember.EqualsName(childFrame.Name)) {
                                        foreach (var nestedTraceEvent in GenerateNestedCalculationTraceEvents(parentEventId, childFrame, infoResolver, languageRuleDefId))
                                                yield return nestedTraceEvent;

                                        traceEvent.AddEvaluation(TraceLiterals.AppendedCollectionMember, childFrame, infoResolver);
                                } else {
                                        // Any other argument is unwrapped to its evaluate-function
                                        // frame; when there is none, the argument adds nothing to
                                        // the trace.
                                        ITraceFrame evalFrame;
                                        if (childFrame.TryFindEvaluateFunctionFrame(out evalFrame)) {
                                                // Resolves the info that produced the frame; only
                                                // infos that can build their own trace take part,
                                                // and others are skipped.
                                                var bundleEval = infoResolver.ResolveInfo(evalFrame.StateValueId) as ITraceEvaluationInfo;
                                                if (null != bundleEval) {
                                                        // Passes the same traceEvent down, so the nested
                                                        // info adds its evaluations to this event; only the
                                                        // child frames of its results are kept, merged into
                                                        // this node's list.
                                                        foreach (var childBundleResult in bundleEval.GenerateTraceEvaluation(parentEventId, evalFrame, infoResolver, traceEvent, languageRuleDefId)) {
                                                                childFrames.AddRange(childBundleResult.ChildFrames);
                                                        }
                                                }
                                        }
                                }
                        }

                        // The final set pairs this trace event with the collected child frames,
                        // after all nested events have been yielded.
                        yield return new TraceEventFrameSet(traceEvent, childFrames);
                }

                

                #endregion

                public AddCollectionMemberEvalInfo() {
                }

                /// <summary>
                /// Labels under which the target and appended-member arguments appear in the trace.
                /// </summary>
                private static class TraceLiterals {
                        public const String TargetCollection = "Target Collection";
                        public const String AppendedCollectionMember = "Appended Collection Member";
                }
        }

        /// <summary>
        /// Evaluation node that creates a container, either for a container definition or for a
        /// container-typed field, with an optional evaluation for its initial state.
        /// </summary>
        [Info(InfoType.Evaluation)]
        internal class CreateContainerEvalInfo : EvalInfo, ICreateContainerEvalInfo {
                protected override void Initialize() {
                        base.Initialize();
                }

                /// <summary>
                /// Adds both ContainerInfo and FieldInfo as consumed, although each factory sets
                /// only one of them.
                /// </summary>
                public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
                        base.AppendInfoUsages(infoUsageTable);
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ContainerInfo);
                        infoUsageTable.AddUsage(this, InfoUsageType.Consumes, FieldInfo);
                }
                public class Factory {
                        /// <summary>
                        /// For a container definition the container itself is used as the result
                        /// data type, and the dependency-scope flag is taken from the caller.
                        /// </summary>
                        public static CreateContainerEvalInfo Create(Builders.BuildEngine engine, ContainerInfo containerInfo, EvalInfo initialStateEval, Boolean flagAsNewContainerOnDependencyScope) {
                                var eval = engine.NewInfo<CreateContainerEvalInfo>();
                                
                                eval.ContainerInfo = containerInfo;
                                eval.FunctionId = FunctionIds.CreateContainerEvalFunction;
                                eval.FunctionSyntax = "CreateContainer";
                                
                                eval.ContainerStateEval = initialStateEval;
                                eval.ResultDataType = containerInfo;
                                eval.FlagAsNewContainerOnDependencyScope = flagAsNewContainerOnDependencyScope;
                                
                                return eval;
                        }

                        /// <summary>
                        /// For a container-typed field the result type is the field's data type,
                        /// and the dependency-scope flag is always false.
                        /// </summary>
                        public static CreateContainerEvalInfo CreateForContainerField(Builders.BuildEngine engine, FieldInfo fieldInfo, EvalInfo initialStateEval) {
                                var eval = engine.NewInfo<CreateContainerEvalInfo>();
                                
                                eval.FieldInfo = fieldInfo;
                                eval.FunctionId = FunctionIds.CreateContainerEvalFunction;
                                eval.FunctionSyntax = "CreateContainer";
                                
                                eval.ContainerStateEval = initialStateEval;
                                eval.ResultDataType = fieldInfo.DataType;
                                eval.FlagAsNewContainerOnDependencyScope = false;
                                
                                return eval;
                        }
                }

                #region Properties

                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IContainerInfo ICreateContainerEvalInfo.ContainerInfo => ContainerInfo;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                IFieldInfo ICreateContainerEvalInfo.FieldInfo => FieldInfo;
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                IEvalInfo ICreateContainerEvalInfo.ContainerStateEval => ContainerStateEval;
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public ContainerInfo ContainerInfo { get; set; }
                [LinkProperty(InfoLinkType.SharedReference), InfoProperty]
                public FieldInfo FieldInfo { get; set; }
                [LinkProperty(InfoLinkType.ParentChild), InfoProperty(InfoType.Evaluation)]
                public EvalInfo ContainerStateEval { get; set; }
                /// <summary>
                /// Passed in by Create and fixed to false by CreateForContainerField; nothing in
                /// this class reads it.
                /// </summary>
                [InfoProperty]
                public Boolean FlagAsNewContainerOnDependencyScope { get; set; }

                #endregion

                #region Methods you might need to override

                public override string ExpressionSyntax
                {
                        get
                        {
                                // Takes ContainerInfo's name when it is set and otherwise the
                                // field's data type name, so one of the two must be set.
                                var targetName = (ContainerInfo != null) ? ContainerInfo.Name : FieldInfo.DataType.Name;

                                // With a state evaluation, container "Order" and state text "s"
                                // render as "Create(Order,s)"; without one the result is
                                // "Create(Order)".
                                if (ContainerStateEval != null)
                                {
                                        return string.Format("Create({0},{1})", targetName, ContainerStateEval.ExpressionSyntax);
                                }

                                return string.Format("Create({0})", targetName);
                        }
                }

                #endregion
        }

        /// <summary>
        /// Read-only wrapper over a list of named argument value pairs that satisfies the interface
        /// for a rule set's argument values.
        /// </summary>
        internal class ReadOnlyExecuteRuleSetEvalInfoArgumentValuesCollection : ReadOnlyInfoCollection<INamedEvalValuePairInfo>, IExecuteRuleSetEvalInfoArgumentValuesCollection {
                internal ReadOnlyExecuteRuleSetEvalInfoArgumentValuesCollection(List<INamedEvalValuePairInfo> inner) : base(inner) {}
        }
}
