/*
 * Represents a container that is reached through a field and linked by three fields: a child
 * container field, a parent container field and an owner. Name resolution and instance-method
 * lookup first search the container's own names, then the child container, and then, unless told
 * to stay local, the parent container; the linking field is appended to every path found through
 * the child or the parent. GetResolvableNames and TryGetPathToAuthoredEntity stop early when the
 * shared checkList refuses this InfoId. Tracing passes the frame through unchanged.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.Exceptions;
using System.Collections;
using IxbeLix.Repository.Data;
namespace IxbeLix.Repository.Infos
{
	internal class ContextContainerInfo : ContainerInfo, IContextContainerInfo, ITraceEventInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		IFieldInfo IContextContainerInfo.ContextChildContainerFieldInfo
		{
			get { return this.ContextChildContainerFieldInfo; }
		}

		IFieldInfo IContextContainerInfo.ContextParentContainerFieldInfo
		{
			get { return this.ContextParentContainerFieldInfo; }
		}

		IFieldInfo IContextContainerInfo.ContextOwner
		{
			get { return this.ContextOwner; }
		}

		public FieldInfo ContextChildContainerFieldInfo { get; set; }

		public FieldInfo ContextParentContainerFieldInfo { get; set; }

		public FieldInfo ContextOwner { get; set; }

		/// <summary>
		/// Emits no event of its own; the single passthrough set hands the frame on to its
		/// children.
		/// </summary>
		IEnumerable<TraceEventFrameSet> ITraceEventInfo.GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			yield return TraceEventFrameSet.Passthrough(frame);
		}

		/// <summary>
		/// Yields, in order: local names matching matchingName; the child container's names,
		/// searched with localOnly true; and, when localOnly is false, the parent container's full
		/// search results followed by one path to the child container itself. Nothing is yielded
		/// when checkList.FailedToAdd reports this InfoId, and the same checkList is passed down
		/// into both the child and parent searches.
		/// </summary>
		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			if (checkList.FailedToAdd(this.InfoId)) { yield break; }
			var localList = this.GetResolvableLocalNames(matchingName);
			foreach (var path in localList) { yield return path; }

			if (this.ContextChildContainerFieldInfo != null && this.ContextChildContainerFieldInfo.DataType.IsContainer)
			{
				var childInfo = this.ContextChildContainerFieldInfo.DataType.ToContainerInfo();
				// The child is searched with localOnly set to true, whatever the caller passed.
				foreach(var childPath in childInfo.GetResolvableNames(checkList, true, matchingName))
				{
					childPath.AppendContext(this.ContextChildContainerFieldInfo);
					yield return childPath;
				}
			}
			if (!localOnly)
			{
				if (this.ContextParentContainerFieldInfo != null && this.ContextParentContainerFieldInfo.DataType.IsContainer)
				{
					var parentInfo = this.ContextParentContainerFieldInfo.DataType.ToContainerInfo();
					// The parent search always runs with localOnly false, so it may climb further
					// through the parent's own links.
					foreach(var parentPath in parentInfo.GetResolvableNames(checkList, false, matchingName))
					{
						parentPath.AppendContext(this.ContextParentContainerFieldInfo);
						yield return parentPath;
					}
				}

				if (this.ContextChildContainerFieldInfo != null && this.ContextChildContainerFieldInfo.DataType.IsContainer)
				{
					// A path that starts at the child container and reaches it through the child
					// field; it is yielded last and is not subject to checkList.
					var path = new ResolvableNamePath(this.ContextChildContainerFieldInfo.DataType.ToContainerInfo());
					path.AppendContext(this.ContextChildContainerFieldInfo);
					yield return path;
				}
			}
		}
		/// <summary>
		/// Finds a path only by going up through the parent container field, never through the
		/// child. On failure, path is null and the method returns false.
		/// </summary>
		public override bool TryGetPathToAuthoredEntity(InfoHashSet checkList, out ResolvableNamePath path)
		{
			if (checkList.FailedToAdd(this.InfoId)) { path = null; return false; }
			if (this.ContextParentContainerFieldInfo != null && this.ContextParentContainerFieldInfo.DataType.IsContainer
				&& this.ContextParentContainerFieldInfo.DataType.ToContainerInfo().TryGetPathToAuthoredEntity(checkList, out path))
			{
				// Appends ContextParentContainerFieldInfo, the field tested above.
				path.AppendContext(this.ContextParentContainerFieldInfo);
				return true;
			}
			path = null;
			return false;
		}
		/// <summary>
		/// Unlike GetResolvableNames, this method does not add its own InfoId to checkList. The
		/// child search gets the caller's localOnly, while the parent search always gets false.
		/// </summary>
		public IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodsContainers(InfoHashSet checkList, bool localOnly)
		{
			if (this.ContextChildContainerFieldInfo != null && this.ContextChildContainerFieldInfo.DataType.IsContainer)
			{
				var childInfo = this.ContextChildContainerFieldInfo.DataType.ToContainerInfo();
				foreach (var path in childInfo.GetResolvableInstanceMethodContainers(checkList, localOnly))
				{
					path.AppendContext(this.ContextChildContainerFieldInfo);
					yield return path;
				}
			}
			if (!localOnly && this.ContextParentContainerFieldInfo != null && this.ContextParentContainerFieldInfo.DataType.IsContainer)
			{
				var parentInfo = this.ContextParentContainerFieldInfo.DataType.ToContainerInfo();
				foreach (var path in parentInfo.GetResolvableInstanceMethodContainers(checkList, false))
				{
					path.AppendContext(this.ContextParentContainerFieldInfo);
					yield return path;
				}
			}
		}
		/// <summary>
		/// Builds an evaluation of the parent container field when that field holds a container;
		/// otherwise evalInfo is null and the method returns false.
		/// </summary>
		public override bool TryBuildEvalToLogicalParent(BuildEngine engine, out EvalInfo evalInfo)
		{
			if (ContextParentContainerFieldInfo != null && ContextParentContainerFieldInfo.DataType.IsContainer)
			{
				var parentInfo = this.ContextParentContainerFieldInfo.DataType.ToContainerInfo();
				evalInfo = engine.BuildEvalToValueInfo(this.ContextParentContainerFieldInfo);
				return true;
			}
			evalInfo = null;
			return false;
		}

		public override bool IsContextContainer
		{
			get
			{
				return true;
			}
		}
	}
}
