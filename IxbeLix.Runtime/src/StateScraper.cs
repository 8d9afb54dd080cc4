/*
 * Copies data between an external state object and an engine StateContainer tree, in either
 * direction: Scrape reads the object into containers, while Writeback writes containers into the
 * object. Both wrap plain objects through BoundStateSettings.GetBoundValue and walk authored
 * fields and collections recursively, skipping temp fields; scraping also skips calculated fields.
 * Identity maps give each source object or container exactly one counterpart, so shared references
 * stay shared and cycles end. Each instance serves a single Scrape or Writeback call, because both
 * set _readContainers and throw if it is already set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
	internal class StateScraper
	{
		#region Declarations

		private readonly StateContainer _container;
		private readonly DependencyScope _scope;
		private readonly long _frameId;
		private readonly IValueStack _stack;
		private readonly BoundStateSettings _stateSettings;

		/// <summary>
		/// Maps each source object already scraped to the container created for it; it also marks
		/// the instance as used.
		/// </summary>
		private Dictionary<object, StateContainer> _readContainers;

		/// <summary>
		/// Maps each engine container already written back to its target object, so a shared or
		/// cyclic container graph yields one target object per container and the walk ends.
		/// </summary>
		private Dictionary<StateContainer, object> _writtenContainers;

		#endregion Declarations

		#region CTOR

		public StateScraper(StateContainer container, DependencyScope scope, long frameId, IValueStack stack)
		{
			_container = container;
			_scope = scope;
			_frameId = frameId;
			_stack = stack;
			_stateSettings = scope.Engine.BoundStateSettings;
		}

		#endregion CTOR

		#region Methods

		public void Scrape(object state)
		{
			if (_readContainers != null)
			{
				throw IntegrationExceptionFactory.SDKStateScraperValuesAlreadyCopiedToContainer();
			}
			_readContainers = new Dictionary<object, StateContainer>();
			var boundValue = _stateSettings.GetBoundValue(state, _container.ContainerInfo);
			WalkContainerForScrape(boundValue, _container);
		}

		public void Writeback(object state)
		{
			if (_readContainers != null)
			{
				throw IntegrationExceptionFactory.SDKStateScraperValuesAlreadyExtractedFromContainer();
			}
			_readContainers = new Dictionary<object, StateContainer>();
			// The root container is mapped to the given state up front, so a nested field that
			// points back to the root gets the original state object, not a new one.
			_writtenContainers = new Dictionary<StateContainer, object> { { _container, state } };
			var boundValue = _stateSettings.GetBoundValue(state, _container.ContainerInfo);
			WalkContainerForWriteback(_container, boundValue);
		}

		private void WalkContainerForWriteback(StateContainer source, IBoundValue target)
		{
			foreach (var fld in source.ContainerInfo.AuthoredFields.Where(fld => !fld.IsMarkedAsTempField))
			{
				// Container fields recurse through WritebackContainer; all other field values are
				// assigned by name.
				var sourceValue = source.GetElement(fld).GetValue(_scope, _frameId, _stack);
				if (fld.DataType.IsContainer)
				{
					WritebackContainer(target, fld, sourceValue);
				}
				else
				{
					target.SetValue(fld.Name, sourceValue, _scope.Engine);
				}
			}

			foreach (var coll in source.ContainerInfo.AuthoredCollections.Where(coll => !coll.IsMarkedAsTempField))
			{
				var sourceValue = source.GetElement(coll).GetValue(_scope, _frameId, _stack);
				WritebackCollection(target, coll, sourceValue);
			}
		}

		private void WritebackContainer(IBoundValue target, IValueInfo fieldInfo, object sourceValue)
		{
			if (sourceValue != null)
			{
				object written;
				// A container already written is assigned as its existing target object, not
				// copied again.
				if (_writtenContainers.TryGetValue((StateContainer)sourceValue, out written))
				{
					target.SetValue(fieldInfo.Name, written, _scope.Engine);
					return;
				}
				// An object already on the target is reused, and a default one is created only
				// when the field is null.
				var boundValue = target.GetValue(fieldInfo.Name, _scope.Engine);
				if (boundValue == null)
				{
					boundValue = target.GetDefaultValueForField((IFieldInfo)fieldInfo);
					target.SetValue(fieldInfo.Name, boundValue, _scope.Engine);
				}
				// Recorded before recursing: when A.Child is B and B.Parent is A, writing B.Parent
				// finds A in the map and stops.
				_writtenContainers[(StateContainer)sourceValue] = boundValue;
				boundValue = _stateSettings.GetBoundValue(boundValue, ((StateContainer)sourceValue).ContainerInfo);
				WalkContainerForWriteback((StateContainer)sourceValue, (IBoundValue)boundValue);
			}
			else
			{
				target.SetValue(fieldInfo.Name, null, _scope.Engine);
			}
		}

		private void WritebackCollection(IBoundValue target, IValueInfo fieldInfo, object sourceValue)
		{
			var sourceCollection = (StateCollection)sourceValue;

			var boundValue = target.GetValue(fieldInfo.Name, _scope.Engine);

			if (boundValue == null)
			{
				boundValue = target.GetDefaultValueForField((IFieldInfo)fieldInfo);
				target.SetValue(fieldInfo.Name, boundValue, _scope.Engine);
			}

			target = _stateSettings.GetBoundValue(boundValue, fieldInfo.DataType);
			// Clearing first leaves the target collection holding exactly the source members, in
			// source order.
			target.ClearCollectionMembers();

			foreach (var member in sourceCollection.GetMembers().Select(memberContainer => memberContainer.MemberValue))
			{
				object written;
				// A member that appears more than once, or was already written elsewhere, is added
				// as the same target object.
				if (_writtenContainers.TryGetValue(member, out written))
				{
					target.AddCollectionMember(written);
					continue;
				}
				var memberContainerTarget = target.GetDefaultValueForMember(member.ContainerInfo);
				var boundMember = _stateSettings.GetBoundValue(memberContainerTarget, member.ContainerInfo);
				_writtenContainers[member] = memberContainerTarget;
				target.AddCollectionMember(memberContainerTarget);
				WalkContainerForWriteback(member, boundMember);
			}
		}

		private void WalkContainerForScrape(IBoundValue source, StateContainer target)
		{
			// A null scalar source value is not written, so the container keeps its current value;
			// a null container value is written as null through ScrapeContainer.
			foreach (var fldInfo in target.ContainerInfo.AuthoredFields.Where(fld => !fld.IsMarkedAsTempField && !fld.IsCalculatedField).Cast<IFieldInfo>())
			{
				var sourceValue = source.GetValue(fldInfo.Name, _scope.Engine);
				if (fldInfo.DataType.IsContainer)
					ScrapeContainer(target, fldInfo, sourceValue);
				else if (sourceValue != null)
					target.GetElement(fldInfo).SetValue(sourceValue, _scope, _frameId, _stack);
			}

			foreach (var collectionInfo in target.ContainerInfo.AuthoredCollections.Where(fld => !fld.IsMarkedAsTempField).Cast<IFieldInfo>())
				ScrapeCollection(source, target, collectionInfo);
		}

		private void ScrapeCollection(IBoundValue source, StateContainer target, IFieldInfo fieldInfo)
		{
			var sourceValue = source.GetValue(fieldInfo.Name, _scope.Engine);

			// A null source collection leaves the target collection untouched; otherwise members
			// are appended without clearing it first.
			if (sourceValue != null)
			{
				source = _stateSettings.GetBoundValue(sourceValue, fieldInfo.DataType);

				var targetCollection = target.GetElement(fieldInfo).GetValue(_scope, _frameId, _stack);

				var member = ((ICollectionInfo)fieldInfo.DataType).MemberDataType;
				foreach (var sourceMember in source.GetCollectionMembers())
				{
					ResolveTargetContainerValue(sourceMember, (IContainerInfo)member, child => ((StateCollection)targetCollection).Append(child, _scope, _frameId, _stack), target.CreateByScopeId);
				}
			}
		}

		private void ScrapeContainer(StateContainer target, IFieldInfo fieldInfo, object sourceValue)
		{
			if (sourceValue == null)
			{
				target.GetElement(fieldInfo).SetValue(null, _scope, _frameId, _stack);
			}
			else
			{
				ResolveTargetContainerValue(sourceValue, (IContainerInfo)fieldInfo.DataType, targetContainer => target.GetElement(fieldInfo).SetValue(targetContainer, _scope, _frameId, _stack), target.CreateByScopeId);
			}
		}

		/// <summary>
		/// Resolves one source object to a container and hands it to the callback: null is passed
		/// on as null, an object already seen reuses its container, and anything else gets a new
		/// container created under the parent's CreateByScopeId.
		/// </summary>
		private void ResolveTargetContainerValue(object sourceValue, IContainerInfo containerInfo, Action<StateContainer> attachTargetToParent, Guid createdByScopeId)
		{
			if (sourceValue == null)
			{
				attachTargetToParent(null);
				return;
			}

			StateContainer targetState;
			if (_readContainers.TryGetValue(sourceValue, out targetState))
			{
				//container was already seen, just attach to parent
				attachTargetToParent(targetState);
				return;
			}

			//container was not already analyzed. Let's scrape it.
			targetState = _scope.Engine.SessionState.CreateContainer(containerInfo, _scope, _frameId, EntityOrigin.RootSDK, null, null, true, true, createdByScopeId);
			// Recording and attaching happen before the walk, so a child that refers back to this
			// object reuses this container and the recursion ends.
			_readContainers[sourceValue] = targetState;

			//attach new container to its parent before walking children
			attachTargetToParent(targetState);
			sourceValue = _stateSettings.GetBoundValue(sourceValue, containerInfo);
			WalkContainerForScrape((IBoundValue)sourceValue, targetState);
		}

		#endregion Methods
	}
}
