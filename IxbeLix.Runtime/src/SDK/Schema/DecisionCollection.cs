using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.SDK.Schema
{
	/// <summary>
	/// Represents a collection of decision lookup field group values.
	/// </summary>
	public class DecisionCollection : SchemaChildElement, IEnumerable<DecisionCollectionMember>, ITestableCollection
	{
		internal DecisionCollection(Guid containerId, IInfo valueInfo, IElementContext context) : base(containerId, valueInfo, context) { }

		internal override Guid DefGuid
		{
			get { return ((IValueInfo)Info).SourceDefGuid; }
		}

		internal StateCollection CollectionContainer
		{
			get
			{
				return ((CollectionElement)StateElement).GetTypedValue(Context.Scope, Context.FrameId, Context.ValueStack);
			}
		}

		internal override string ContextPropertiesKey
		{
			get { return CollectionContainer.Id.ToString(); }
		}

		internal IContainerInfo MemberContainer
		{
			get
			{
				var memberCont = (IContainerInfo)((ICollectionInfo)((IValueInfo)Info).DataType).MemberDataType;
				return memberCont;
			}
		}

		internal override Element GetChildElement(string name)
		{
			return null;
		}

		/// <summary>
		/// The index is one-based; Single throws unless exactly one CollectionMemberContext of this
		/// collection has that index, which matters when the same container sits in the collection
		/// more than once.
		/// </summary>
		internal DecisionCollectionMember MakeMember(StateContainer memberContainer, int oneBasedMemberIndex)
		{
			var element = (CollectionElement)StateElement;

			var matchingContext = memberContainer.GetParentContexts()
				.OfType<CollectionMemberContext>()
				.Single(ctxt => ctxt.Element.Equals(element) && ctxt.OneBasedMemberIndex == oneBasedMemberIndex);

			return new DecisionCollectionMember(memberContainer.ContainerId, memberContainer.ContainerInfo, this, matchingContext.Id);
		}

		#region ITestableCollection Members

		void ITestableCollection.Remove(int index)
		{
			if (index < 0)
			{
				throw IntegrationExceptionFactory.SDKIndexMustBeGreaterThanOrEqualToZero();
			}
			try
			{
				// The engine collection is one-based, so a zero-based index of 0 removes member 1.
				CollectionContainer.Remove(index + 1, Context.Scope, Context.FrameId, Context.ValueStack);
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
			}
		}

		void ITestableCollection.Clear()
		{
			CollectionContainer.Clear(Context.Scope, Context.FrameId, Context.ValueStack);
		}

		ITestableCollectionMember ITestableCollection.Add()
		{
			return ((ITestableCollection)this).Add(null);
		}

		ITestableCollectionMember ITestableCollection.Add(Entity existingEntity)
		{
			// New members cannot be added by calling code while rules are running.
			if (IsFromSDK && !IsIdle)
			{
				throw IntegrationExceptionFactory.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution();
			}
			// Computed before the add so the new member is found at index Count + 1 (one-based)
			// once the container grows.
			var countAfterAdd = Count + 1;
			try
			{
				if (existingEntity == null)
				{
					Func<DecisionCollectionMember> makeTheMember = () =>
						MakeMember(CollectionContainer.Add(Context.Scope, Context.FrameId, Context.ValueStack), countAfterAdd);
					// When summary statistics are on, member creation is timed under
					// CreateEntityTime; the result is the same either way.
					return IncludeSummaryStats
						? Context.SessionState.Statistics.CreateEntityTime.RecordDuration(makeTheMember, Context.SessionState.InfoLogStatistics.CreateEntityTime, false)
						: makeTheMember();
				}

				// An entity from a detached or different session cannot be appended; both cases
				// are checked before touching this collection.
				if (existingEntity.Container.SessionState == null)
				{
					throw IntegrationExceptionFactory.StateContainerDisconnectedFromSession(existingEntity.Container.GetElementId());
				}
				if (existingEntity.Container.SessionState != Context.SessionState)
				{
					throw IntegrationExceptionFactory.StateCannotConsumeValueFromAnotherSession();
				}
				// Count is read after Append, so it is the one-based index of the appended member.
				return MakeMember(CollectionContainer.Append(existingEntity.Container, Context.Scope, Context.FrameId, Context.ValueStack), Count);
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
			}
		}

		bool ITestableCollection.DisplayDuringTesting
		{
			get { return true; }
		}

		string ITestableCollection.MemberDataTypeName
		{
			get { return MemberContainer.Name; }
		}

		DataType ITestableCollection.CollectionDataType
		{
			get { return DataType.Entity; }
		}

		RuleRepositoryDefBase ITestableCollection.GetDef()
		{
			return GetDef();
		}

		#endregion

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Gets the dev-time collection def object, which contains settings for data type, sampling, sorting capability, and more.
		/// </summary>
		/// <returns>A <see cref="DecisionFieldDef"/>.</returns>
		public DecisionFieldDef GetDef()
		{
			return (DecisionFieldDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(DefGuid);
		}
		
		/// <summary>
		/// Gets the name of the decision collection - as defined in the Rule Catalog.
		/// </summary>
		public override string Name
		{
			get
			{
				return ((IValueInfo)Info).Name;
			}
		}

		#region IEnumerator<DecisionCollectionMember> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator that iterates through the collection.</returns>
		public IEnumerator<DecisionCollectionMember> GetEnumerator()
		{
			// Members are built lazily during enumeration, each with its own one-based index from
			// the state collection.
			return CollectionContainer.GetMembers().Select(memberContainer => MakeMember(memberContainer.MemberValue, memberContainer.OneBasedMemberIndex)).GetEnumerator();
		}

		/// <summary>
		/// Gets the number of members currently in the collection, respecting any changes made by the active Rule Session.
		/// </summary>
		public int Count
		{
			get { return CollectionContainer.Count; }
		}

		/// <summary>
		/// Retrieves the collection member at the specified index. The first collection member is at index 0.
		/// This index represents zero-based ordinal position, NOT the collection member index.
		/// </summary>
		/// <param name="index">The index value from zero to Count - 1.</param>
		/// <returns>The <see cref="DecisionCollectionMember"/> of the specified position.</returns>
		public DecisionCollectionMember this[int index]
		{
			get
			{
				if (index < 0)
				{
					throw IntegrationExceptionFactory.SDKIndexMustBeGreaterThanOrEqualToZero();
				}
				try
				{
					// Converts the zero-based SDK index to the engine's one-based member index; an
					// index past the end fails inside GetMember and is repackaged below.
					var memberCont = CollectionContainer.GetMember(index + 1);
					return MakeMember(memberCont, index + 1);
				}
				catch (Exception ex)
				{
					throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
				}
			}
		}

		#endregion
	}
	
	/// <summary>
	/// Represents a decision collection member - containing a group of decision lookup field values.
	/// </summary>
	public class DecisionCollectionMember : SchemaElement, ISchemaElementContainer, ITestableCollectionMember
	{
		#region ISchemaElementContainer Members

		/// <summary>
		/// Gets an array of all decision field values in this decision collection member.
		/// </summary>
		public Collection<SchemaChildElement> GetSchemaElements()
		{
			return Value.ToEntity().GetSchemaElements();
		}

		/// <summary>
		/// Gets an array of all decision field values in this decision collection member.
		/// </summary>
		public Collection<Field> Fields
		{
			get
			{
				return Value.ToEntity().Fields;
			}
		}

		/// <summary>
		/// Gets an array of all collections in this decision collection member.
		/// </summary>
		public Collection<Collection> Collections
		{
			get
			{
				return Value.ToEntity().Collections;
			}
		}

		#endregion

		private readonly DecisionCollection _parentCollection;
		/// <summary>
		/// Not readonly: assigning Value re-points the member to the new container and context.
		/// </summary>
		private int _contextId;

		internal DecisionCollectionMember(Guid containerId, IInfo valueInfo, DecisionCollection parentCollection, int contextId)
			: base(containerId, valueInfo, parentCollection.Context)
		{
			_parentCollection = parentCollection;
			_contextId = contextId;
		}

		internal override Guid DefGuid
		{
			get { return ((IContainerInfo)Info).SourceDefGuid; }
		}

		internal override string ContextPropertiesKey
		{
			get { return ContainerId.ToString(); }
		}

		internal override Element GetChildElement(string name)
		{
			return GetSchemaElements().FirstOrDefault(element => element.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
		}

		ITestableCollection ITestableCollectionMember.ParentCollection
		{
			get { return (ITestableCollection)Parent; }
		}

		Guid ITestableCollectionMember.ContainerId
		{
			get { return ContainerId; }
		}

		bool ITestableCollectionMember.SupportsRegressionTester
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the name of the collection member - equivalent to the rule catalog collection name + ".Member".
		/// </summary>
		public override string Name
		{
			get { return Parent.Name + ".Member"; }
		}

		/// <summary>
		/// Access and manipulate this decision collection member as an entity.
		/// </summary>
		public ElementValue Value
		{
			get
			{
				return ElementValue.ForEntityValue(() =>
				{
					if (!IsConnectedToSession)
					{
						throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "decision collection member");
					}
					if (IsFromSDK && !IsIdle)
					{
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
					}
					// Called for its side effect of locating the container, so a missing container
					// fails here rather than later inside Entity.
					Context.SessionState.GetContainer(_containerId);
					return new Entity(_containerId, (IContainerInfo)Info, Context);
				});
			}
			// Assigning null empties the slot; anything that is not an Entity is rejected before
			// the collection changes.
			set
			{
				if (!IsConnectedToSession)
				{
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "decision collection member");
				}
				if (IsFromSDK && !IsIdle)
				{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
				}
				StateContainer cnt = null;

				if (value != null)
				{
					var valueAsEntity = value.GetValue(false) as Entity;
					if (valueAsEntity != null)
					{
						cnt = valueAsEntity.Container;
					}
					else
					{
						throw IntegrationExceptionFactory.SDKAssignedValueIsNotAnEntity();
					}
				}

				var coll = ((DecisionCollection)Parent).CollectionContainer;
				// Read before Set because after Set the old context may no longer resolve, which
				// would make CollectionMemberIndex return -1.
				var ourIndex = CollectionMemberIndex;
				coll.Set(CollectionMemberIndex, cnt, Context.Scope, Context.FrameId, Context.ValueStack);

				if (cnt != null)
				{
					_containerId = cnt.ContainerId;
					// If no context matches the saved index, _contextId keeps its old value.
					var matchingCtxt = cnt.GetParentContexts().OfType<CollectionMemberContext>()
						.SingleOrDefault(c => c.Element.Equals(Parent.StateElement) && c.OneBasedMemberIndex == ourIndex);
					if (matchingCtxt != null)
					{
						_contextId = matchingCtxt.Id;
					}
				}
			}
		}

		/// <summary>
		/// Gets the parent decision collection for this member.
		/// </summary>
		public override Element Parent
		{
			get { return _parentCollection; }
		}

		/// <summary>
		/// Gets member's index in the decision collection.
		/// </summary>
		public int CollectionMemberIndex
		{
			get
			{
				if (!IsConnectedToSession)
				{
					throw new InvalidOperationException("This element is no longer valid in the session.");
				}
				var matchingCtxt = Context.SessionState.GetContainer(_containerId).GetParentContexts().OfType<CollectionMemberContext>()
					.SingleOrDefault(ctxt => ctxt.Id == _contextId);

				if (matchingCtxt != null)
				{
					return matchingCtxt.OneBasedMemberIndex;
				}
				// -1 means this member's context is no longer among the container's parents, for
				// example after removal.
				return -1;
			}
		}

		/// <summary>
		/// Gets the fully-qualified Element ID path for this instance.
		/// </summary>
		/// <remarks>See <see cref="Element.ElementId"/> for a more full explanation.</remarks>
		public override string ElementId
		{
			get { return ElementIdentifier.FormatCollectionMemberPath(Parent.ElementId, CollectionMemberIndex); }
		}

		/// <summary>
		/// Gets a string representation for this member.
		/// </summary>
		public override string ToString()
		{
			if (Value.IsNull)
			{
				return string.Empty;
			}
			return Value.ToEntity().ElementId;
		}
	}
	
	/// <summary>
	/// Represents a decision field.
	/// </summary>
	public class DecisionField : SchemaChildElement, ISchemaElementContainer, ITestableField
	{
		internal DecisionField(Guid containerId, IInfo elementInfo, IElementContext context) : base(containerId, elementInfo, context) { }

		internal override Guid DefGuid
		{
			get { return ((IValueInfo)Info).SourceDefGuid; }
		}

		internal override string ContextPropertiesKey
		{
			// Combines the container id with the field name, so fields on the same container get
			// distinct keys.
			get { return string.Format("{0}+{1}", ContainerId, Name); }
		}

		internal override Element GetChildElement(string name)
		{
			return null;
		}

		internal StateContainer ValueContainer
		{
			get { return ((ContainerElement)StateElement).GetTypedValue(Context.Scope, Context.FrameId, Context.ValueStack); }
		}

		#region ITestableField Members

		bool ITestableField.IsNull
		{
			get { return Value.IsNull; }
		}

		bool ITestableField.DisplayDuringTesting
		{
			get { return true; }
		}

		bool ITestableField.IsCalculated
		{
			get { return false; }
		}

		bool ITestableField.SupportsRegressionTester
		{
			get { return false; }
		}

		bool ITestableField.IsReadOnly
		{
			get { return false; }
		}

		#endregion

		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		public override string Name
		{
			get { return ((IValueInfo)Info).Name; }
		}

		/// <summary>
		/// Gets a <see cref="ElementValue">value</see> type that represents the field's current value, which includes its context (the collection member)
		/// and run-time state.
		/// </summary>
		public ElementValue Value
		{
			get
			{
				if (!IsConnectedToSession)
				{
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "decision field");
				}
				if (IsFromSDK && !IsIdle)
				{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
				}
				// Primitive and entity fields produce different ElementValue kinds; both read
				// lazily when the value is asked for.
				if (DataType != DataType.Entity)
				{
					return ElementValue.ForPrimitiveValue(() => 
					{ 
						try
						{
							return StateElement.GetValue(Context.Scope, Context.FrameId, Context.ValueStack); 
						}
						catch (Exception ex)
						{
							if (IsFromSDK)
							{
								// Only calls from SDK code are logged; the original exception is
								// rethrown unchanged.
								RuleSession.LogException(this, ex);
							}
							throw;
						}
					});
				}
				return ElementValue.ForEntityValue(() =>
				{
					try
					{
						var container = ((ContainerElement)StateElement).GetTypedValue(Context.Scope, Context.FrameId, Context.ValueStack);
						return container == null ? null : new Entity(container.ContainerId, container.ContainerInfo, Context);
					}
					catch (Exception ex)
					{
						if (IsFromSDK)
						{
							RuleSession.LogException(this, ex);
						}
						throw;
					}
				});
			}
			set
			{
				if (!IsConnectedToSession)
				{
					throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "decision field");
				}
				if (IsFromSDK && !IsIdle)
				{
					throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
				}
				if (DataType == DataType.Entity)
				{
					try
					{
						StateContainer cnt = null;

						if (value != null)
						{
							var valueAsEntity = value.GetValue(false) as Entity;
							if (valueAsEntity != null)
							{
								cnt = valueAsEntity.Container;
							}
							else
							{
								throw IntegrationExceptionFactory.SDKAssignedValueIsNotAnEntity();
							}
						}

						((ContainerElement)StateElement).SetTypedValue(cnt, Context.Scope, Context.FrameId, Context.ValueStack);
					}
					catch (Exception ex)
					{
						if (IsFromSDK)
						{
							RuleSession.LogException(this, ex);
						}
						throw;
					}
				}
				else
				{
					try
					{
						if (value == null)
						{
							// A null assignment on a primitive field is turned into an
							// ElementValue holding null, clearing the field.
							value = ElementValue.Create(null);
						}
						var valueToAssign = value.GetValue(false);
						StateElement.SetValue(valueToAssign, Context.Scope, Context.FrameId, Context.ValueStack);
					}
					catch (Exception ex)
					{
						if (IsFromSDK)
						{
							RuleSession.LogException(this, ex);
						}
						// Unlike the entity branch, primitive failures are wrapped as integration
						// exceptions.
						throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
					}
				}
			}
		}

		/// <summary>
		/// Gets the data type for the field.
		/// </summary>
		/// <returns>A <see cref="DataType "/>.</returns>
		public DataType DataType
		{
			get
			{
				return GetDef().DataType;
			}
		}

		/// <summary>
		/// Gets the name of the entity to which the field belongs (if applicable).
		/// Returns null if this rule data element is not an entity reference.
		/// </summary>
		public string DataTypeEntityName
		{
			get
			{
				if (!((IValueInfo)Info).DataType.IsEntity)
				{
					return null;
				}
				return ((IValueInfo)Info).DataType.Name;
			}
		}

		/// <summary>
		/// Returns the def for this rule element.
		/// </summary>
		/// <returns>DecisionFieldDef</returns>
		public DecisionFieldDef GetDef()
		{
			return (DecisionFieldDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(DefGuid);
		}

		/// <summary>
		/// Returns a collection of validations and messages that are directly targeted at this field.
		/// </summary>
		/// <returns>A collection of Validation objects.</returns>
		public Collection<Validation> GetValidations()
		{
			return
				new Collection<Validation>(
					RuleSession.GetValidations(true).Where(
						validation =>
						validation.TargetField.ContainerId == ContainerId &&
						validation.TargetField.InfoId == Info.InfoId
						)
					);
		}

		#region ISchemaElementContainer Members

		/// <summary>
		/// If this field contains an entity (is a child entity rule data element), this method returns an array of all child elements
		/// in this entity instance.
		/// </summary>
		public Collection<SchemaChildElement> GetSchemaElements()
		{
			if (((IValueInfo)Info).DataType.IsPrimitive)
			{
				throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoChildElements();
			}
			// Returns null rather than throwing when the entity field holds no entity.
			return ValueContainer != null ? Value.ToEntity().GetSchemaElements() : null;
		}

		/// <summary>
		/// If this field contains an entity (is a child entity rule data element), this method returns an array of all fields
		/// in this entity instance.
		/// </summary>
		public Collection<Field> Fields
		{
			get
			{
				if (DataType != DataType.Entity)
				{
					throw IntegrationExceptionFactory.SDKPrimitiveFieldsHaveNoChildFields();
				}
				return ValueContainer != null ? Value.ToEntity().Fields : null;
			}
		}

		/// <summary>
		/// If this field contains an entity (is a child entity rule data element), this method returns an array of all collections
		/// in this entity instance.
		/// </summary>
		public Collection<Collection> Collections
		{
			get { return ValueContainer != null ? Value.ToEntity().Collections : null; }
		}

		#endregion

		/// <summary>
		/// Tells whether the value of this field passes all validation rules assigned directly to this metadata field.
		/// </summary>
		/// <remarks>For instance, if the accompanying metadata definition contains a field "AgeDescription" with associated validation rule "AgeDescriptionNotEmpty," 
		/// calling this method will report whether the value of "AgeDescription" is "acceptable," i.e. valid, as defined by the rule "AgeDescriptionNotEmpty."</remarks>
		/// <returns>True if the value of this field is a member of the set defined by its validation rule; False otherwise.</returns>
		public bool IsValid
		{
			get
			{
				var fInfo = Info as IFieldInfo;
				if (fInfo == null)
				{
					return true;
				}
				// A true value in the paired "is invalid" field fails validation before any child
				// checks.
				if (fInfo.HasIsInvalidFieldInfo && Engine.ImplicitCasting.ImplicitCaster.Convert<bool>(StateElement.Container.GetElement(fInfo.IsInvalidFieldInfo).GetValue(Context.Scope, Context.FrameId, Context.ValueStack)))
				{
					return false;
				}
				// Only authored entities recurse into child validation; a null child counts as
				// valid.
				if (fInfo.DataType.IsContainer && ((IContainerInfo)fInfo.DataType).IsAuthoredEntity)
				{
					// run validations of each executable child element
					var childEntity = Value.ToEntity();
					if (childEntity != null)
					{
						return childEntity.IsValid;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Gets a string representation of this field instance.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Value.ToString();
		}
	}
}
