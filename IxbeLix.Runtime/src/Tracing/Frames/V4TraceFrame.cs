/*
 * Presents one recorded trace frame. Ids, timestamp, state ids and instrumentation type are fixed
 * at construction, while aspects, child frames, the parent frame and readable names are fetched on
 * demand through the navigator and the lazily created info resolver. Typed properties such as
 * Result, Value, MemberIndex and ArgumentIndex read named aspects.
 */
using System;
using System.Collections.Generic;

using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Runtime.Tracing.Readers;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Tracing.Frames
{
	internal sealed class V4TraceFrame : ITraceFrame
	{
		private readonly InstrumentationType _type;
		private readonly ITraceFrameNavigator _navigator;
		/// <summary>
		/// Lazy, so resolving names or source ids costs nothing until one of those properties is
		/// first read.
		/// </summary>
		private readonly Lazy<IInfoResolver> _infoResolver;
		/// <summary>
		/// Keyed by the InstrumentationType name, so renaming an enum member silently maps it to
		/// Unknown. DependentRuleSets deliberately shares ExecuteMethodAction.
		/// </summary>
		private static readonly Dictionary<string, TraceActivityType> _activityTypes
			= new Dictionary<string, TraceActivityType>
			{
				[InstrumentationType.Action.ToString()] = TraceActivityType.ExecuteAction,
				[InstrumentationType.FunctionExecution.ToString()] = TraceActivityType.EvaluateFunction,
				[InstrumentationType.ExternalInvokeMethod.ToString()] = TraceActivityType.ExecuteMethodAction,
				[InstrumentationType.Evaluate.ToString()] = TraceActivityType.EvaluateRule,
				[InstrumentationType.ExecutableElement.ToString()] = TraceActivityType.ProcessElement,
				[InstrumentationType.ModifyValue.ToString()] = TraceActivityType.ValueChanged,
				[InstrumentationType.ValueWrite.ToString()] = TraceActivityType.ValueSet,
				[InstrumentationType.TableDrivenOperation.ToString()] = TraceActivityType.DecisionTable,
				[InstrumentationType.OperationOverride.ToString()] = TraceActivityType.OperationOverride,
				[InstrumentationType.DependentRuleSets.ToString()] = TraceActivityType.ExecuteMethodAction,
				[InstrumentationType.Session.ToString()] = TraceActivityType.EngineRequest,
				[InstrumentationType.AgendaCycle.ToString()] = TraceActivityType.ProcessAgenda,
				[InstrumentationType.ExclusiveRuleCondition.ToString()] = TraceActivityType.ProcessElement,
				[InstrumentationType.FunctionArgument.ToString()] = TraceActivityType.EvaluateFunctionArgument,
				[InstrumentationType.ValueRead.ToString()] = TraceActivityType.GetValue,
				[InstrumentationType.CollectionMemberAdd.ToString()] = TraceActivityType.MemberAdded,
				[InstrumentationType.CollectionMemberRemove.ToString()] = TraceActivityType.MemberRemoved,
				[InstrumentationType.VertexException.ToString()] = TraceActivityType.Error
			};
		/// <summary>
		/// Filled on the first read of Aspects; if the navigator returns null, it is asked again on
		/// the next read.
		/// </summary>
		private ITraceAspectCollection _aspects;

		/// <summary>
		/// Takes the enum's string name, as FrameType produces it, and maps it through
		/// _activityTypes, falling back to Unknown for names with no entry.
		/// </summary>
		private static TraceActivityType GetActivityType(string frameType)
		{
			return _activityTypes.TryGetValue(frameType, out var result)
				? result
				: TraceActivityType.Unknown;
		}

		public V4TraceFrame(ITraceFrameNavigator navigator, Lazy<IInfoResolver> infoResolver, TimeSpan timestamp, long frameId, long parentFrameId, InstrumentationType type, Guid stateContainerId, int stateValueId)
		{
			_navigator = navigator;
			_infoResolver = infoResolver;
			StateContainerId = stateContainerId;
			StateValueId = stateValueId;

			Timestamp = timestamp;
			FrameId = frameId;
			ParentFrameId = parentFrameId;
			_type = type;
		}

		public TimeSpan Timestamp { get; }

		public long FrameId { get; }

		public long ParentFrameId { get; }

		public Guid SourceDefId => _infoResolver.Value.ResolveSourceDefId(StateValueId);

		public string FrameType => _type.ToString();

		/// <summary>
		/// Not cached: each read asks the navigator for a new collection.
		/// </summary>
		public ITraceFrameCollection ChildFrames => _navigator.GetChildFrames(this);

		public ITraceAspectCollection Aspects => _aspects ?? (_aspects = _navigator.GetAspects(this));

		public Guid StateContainerId { get; }

		public int StateValueId { get; }

		/// <summary>
		/// Guid.Empty here, and a value id of 0 below, mean no state is attached, so these return
		/// null without calling the resolver.
		/// </summary>
		public string StateContainerKey => StateContainerId == Guid.Empty
			? null
			: _infoResolver.Value.ResolveStateContainerName(StateContainerId);

		public string StateValueKey => StateValueId == 0
			? null
			: _infoResolver.Value.ResolveInfoName(StateValueId);

		public bool HasAspect(string name)
		{
			return Aspects.Contains(name);
		}

		public string Result => Aspects.GetAspectValue(nameof(Result));

		public string Value => Aspects.GetAspectValue(nameof(Value));

		/// <summary>
		/// Returns -1 when the aspect is missing or is not an integer; for example, a stored value
		/// of 3 gives 3 and abc gives -1.
		/// </summary>
		public int MemberIndex
		{
			get
			{
				if (!Aspects.TryGetAspectValue(nameof(MemberIndex), out var value))
					return -1;
				if (!int.TryParse(value, out var result))
					return -1;
				return result;
			}
		}

		public int ArgumentIndex
		{
			get
			{
				if (!Aspects.TryGetAspectValue(nameof(ArgumentIndex), out var value))
					return -1;
				if (!int.TryParse(value, out var result))
					return -1;
				return result;
			}
		}

		public TraceActivityType ActivityType => GetActivityType(FrameType);

		/// <summary>
		/// Result and Value use their own property names as aspect keys, but this reads the aspect
		/// named after InstrumentationPayloadNames.ExecutableName.
		/// </summary>
		public string Name => Aspects.GetAspectValue(InstrumentationPayloadNames.ExecutableName.ToString());

		public string GetAspectValue(string name)
		{
			return Aspects.GetAspectValue(name);
		}

		/// <summary>
		/// Looked up through the navigator by ParentFrameId on each call; what comes back for a
		/// root frame depends on the navigator.
		/// </summary>
		public ITraceFrame GetParentFrame()
		{
			return _navigator.GetFrame(ParentFrameId);
		}

		/// <summary>
		/// TraceDataType.Null is returned both when the Result aspect is missing and when it is
		/// null-typed.
		/// </summary>
		public TraceDataType ResultDataType
		{
			get
			{
				return Aspects.TryGetAspect(nameof(Result), out var aspect)
					? aspect.DataType
					: TraceDataType.Null;
			}
		}

		public TraceDataType ValueDataType
		{
			get
			{
				return Aspects.TryGetAspect(nameof(Value), out var aspect)
					? aspect.DataType
					: TraceDataType.Null;
			}
		}

		public override string ToString()
		{
			return $"{ActivityType}: {FrameId}";
		}
	}
}
