#region using Directives


using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;


#endregion // using Directives


namespace IxbeLix.Runtime
	{
	/// <summary>
	/// Encapsulates an entity: a collection of fields and child entities.
	/// </summary>
	public class Entity : SchemaElement, ISchemaElementContainer
		{

		#region Constructor

		internal Entity(Guid containerId, IInfo valueInfo, IElementContext tracker) : base(containerId, valueInfo, tracker)
			{
			}

		#endregion // Constructor


		#region Private

		/// <summary>
		/// Resolves a child by exact, case-sensitive name. Schema elements win over rule sets, and
		/// rule sets win over classifications. A rule set or classification that shares a field's
		/// name is therefore never returned here. Classifications match on DisplayName, not Name.
		/// Returns null when nothing matches.
		/// </summary>
		internal override Element GetChildElement(string name)
			{
			Collection<SchemaChildElement> schemaElements = GetSchemaElements();
			// A null schema list means the path cannot be resolved. That is reported as an error
			// rather than as a missing child.
			if (schemaElements == null)
				{
				throw IntegrationExceptionFactory.SDKUnableToResolvePath();
				}
			Element result = schemaElements.FirstOrDefault(field => field.Name.Equals(name, StringComparison.Ordinal));
			if (result != null)
				{
				return result;
				}
			result = RuleSets.FirstOrDefault(ruleSet => ruleSet.Name.Equals(name, StringComparison.Ordinal));
			if (result != null)
				{
				return result;
				}
			return Classifications.FirstOrDefault(c => c.DisplayName.Equals(name, StringComparison.Ordinal));
			}

		/// <summary>
		/// The key is the state container's id as a string, so it is per instance and not per
		/// entity type.
		/// </summary>
		internal override string ContextPropertiesKey
			{
			get { return Container.ContainerId.ToString(); }
			}

		internal override Guid DefGuid
			{
			// The cast requires Info to be an IContainerInfo. Any other info type throws
			// InvalidCastException.
			get { return ((IContainerInfo) Info).SourceDefGuid; }
			}

		/// <summary>
		/// Dynamic method calls go to the bound object first, matched by name ignoring case and by
		/// argument count. Reading BoundValue throws if an SDK caller does this while rules run.
		/// Unbound entities, or names with no single match, fall through to the base handling.
		/// </summary>
		internal override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
			{
			object boundValue = BoundValue;
			var candidates = boundValue != null ? boundValue.GetType().GetMethods().Where(m => m.Name.Equals(binder.Name, StringComparison.InvariantCultureIgnoreCase) && m.GetParameters().Length == args.Length).ToList() : null;
			var method = candidates != null && candidates.Count == 1 ? candidates[0] : null;
			if (method != null)
				{
				// Arguments are passed as given. Invoke throws if their types do not fit the
				// method's signature.
				result = method.Invoke(boundValue, args);
				return true;
				}
			return base.TryInvokeMember(binder, args, out result);
			}

		/// <summary>
		/// Dynamic member lookup checks fields, then collections, then rule sets, ignoring case.
		/// The first kind with a match wins. Within one kind, two names that differ only in case
		/// make SingleOrDefault throw.
		/// </summary>
		internal override bool TryGetMember(GetMemberBinder binder, out object result)
			{
			Field fld = Fields.SingleOrDefault(f => f.Name.Equals(binder.Name, StringComparison.InvariantCultureIgnoreCase));
			if (fld != null)
				{
				result = fld;
				return true;
				}

			Collection col = Collections.SingleOrDefault(c => c.Name.Equals(binder.Name, StringComparison.InvariantCultureIgnoreCase));
			if (col != null)
				{
				result = col;
				return true;
				}

			RuleSet rs = RuleSets.SingleOrDefault(r => r.Name.Equals(binder.Name, StringComparison.InvariantCultureIgnoreCase));
			if (rs != null)
				{
				result = rs;
				return true;
				}
			return base.TryGetMember(binder, out result);
			}

		/// <summary>
		/// Only fields can be assigned dynamically. Collections and rule sets fall through to the
		/// base handling.
		/// </summary>
		internal override bool TrySetMember(SetMemberBinder binder, object value)
			{
			Field fld = Fields.SingleOrDefault(f => f.Name.Equals(binder.Name, StringComparison.InvariantCultureIgnoreCase));
			if (fld != null)
				{
				// Values that are already ElementValue are stored as they are. Anything else,
				// including null, is wrapped by ElementValue.Create.
				fld.Value = value as ElementValue ?? ElementValue.Create(value);
				return true;
				}
			return base.TrySetMember(binder, value);
			}

		internal StateContainer Container
			{
			get { return StateElement.Container; }
			}

		#endregion // Private  


		#region Public

		/// <summary>
		/// Retrieve the ID of the entity from state. Useful for powerusers.
		/// </summary>
		public override string ElementId
			{
			// Reads the id from state on each call, so it follows changes to the container.
			get { return Container.GetElementId(); }
			}

		/// <summary>
		/// All child entities and fields in an entity (metadata only)
		/// </summary>
		public Collection<SchemaChildElement> GetSchemaElements()
			{
			// Every metadata accessor below repeats this check. Using an entity after it has left
			// the session throws instead of returning stale elements.
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}
			// Only authored child elements are listed, in the order the container info gives them.
			return GetElements<SchemaChildElement>(Container.ContainerInfo.AuthoredChildElements, info => Container.GetElement(info));
			}

		/// <summary>
		/// All fields in an entity (metadata only)
		/// </summary>
		public Collection<Field> Fields
			{
			get
				{
				if (!IsConnectedToSession)
					{
					throw new InvalidOperationException("This element is no longer valid in the session.");
					}
				return GetElements<Field>(Container.ContainerInfo.AuthoredFields, info => Container.GetElement(info));
				}
			}

		/// <summary>
		/// All collections in an entity (metadata only)
		/// </summary>
		public Collection<Collection> Collections
			{
			get
				{
				if (!IsConnectedToSession)
					{
					throw new InvalidOperationException("This element is no longer valid in the session.");
					}
				return GetElements<Collection>(Container.ContainerInfo.AuthoredCollections, info => Container.GetElement(info));
				}
			}

		/// <summary>
		/// All rule sets associated with an entity.
		/// </summary>
		public Collection<RuleSet> RuleSets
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
		/// All classifications on this entity
		/// </summary>
		public Collection<Classification> Classifications
			{
			get
				{
				if (!IsConnectedToSession)
					{
					throw new InvalidOperationException("This element is no longer valid in the session.");
					}
				// The container info can hold classifications for other owners. Only those whose
				// owner id equals this entity's state InfoId are kept. Names match ignoring case.
				return GetElements<IClassificationInfo, Classification>(Container.ContainerInfo.Classifications.Where(info => info.ClassificationOwnerInfoId == StateElement.InfoId),
				                                                        (info, name) => info.ClassificationName.Equals(name, StringComparison.OrdinalIgnoreCase),
				                                                        info => Container.GetElement(info));
				}
			}

		/// <summary>
		/// All fields, collections on this entity that are valid locations.
		/// </summary>
		public Collection<Element> LocationsAssigned
			{
			get
				{
				if (!IsConnectedToSession)
					{
					throw new InvalidOperationException("This element is no longer valid in the session.");
					}
				// Builds the list from every element id the container reports, resolved through
				// the context. Entities are dropped, so only fields and collections stay. The
				// result is a snapshot; later state changes do not update it.
				return new Collection<Element>(Container.GetAllElementIds()
				                                        .Select(path => Context.GetElement(path))
				                                        .Where(loc => !(loc is Entity))
				                                        .ToArray());
				}
			}

		/// <summary>
		/// Top level entities always return null for parent.
		/// </summary>
		public override Element Parent
			{
			// Always null, even when this entity is assigned to a field or collection of another
			// entity.
			get { return null; }
			}

		/// <summary>
		/// Get the rule def information, basic information about entity, from the ruleapp def
		/// </summary>
		public EntityDef GetDef()
			{
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}
			// LookupItemReturnNull may return null. The cast then gives null, and a non-null item
			// of another type throws InvalidCastException.
			return (EntityDef) Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(Container.ContainerInfo.SourceDefGuid);
			}

		/// <summary>
		/// This can get/set entity's instance Id.
		/// </summary>
		public string InstanceId
			{
			// Reads and writes go straight to the container. The setter does not check the session
			// connection.
			get { return Container.InstanceId; }
			set { Container.InstanceId = value; }
			}

		/// <summary>
		/// Allows an entity to be removed from session tracking and sets all field and collection values to default.
		/// </summary>
		public void RemoveFromSession()
			{
			// An SDK caller cannot remove the entity while rules are running. Engine-side callers
			// (not IsFromSDK) skip this check.
			if (!IsIdle && IsFromSDK)
				{
				throw IntegrationExceptionFactory.SDKCannotRemoveEntityFromSessionWhenApplyingRules();
				}
			// An entity that is still referenced by any parent field or collection cannot be
			// removed. Otherwise that parent would point at state that is no longer tracked.
			if (Container.GetParentContexts().Any())
				{
				throw IntegrationExceptionFactory.SDKCannotRemoveAnEntityWhichIsAssignedToAFieldOrCollection();
				}
			// The false argument is passed through unchanged. What it selects is decided by the
			// container.
			Container.RemoveFromSessionState(Context.Scope, Context.FrameId, false);
			}

		/// <summary>
		/// Returns the name of the entity.
		/// </summary>
		public override String Name
			{
			// The double cast requires Info to be both an IContainerInfo and an IDataTypeInfo.
			get { return ((IDataTypeInfo) (IContainerInfo) Info).Name; }
			}

		/// <summary>
		/// Returns the validation state of the entity.
		/// </summary>
		public bool IsValid
			{
			get
				{
				IContainerInfo info = Container.ContainerInfo;
				// An entity type without an is-invalid field is always treated as valid.
				if (!info.HasIsInvalidFieldInfo)
					{
					return true;
					}
				// The stored flag means "invalid", so it is negated. ImplicitCaster turns the
				// stored value into a bool before the negation.
				return !ImplicitCaster.Convert<bool>(Container.GetElement(info.IsInvalidFieldInfo).GetValue(Context.Scope, Context.FrameId, Context.ValueStack));
				}
			}

		/// <summary>
		/// Return all active validations for an entity in the working memory. If there are no active validations inferred on
		/// a field, it will not appear in the returned collection.
		/// </summary>
		public Collection<Validation> GetValidations()
			{
			// By default only active validations are returned.
			return GetValidations(true);
			}

		/// <summary>
		/// Return validations based on activeOnly flag.
		/// </summary>
		public Collection<Validation> GetValidations(bool activeOnly)
			{
			// The session's validations are filtered to those whose target is this entity's state
			// element or one of its fields.
			return new Collection<Validation>(RuleSession.GetValidations(activeOnly).Where(v => v.TargetField.ContainerId == ContainerId));
			}

		/// <summary>
		/// Run a rule set specified by the name passed in. Optional set of arguments are passed in, for use with Responses.
		/// </summary>
		public RuleExecutionLog ExecuteRuleSet(string name, params object[] arguments)
			{
			// Null, empty and whitespace-only names all throw ArgumentNullException.
			if (String.IsNullOrWhiteSpace(name))
				{
				throw new ArgumentNullException("name");
				}

			// Runs with no cancellation. The rule set is looked up by exact, case-sensitive name.
			RuleExecutionLog result = ExecuteRuleSet(name, CancellationToken.None, arguments);
			// Metrics and the execution log are emitted only for SDK callers. They are emitted
			// after the rule set returns, so a throwing rule set emits neither.
			if (IsFromSDK)
				{
				RuleSession.LogMetrics();
				RuleSession.EmitRuleExecutionLog();
				}
			return result;
			}

		/// <summary>
		/// Run a rule set specified by the name passed in. Optional set of arguments are passed in, for use with Responses.
		/// </summary>
		[IxbeLix.Repository.Attributes.TypeMemberDiscriminator(IxbeLix.Repository.Attributes.MemberDiscriminator.AvoidIxbeLixInference)]
		public async Task<RuleExecutionLog> ExecuteRuleSetAsync(string name, params object[] arguments)
			{
			if (String.IsNullOrWhiteSpace(name))
				{
				throw new ArgumentNullException("name");
				}

			RuleExecutionLog result = ExecuteRuleSet(name, CancellationToken.None, arguments);
			if (IsFromSDK)
				{
				await RuleSession.LogMetricsAsync().ConfigureAwait(false);
				await RuleSession.EmitRuleExecutionLogAsync().ConfigureAwait(false);
				}
			return result;
			}

		/// <summary>
		/// Shared by the public overloads. It checks the session connection and does the exact-name
		/// lookup. Duplicate rule set names make SingleOrDefault throw.
		/// </summary>
		internal RuleExecutionLog ExecuteRuleSet(string name, CancellationToken cancelToken, params object[] arguments)
			{
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}

			RuleSet ruleSet = RuleSets.SingleOrDefault(rs => rs.Name.Equals(name, StringComparison.Ordinal));
			if (ruleSet == null)
				{
				throw IntegrationExceptionFactory.SDKRuleSetNotFound(name);
				}

			return ruleSet.Execute(cancelToken, arguments);
			}

		/// <summary>
		/// Activate a particular rule set for execution. Rule sets can be toggled on or off as needed.
		/// </summary>
		public void ActivateRuleSet(string name)
			{
			// The name is checked before the session connection. A blank name always throws
			// ArgumentNullException, even on a disconnected entity.
			if (String.IsNullOrWhiteSpace(name))
				{
				throw new ArgumentNullException("name");
				}
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}

			RuleSet ruleSet = RuleSets.SingleOrDefault(rs => rs.Name.Equals(name, StringComparison.Ordinal));
			if (ruleSet == null)
				{
				throw IntegrationExceptionFactory.SDKRuleSetNotFound(name);
				}
			// The flag is only set here. It takes effect when rules next run.
			ruleSet.IsActivated = true;
			}

		/// <summary>
		/// Deactivate a particular rule set for execution. Rule sets can be toggled on or off as needed.
		/// </summary>
		public void DeactivateRuleSet(string name)
			{
			if (String.IsNullOrWhiteSpace(name))
				{
				throw new ArgumentNullException("name");
				}
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}

			RuleSet ruleSet = RuleSets.SingleOrDefault(rs => rs.Name.Equals(name, StringComparison.Ordinal));
			if (ruleSet == null)
				{
				throw IntegrationExceptionFactory.SDKRuleSetNotFound(name);
				}
			// Deactivation only clears the flag. It does not stop a run already in progress.
			ruleSet.IsActivated = false;
			}

		/// <summary>
		/// Get a reference to the bound object that was originally passed into the session.
		/// </summary>
		public object BoundValue
			{
			get
				{
				// SDK callers may not read the bound object while rules are running. The idle
				// check comes before the connection check, so during a run this error wins.
				if (IsFromSDK && !IsIdle)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				if (!IsConnectedToSession)
					{
					throw new InvalidOperationException("This element is no longer valid in the session.");
					}
				// Unbound entities have no bound holder and return null.
				return Container.BoundValue == null ? null : Container.BoundValue.Value;
				}
			}

		/// <summary>
		/// If this is a bound entity, this will refresh its state from the underlying bound object (normally
		/// performed when an entity is loaded via AddorOverwriteBoundEntity).
		/// </summary>
		public void RefreshBoundState()
			{
			// Reading BoundValue applies its idle and connection checks. Unbound entities return
			// with no change.
			if (BoundValue == null)
				{
				return;
				}
			// The true argument is passed through to StateRefresh unchanged.
			StateRefresh.Refresh(StateElement, true, Context.Scope, Context.FrameId, Context.ValueStack);
			}

		/// <summary>
		/// Reverts all field and collection values to the value they had the last time an entity's state was checkpointed.
		/// </summary>
		public void ResetWorkingMemory()
			{
			// The parameterless overload always resets child entities as well.
			ResetWorkingMemory(true);
			}

		/// <summary>
		/// Resets working memory of an entity and its child entities.
		/// </summary>
		/// <param name="recursive"> Indicates whether the working memory should be reset for child entities</param>
		public void ResetWorkingMemory(bool recursive)
			{
			// The idle check applies to every caller, not only SDK callers.
			if (!IsIdle)
				{
				throw IntegrationExceptionFactory.SDKCannotResetWorkingMemoryWhileRulesAreExecuting();
				}
			if (!IsConnectedToSession)
				{
				throw new InvalidOperationException("This element is no longer valid in the session.");
				}
			// A new reset checkpoint is taken from the session state for each call and passed to
			// the container with the recursive flag.
			Container.ResetWorkingMemory(recursive, Container.SessionState.NextResetCheckpoint(), Context.Scope, Context.FrameId);
			}

		/// <summary>
		/// Gets an entity as XML with no wrapper element and object writes to a XmlWriter.
		/// </summary>
		public void WriteXml(XmlWriter writer)
			{
			// All failures in the XML writers are logged through the session before they are
			// thrown. The caller always sees the logged exception.
			if (writer == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("writer"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			// Writing requires an idle session. The true argument is passed through to
			// AssertSessionIdle unchanged.
			RuleSession.AssertSessionIdle(true);

			try
				{
				Action writeEntityXml = () =>
				                        	{
				                        	Container.WriteXml(writer, null, Context.Scope, Context.FrameId, Context.ValueStack);
				                        	};
				// With summary stats on, the same write runs inside RecordDuration, so its time is
				// added to the entity-XML statistic. Without them, it runs directly.
				if (RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.GetEntityXmlTime.RecordDuration(writeEntityXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				else
					{
					writeEntityXml();
					}
				}
			catch (Exception e)
				{
				// Every failure, including integration errors, is wrapped as an
				// unable-to-write-XML error with the original as its inner exception.
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Same as WriteXml(writer), but the given qualified name is used as the outer element. A
		/// null or empty name is rejected before any state is read.
		/// </summary>
		public void WriteXml(XmlWriter writer, XmlQualifiedName elementName)
			{
			if (writer == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("writer"));
				}
			if (elementName == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("elementName"));
				}
			if (elementName.IsEmpty)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.SDKElementNameArgumentCannotBeEmpty());
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			RuleSession.AssertSessionIdle(true);

			try
				{
				Action writeEntityXml = () =>
				                        	{
				                        	Container.WriteXml(writer, elementName, Context.Scope, Context.FrameId, Context.ValueStack);
				                        	};
				if (RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.GetEntityXmlTime.RecordDuration(writeEntityXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				else
					{
					writeEntityXml();
					}
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Kept only so old callers fail at compile time (error = true). Calling it through
		/// reflection throws NotSupportedException.
		/// </summary>
		[Obsolete("Deprecated. Use Entity.SaveXml(string path) to save XML to a file.", true)]
		public void WriteXml(string path)
			{
			throw new NotSupportedException();
			}
			#pragma warning restore 1591

		/// <summary>
		/// Writes an entity as XML to the path.
		/// </summary>
		public void SaveXml(string path)
			{
			// Null, empty and whitespace-only paths are rejected. Other path errors surface from
			// FileInfo or the write and are wrapped below.
			if (String.IsNullOrWhiteSpace(path))
				{
				throw RuleSession.LogException(this, new ArgumentNullException("path"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			RuleSession.AssertSessionIdle(true);

			try
				{
				Action writeEntityXml = () =>
				                        	{
				                        	Container.WriteXml(new FileInfo(path), null, Context.Scope, Context.FrameId, Context.ValueStack);
				                        	};
				if (RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.GetEntityXmlTime.RecordDuration(writeEntityXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				else
					{
					writeEntityXml();
					}
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}
			#pragma warning disable 1591
		/// <summary>
		/// Compile-time error for old callers. SaveXml(path, elementName) is the replacement.
		/// </summary>
		[Obsolete("Deprecated. Use Entity.SaveXml(string path, XmlQualifiedName elementName) to save XML with specific outer element name to a file.", true)]
		public void WriteXml(string path, XmlQualifiedName elementName)
			{
			throw new NotSupportedException();
			}
			#pragma warning restore 1591

		/// <summary>
		/// Writes an entity as XML to the path with custom element name as outer element.
		/// </summary>
		public void SaveXml(string path, XmlQualifiedName elementName)
			{
			// The path is checked first, then the element name, then the session connection.
			if (String.IsNullOrWhiteSpace(path))
				{
				throw RuleSession.LogException(this, new ArgumentNullException("path"));
				}
			if (elementName == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("elementName"));
				}
			if (elementName.IsEmpty)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.SDKElementNameArgumentCannotBeEmpty());
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			RuleSession.AssertSessionIdle(true);

			try
				{
				Action writeEntityXml = () =>
				                        	{
				                        	Container.WriteXml(new FileInfo(path), elementName, Context.Scope, Context.FrameId, Context.ValueStack);
				                        	};
				if (RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.GetEntityXmlTime.RecordDuration(writeEntityXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				else
					{
					writeEntityXml();
					}
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as an XElement
		/// </summary>
		public XElement GetXElement()
			{
			// The read-only exporters check the idle state inside the try block. If summary stats
			// are on and the session is idle, the timed path returns. Otherwise an SDK call during
			// rule execution throws before any state is read.
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				// The container returns XML text, which is parsed again into an XElement. Text the
				// container produces that does not parse ends up as an unable-to-write-XML error.
				Func<XElement> getXML = () => XElement.Parse(Container.GetXml(false, false, null, Context.Scope, Context.FrameId, Context.ValueStack));

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXML, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getXML();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as an XElement with custom element name as the outer element.
		/// </summary>
		public XElement GetXElement(XmlQualifiedName elementName)
			{
			// The element name is validated before the connection check, so a bad name is reported
			// even for a disconnected entity.
			if (elementName == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("elementName"));
				}
			if (elementName.IsEmpty)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.SDKElementNameArgumentCannotBeEmpty());
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				Func<XElement> getXML = () => XElement.Parse(Container.GetXml(false, false, elementName, Context.Scope, Context.FrameId, Context.ValueStack));

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXML, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getXML();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as JSON
		/// </summary>
		public string GetJson()
			{
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				// The null argument is passed through to the container unchanged. JSON timing goes
				// to its own statistic, separate from the XML one.
				Func<string> getJSON = () => Container.GetJson(Context.Scope, Context.FrameId, Context.ValueStack, null);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityJsonTime.RecordDuration(getJSON, RuleSession.SessionState.InfoLogStatistics.GetEntityJsonTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}

				return getJSON();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				// Non-integration failures are wrapped as unable-to-write-JSON errors.
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteJson(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as XML string with root element being entity's name.
		/// </summary>
		/// <returns>Entity XML</returns>
		public string GetXml()
			{
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				// The first two false arguments are passed through unchanged, so this output is
				// not formatted.
				Func<string> getXml = () => Container.GetXml(false, false, null, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as XML string.
		/// </summary>
		/// <param name="elementName">XmlQualifiedName for root element.</param>
		/// <returns>Entity XML</returns>
		public string GetXml(XmlQualifiedName elementName)
			{
			if (elementName == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("elementName"));
				}
			if (elementName.IsEmpty)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.SDKElementNameArgumentCannotBeEmpty());
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				Func<string> getXml = () => Container.GetXml(false, false, elementName, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as formatted XML string with root element being entity's name.
		/// </summary>
		/// <param name="formatted">True to output formatted XML to string.</param>
		/// <returns>Entity XML</returns>
		public string GetXml(bool formatted)
			{
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				// Only the formatted flag differs from GetXml().
				Func<string> getXml = () => Container.GetXml(formatted, false, null, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}

				return getXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				// Here the original exception is logged, and the wrapped one is thrown.
				RuleSession.LogException(this, e);
				throw IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e);
				}
			}

		/// <summary>
		/// Gets an entity as formatted XML string.
		/// </summary>
		/// <param name="formatted">True to output formatted XML to string.</param>
		/// <param name="elementName">XmlQualifiedName for root element.</param>
		/// <returns>Entity XML</returns>
		public string GetXml(bool formatted, XmlQualifiedName elementName)
			{
			if (elementName == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("elementName"));
				}
			if (elementName.IsEmpty)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.SDKElementNameArgumentCannotBeEmpty());
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				Func<string> getXml = () => Container.GetXml(formatted, false, elementName, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as temp Xml string.
		/// </summary>
		public string GetTempXml()
			{
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				// Temp XML comes from a separate container method. Its failures are wrapped as
				// unable-to-write-temp-XML errors.
				Func<string> getTempXml = () => Container.GetTempXml(false, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getTempXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}

				return getTempXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteTempXml(e.Message, e));
				}
			}

		/// <summary>
		/// Gets an entity as formatted temp Xml string.
		/// </summary>
		public string GetTempXml(bool formatted)
			{
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			try
				{
				Func<string> getTempXml = () => Container.GetTempXml(formatted, Context.Scope, Context.FrameId, Context.ValueStack);

				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					return RuleSession.Statistics.GetEntityXmlTime.RecordDuration(getTempXml, RuleSession.SessionState.InfoLogStatistics.GetEntityXmlTime, false);
					}
				if (!IsIdle && IsFromSDK)
					{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
				return getTempXml();
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToWriteTempXml(e.Message, e));
				}
			}

		/// <summary>
		/// This will bulk load entity state from XML using an XmlReader
		/// </summary>
		/// <param name="reader">
		/// An XmlReader positioned ot the root element corresponding to the entity tow the stream the XML
		/// </param>
		public void ReadXml(XmlReader reader)
			{
			// The loaders all bracket the read with StartBulkLoadState and StopBulkLoadState. The
			// stop call sits in finally, so bulk-load mode ends even when parsing or validation
			// throws. StartBulkLoadState runs before the try block, so a throw from it skips the
			// stop call.
			if (reader == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("reader"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			// From here on, any early throw, including the execution-state check, still reaches
			// the finally block.
			Context.StartBulkLoadState();

			try
				{
				Action loadEntityXml = () =>
				                       	{
				                       	// Load the entity's state, start at state root because this entity is the target.
				                       	Container.ReadXml(reader, EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack);
				                       	};
				// On the timed path the idle state is already known. On the untimed path, an SDK
				// caller is refused while rules run. Engine callers load anyway.
				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.LoadEntityXmlTime.RecordDuration(loadEntityXml, Context.SessionState.InfoLogStatistics.LoadEntityXmlTime, false);
					}
				else
					{
					if (!IsIdle && IsFromSDK)
						{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}
					loadEntityXml();
					}

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadXml(e.Message, e));
				}
			finally
				{
				// Passes this entity's state element so the context can finish the bulk load for
				// it.
				Context.StopBulkLoadState(StateElement);
				}
			}

			#pragma warning disable 1591
		/// <summary>
		/// Compile-time error for old callers. LoadXml(path) is the replacement.
		/// </summary>
		[Obsolete("Deprecated. Use Entity.LoadXml(string path) to load XML from a file.", true)]
		public void ReadXml(string path)
			{
			throw new NotSupportedException();
			}
			#pragma warning restore 1591

		/// <summary>
		/// Loads an entity from XML located in the -path- parameter.
		/// </summary>
		public void LoadXml(string path)
			{
			if (String.IsNullOrWhiteSpace(path))
				{
				throw RuleSession.LogException(this, new ArgumentNullException("path"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			// Loading from a file also requires an idle session. The reader, XElement, string and
			// JSON loaders do not make this call.
			RuleSession.AssertSessionIdle(true);

			Context.StartBulkLoadState();

			try
				{
				Action loadEntityXml = () =>
				                       	{
				                       	// Load the entity's state, start at state root because this entity is the target.
				                       	Container.ReadXml(new FileInfo(path), EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack);
				                       	};
				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.LoadEntityXmlTime.RecordDuration(loadEntityXml, Context.SessionState.InfoLogStatistics.LoadEntityXmlTime, false);
					}
				else
					{
					if (!IsIdle && IsFromSDK)
						{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}
					loadEntityXml();
					}

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadXml(e.Message, e));
				}
			finally
				{
				Context.StopBulkLoadState(StateElement);
				}
			}

		/// <summary>
		/// This will load the state with XML from an XElement.
		/// </summary>
		public void ParseXml(XElement xml)
			{
			// Null is rejected. Malformed or mismatched XML surfaces from the container read and
			// is reported as an unable-to-read-XML error.
			if (xml == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("xml"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			Context.StartBulkLoadState();

			try
				{
				Action loadEntityXml = () =>
				                       	{
				                       	// Load the entity's state, start at state root because this entity is the target.
				                       	Container.ReadXml(xml, EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack);
				                       	};
				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.LoadEntityXmlTime.RecordDuration(loadEntityXml, Context.SessionState.InfoLogStatistics.LoadEntityXmlTime, false);
					}
				else
					{
					if (!IsIdle && IsFromSDK)
						{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}
					loadEntityXml();
					}

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadXml(e.Message, e));
				}
			finally
				{
				Context.StopBulkLoadState(StateElement);
				}

			}

		/// <summary>
		/// This will load the entity with XML from an xml string.
		/// </summary>
		public void ParseXml(string xml)
			{
			// Only null is rejected. An empty or whitespace string reaches the parser and fails
			// there.
			if (xml == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("xml"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			Context.StartBulkLoadState();

			try
				{
				Action loadEntityXml = () =>
				                       	{
				                       	// Load the entity's state, start at state root because this entity is the target.
				                       	Container.ReadXml(xml, EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack);
				                       	};
				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.LoadEntityXmlTime.RecordDuration(loadEntityXml, Context.SessionState.InfoLogStatistics.LoadEntityXmlTime, false);
					}
				else
					{
					if (!IsIdle && IsFromSDK)
						{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}
					loadEntityXml();
					}

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadXml(e.Message, e));
				}
			finally
				{
				Context.StopBulkLoadState(StateElement);
				}

			}

		/// <summary>
		/// This will load the entity from JSON.
		/// </summary>
		public void ParseJson(string json)
			{
			// Only null is rejected. An empty string reaches the JSON reader and fails there.
			if (json == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("json"));
				}
			if (!IsConnectedToSession)
				{
				throw RuleSession.LogException(this, new InvalidOperationException("This element is no longer valid in the session."));
				}

			Context.StartBulkLoadState();

			try
				{
				Action loadEntityJson = () =>
				                        	{
				                        	// Load the entity's state, start at state root because this entity is the target.
				                        	Container.ReadJson(json, EntityOrigin.RootSDK, Context.Scope, Context.FrameId, Context.ValueStack);
				                        	};
				// JSON load time goes to its own statistic.
				if (IsIdle && RuleSession.Settings.LogOptions.IncludeSummaryStats())
					{
					RuleSession.Statistics.LoadEntityJsonTime.RecordDuration(loadEntityJson, Context.SessionState.InfoLogStatistics.LoadEntityJsonTime, false);
					}
				else
					{
					if (!IsIdle && IsFromSDK)
						{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
						}
					loadEntityJson();
					}

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (IntegrationException e)
				{
				RuleSession.LogException(this, e);
				throw;
				}
			catch (Exception e)
				{
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToReadJson(e.Message, e));
				}
			finally
				{
				Context.StopBulkLoadState(StateElement);
				}
			}

		/// <summary>
		/// Update the bound state to the passed in object
		/// </summary>
		public void Load(object obj)
			{
			// Null is rejected because it would turn a bound entity into an unbound one.
			if (obj == null)
				{
				throw RuleSession.LogException(this, new ArgumentNullException("obj", "The bound object must not be null; you cannot switch a bound entity to unbound."));
				}
			// Rebinding requires an idle session. There is no connection check before the
			// container update.
			RuleSession.AssertSessionIdle(true);

			try
				{
				// The container switches to the new object first. Defaults are applied afterwards,
				// so they fill only what the new object leaves unset. This method does not use
				// bulk-load mode.
				Container.UpdateBoundObject(obj, Context.Scope, Context.FrameId);

				// Apply default values, start at state root because this entity is the target.
				Container.ApplyDefaultValuesAfterStateLoad(Context.Scope, Context.FrameId, Context.ValueStack);
				}
			catch (Exception e)
				{
				// Every failure is wrapped as an unable-to-load-bound-object error.
				throw RuleSession.LogException(this, IntegrationExceptionFactory.StateUnableToLoadBoundObject(e.Message, e));
				}
			}

		public override String ToString()
			{
			// Returns the state element id, so it reads state and depends on the container being
			// available.
			return ElementId;
			}

		#endregion // Public

		}

	}
