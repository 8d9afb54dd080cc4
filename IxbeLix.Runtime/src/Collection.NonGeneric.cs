using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a collection field in the runtime object model. Its members are built from the
	/// collection's state on each access.
	/// </summary>
	public abstract class Collection : SchemaChildElement, IEnumerable<CollectionMember>, ITestableCollection
	{
		internal Collection(Guid containerId, IInfo valueInfo, IElementContext context)
			: base(containerId, valueInfo, context)
		{
		}

		internal abstract DataType CollectionDataType { get; }

		/// <summary>
		/// Wraps the member container at the given one-based position.
		/// </summary>
		internal abstract CollectionMember MakeMember(StateContainer memberContainer, int oneBasedMemberIndex);

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		public abstract IEnumerator<CollectionMember> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// The state collection, resolved on each access from the current scope, frame and value
		/// stack.
		/// </summary>
		internal StateCollection CollectionContainer
		{
			get { return ((CollectionElement)StateElement).GetTypedValue(Context.Scope, Context.FrameId, Context.ValueStack); }
		}

		internal IContainerInfo MemberContainer
		{
			get { return (IContainerInfo)((ICollectionInfo)((IValueInfo)Info).DataType).MemberDataType; }
		}

		internal override Guid DefGuid
		{
			get { return ((IValueInfo)Info).SourceDefGuid; }
		}

		internal override string ContextPropertiesKey
		{
			get { return CollectionContainer.Id.ToString(); }
		}

		/// <summary>
		/// A collection has no named children; members are reached by index.
		/// </summary>
		internal override Element GetChildElement(string name)
		{
			return null;
		}

		/// <summary>
		/// Gets the name of the collection, as defined in the rule application.
		/// </summary>
		public override string Name
		{
			get { return ((IValueInfo)Info).Name; }
		}

		/// <summary>
		/// Gets the dev-time field def of the collection.
		/// </summary>
		public FieldDef GetDef()
		{
			return (FieldDef)Context.RuleAppInfo.GetRuleApplicationDef().LookupItemReturnNull(DefGuid);
		}

		/// <summary>
		/// Gets the bound value of the collection; null when the collection is not bound.
		/// </summary>
		public ElementValue Value
		{
			get
			{
				return ElementValue.ForBoundValue(() =>
				{
					if (!IsConnectedToSession)
						throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "collection");

					if (IsFromSDK && !IsIdle)
						throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();

					var boundValue = CollectionContainer.BoundValue;
					return boundValue == null ? null : boundValue.Value;
				});
			}
		}

		/// <summary>
		/// Gets the number of members currently in the collection.
		/// </summary>
		public int Count
		{
			get { return CollectionContainer.Count; }
		}

		/// <summary>
		/// Retrieves the member at the specified zero-based position.
		/// </summary>
		public CollectionMember this[int index]
		{
			get
			{
				if (index < 0)
					throw IntegrationExceptionFactory.SDKIndexMustBeGreaterThanOrEqualToZero();

				try
				{
					// The engine collection is one-based.
					return MakeMember(CollectionContainer.GetMember(index + 1), index + 1);
				}
				catch (Exception ex)
				{
					throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
				}
			}
		}

		/// <summary>
		/// Adds a new member, or appends the given entity when one is passed, and returns the new
		/// member.
		/// </summary>
		internal CollectionMember Add(Entity existingEntity)
		{
			if (IsFromSDK && !IsIdle)
				throw IntegrationExceptionFactory.SDKNewEntitiesCannotBeInitializedInlineDuringRuleExecution();

			var countAfterAdd = Count + 1;
			try
			{
				if (existingEntity == null)
				{
					Func<CollectionMember> makeTheMember = () =>
						MakeMember(CollectionContainer.Add(Context.Scope, Context.FrameId, Context.ValueStack), countAfterAdd);
					return IncludeSummaryStats
						? Context.SessionState.Statistics.CreateEntityTime.RecordDuration(makeTheMember, Context.SessionState.InfoLogStatistics.CreateEntityTime, false)
						: makeTheMember();
				}

				if (existingEntity.Container.SessionState == null)
					throw IntegrationExceptionFactory.StateContainerDisconnectedFromSession(existingEntity.Container.GetElementId());

				if (existingEntity.Container.SessionState != Context.SessionState)
					throw IntegrationExceptionFactory.StateCannotConsumeValueFromAnotherSession();

				// Count is read after Append, so it is the one-based index of the appended member.
				return MakeMember(CollectionContainer.Append(existingEntity.Container, Context.Scope, Context.FrameId, Context.ValueStack), Count);
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.PackageAsIntegrationException(ex);
			}
		}

		#region ITestableCollection Members

		void ITestableCollection.Remove(int index)
		{
			if (index < 0)
				throw IntegrationExceptionFactory.SDKIndexMustBeGreaterThanOrEqualToZero();

			try
			{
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
			return Add(null);
		}

		ITestableCollectionMember ITestableCollection.Add(Entity existingEntity)
		{
			return Add(existingEntity);
		}

		bool ITestableCollection.DisplayDuringTesting
		{
			get { return ((IFieldInfo)Info).DisplayDuringTesting; }
		}

		string ITestableCollection.MemberDataTypeName
		{
			get { return MemberContainer.Name; }
		}

		DataType ITestableCollection.CollectionDataType
		{
			get { return CollectionDataType; }
		}

		RuleRepositoryDefBase ITestableCollection.GetDef()
		{
			return GetDef();
		}

		#endregion
	}
}
