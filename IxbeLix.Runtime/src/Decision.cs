using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a decision element this rule application's domain model.
    /// </summary>
    public sealed class Decision : SchemaElement
    {
        private readonly IContainerInfo _containerInfo;
        private readonly IRuleSetInfo _ruleSetInfo;
        internal Decision(Guid containerId, IContainerInfo containerInfo, IElementContext context) : base(containerId, containerInfo, context)
        {
            _containerInfo = containerInfo;
            // Every decision container must have exactly one value named DecisionStart, matched
            // case-sensitively; construction throws otherwise.
            _ruleSetInfo = (IRuleSetInfo)(_containerInfo.Values.Single(elementInfo => elementInfo.Name == "DecisionStart"));
        }

        internal StateContainer Container => StateElement.Container;

        internal override Guid DefGuid => ((IContainerInfo)Info).SourceDefGuid;
        internal override string ContextPropertiesKey => StateElement.Container.ContainerId.ToString();

        internal override Element GetChildElement(string name)
        {
            var childElements = GetSchemaElements(false);
            if (childElements == null)
            {
                throw IntegrationExceptionFactory.SDKUnableToResolvePath();
            }
            // Unlike complex fields, child names here match by ordinal, case-sensitive comparison,
            // and inputs are excluded, so only outputs resolve by path.
            return childElements.FirstOrDefault(field => field.Name.Equals(name, StringComparison.Ordinal));
        }
        
        internal Collection<SchemaChildElement> GetSchemaElements(bool includeInputs)
        {
            if (!IsConnectedToSession)
            {
                throw new InvalidOperationException("This element is no longer valid in the session.");
            }
            IEnumerable<IValueInfo> childElements = StateElement.Container.ContainerInfo.AuthoredChildElements;
            // Return only non-inputs unless specifically requesting those as well
            if (!includeInputs)
            {
                // Each child is looked up by its source definition and filtered on the Input flag;
                // a null lookup result would throw here, so every child must have a definition.
                childElements = childElements.Where(element => !((DecisionFieldDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(element.SourceDefGuid)).DecisionFieldType.HasFlag(DecisionFieldType.Input));
            }
            return GetElements<SchemaChildElement>(childElements, info => StateElement.Container.GetElement(info));
        }

        internal Collection<RuleSet> RuleSets
        {
            get
            {
                if (!IsConnectedToSession)
                {
                    throw new InvalidOperationException("This element is no longer valid in the session.");
                }
                return GetElements<RuleSet>(Container.ContainerInfo.RuleSets, info => Container.GetElement(info));
            }
        }

        /// <summary>
        /// Gets this decision's name.
        /// </summary>
        public override string Name => _containerInfo.Name;

        /// <summary>
        /// Executes the decision with any assigned inputs.
        /// </summary>
        /// <returns>Returns a result object containing the decision outputs.</returns>
        public DecisionResult Execute(string input, EntityStateType stateType)
        {
            // The start time is taken before validation and input loading, so the recorded
            // duration includes assigning inputs.
            var startTime = Context.Timer.UtcNow;
            if (stateType == EntityStateType.Xml)
            {
                throw new NotSupportedException("XML input is not supported");
            }
            if (!IsConnectedToSession)
            {
                throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
            }
            // The null check comes after the XML and session checks, so those errors take
            // precedence.
            if (input == null)
            {
                throw RuleSession.LogException(this, new ArgumentNullException("input"));
            }
            AssignInputs(input, stateType);
            return ExecuteAfterInputsAssigned(startTime);
        }

        /// <summary>
        /// Executes the decision with any assigned inputs.
        /// </summary>
        /// <returns>Returns a result object containing the decision outputs.</returns>
        public DecisionResult Execute(params DecisionInput[] inputs)
        {
            var startTime = Context.Timer.UtcNow;
            if (!IsConnectedToSession)
            {
                throw new InvalidOperationException("This element is no longer valid in the session.");
            }

            AssignInputs(inputs);
            return ExecuteAfterInputsAssigned(startTime);
        }

        private DecisionResult ExecuteAfterInputsAssigned(DateTime startTime)
        {
            // Execution always starts at the DecisionStart rule set resolved at construction.
            var ruleSet = (RuleSet)StateElement.Container.GetElement(_ruleSetInfo).ToSdkElement(Context);
            if (IsFromSDK)
            {
                // SDK callers run through the session, which also logs metrics and the execution
                // log afterwards; engine-internal callers run directly in the current context.
                RuleSession.ExecuteRuleSet(ruleSet, startTime, CancellationToken.None);
            }
            else
            {
                Context.ExecuteRuleSet(ruleSet, null);
            }
            if (IsFromSDK)
            {
                RuleSession.LogMetrics();
                RuleSession.EmitRuleExecutionLog();
            }
            // The result holds only the container id and session, so outputs are read from the
            // session when requested.
            return new DecisionResult(RuleSession, Context, StateElement.ContainerId);
        }

        /// <summary>
        /// Removes this decision object from the session.
        /// </summary>
        /// <remarks>
        /// When two rules sessions are used to run rules, it may sometimes be desirable to share entities.
        /// In such cases, removing the entity from one session allows the other session to add it as a child.
        /// Removing a decision from the session has the following implications:
        /// <list type="bullet">
        /// <item>The current object (and any child objects if it is an entity) will be removed from any of its containing entities.</item>
        /// <item>The current object will no longer be an entity of this session.</item>
        /// </list>
        /// </remarks>
        public void RemoveFromSession()
        {
            if (!IsIdle && IsFromSDK)
            {
                throw IntegrationExceptionFactory.SDKCannotRemoveEntityFromSessionWhenApplyingRules();
            }

            // A decision still referenced by a field or collection cannot be removed; detach it
            // first.
            if (Container.GetParentContexts().Any())
            {
                throw IntegrationExceptionFactory.SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection();
            }
            Container.RemoveFromSessionState(Context.Scope, Context.FrameId, false);
        }

        /// <summary>
        /// Assigns values to inputs which the decision uses during execution.
        /// </summary>
        /// <param name="inputs">A series of <see cref="DecisionInput">DecisionInput</see> objects representing inputs to use during decision execution.</param>
        /// <remarks>Inputs may only be simple primitives or <see cref="Entity">Entity</see> objects. <see cref="Complex">Complex</see> objects are disallowed because they are context dependent.</remarks>
        public void AssignInputs(params DecisionInput[] inputs)
        {
            if (inputs == null)
            {
                throw new ArgumentNullException("inputs");
            }
            // Only fields flagged as decision inputs are assigned; inputs whose names match no
            // such field are ignored, and for repeated names the first matching input wins because
            // of the break.
            foreach (IFieldInfo field in _containerInfo.Fields.Where(field => field.IsDecisionInput))
            {
                foreach (DecisionInput input in inputs)
                {
                    // Matching is ordinal and case-sensitive, and a null input or input name
                    // throws here.
                    if (input.Name.Equals(field.Name, StringComparison.Ordinal))
                    {
                        var stateElement = StateElement.Container.GetElement(field);
                        if (field.IsCollection)
                        {
                            // Collection inputs are refused before any value is set for this
                            // field, though earlier fields may already have been assigned.
                            throw new NotSupportedException("Cannot assign a Collection input. Use overload that accepts JSON instead.");
                        }
                        if (field.IsEntityField)
                        {
                            var entity = input.Value as Entity;
                            if (entity != null)
                            {
                                try
                                {
                                    stateElement.SetValue(entity.Container, Context.Scope, Context.FrameId, Context.ValueStack);
                                }
                                catch (Exception ex)
                                {
                                    throw IntegrationExceptionFactory.SDKUnableToSetValue(stateElement.GetElementId(), ex.Message, ex);
                                }
                                // This break only ends the input loop, so the next input field is
                                // still processed.
                                break;
                            }
                            // A non-Entity value, including null, for an entity input is refused.
                            throw new NotSupportedException("Only Entity instances may be assigned to an Entity Decision input.");
                        }
                        try
                        {
                            stateElement.SetValue(input.Value, Context.Scope, Context.FrameId, Context.ValueStack);
                        }
                        catch (Exception ex)
                        {
                            throw IntegrationExceptionFactory.SDKUnableToSetValue(stateElement.GetElementId(), ex.Message, ex);
                        }
                        break;
                    }
                }
            }
        }

        public void AssignInputs(string input, EntityStateType stateType)
        {
            if (stateType == EntityStateType.Xml)
            {
                throw new NotSupportedException("XML input is not supported.");
            }
            // Bulk load mode is always paired with the stop in finally, so a failed read still
            // leaves the session out of bulk load.
            Context.StartBulkLoadState();
            try
            {
                var loadJson = new Action(() =>
                {
                    //Load JSON based inputs
                    StateElement.Container.ReadJson(input, EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack,
                        (element, stackDepth) => element.ElementInfo.IsField && ((stackDepth <= 0)
                            // Provide the ability to select which inputs are available
                            ? ((IFieldInfo)element.ElementInfo).IsDecisionInput
                            // Read inputs below root, which is mainly a side effect of ComplexTypes becoming entities when loaded as an input to this decision
                            : true));
                });
                // Load time is recorded only when idle and summary stats are on; in that path the
                // running-rules check below is skipped, which is sound because the session is
                // idle.
                if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
                {
                    RuleSession.Statistics.LoadEntityJsonTime.RecordDuration(loadJson, Context.SessionState.InfoLogStatistics.LoadEntityJsonTime);
                }
                else
                {
                    if (!IsIdle && IsFromSDK)
                    {
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
                    }
                    loadJson();
                }
                // Defaults are applied only after the whole JSON is read, so explicit inputs are
                // not overwritten.
                StateElement.Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
            }
            catch (IntegrationException ex)
            {
                // Integration exceptions are logged and rethrown unchanged; anything else is
                // wrapped as a JSON read failure.
                RuleSession.LogException(this, ex);
                throw;
            }
            catch (Exception ex)
            {
                throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadJson(ex.Message, ex));
            }
            finally
            {
                Context.StopBulkLoadState(StateElement);
            }
        }
    }

    /// <summary>
    /// Represents an input to be used when running a decision.
    /// </summary>
    public sealed class DecisionInput
    {
        /// <summary>
        /// Creates a new decision input instance.
        /// </summary>
        /// <param name="name">The name of the input. For Simple inputs, this is the name of the field in the Definitions window. For Entity inputs, this is the name of the child field which refers to the Entity.</param>
        /// <param name="value">The value of the input. For Simple inputs, this must be an instance of a valid .NET type which can be converted to the corresponding IxbeLix data type. For Entity inputs, this must be an Entity object.</param>
        public DecisionInput(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name
        {
            get; private set;
        }

        public object Value
        {
            get; private set;
        }
    }

    /// <summary>
    /// Represents the result of executing a decision.
    /// </summary>
    public sealed class DecisionResult
    {
        internal DecisionResult(RuleSession session, IElementContext context, Guid containerId)
        {
            Output = new DecisionResultOutput(session, context, containerId);
        }

        /// <summary>
        /// Gets the values of the outputs resulting from the decision execution.
        /// </summary>
        public DecisionResultOutput Output { get; private set; }

        /// <summary>
        /// Serializes this result as a JSON string.
        /// </summary>
        /// <returns>This result as a JSON string.</returns>
        public string ToJson()
        {
            return ToJObject().ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Output properties are copied into a new object, so the JSON holds only output values at
        /// the top level.
        /// </summary>
        internal JObject ToJObject()
        {
            var response = new JObject();
            foreach (var pair in Output.ToJObject().Properties())
            {
                response.Add(pair);
            }
            return response;
        }

    }
}
