/*
 * Rule engine variant that records value writes, collection member additions, container removals
 * and text feedback as idle messages. Each callback appends a message only while the lap is above
 * zero and no ignore request is open; GetMessages drains the list, and StartIgnoreMessages and
 * StopIgnoreMessages must be called in pairs to pause and resume recording.
 */
using System.Threading;
using System.Collections.Generic;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine
{
	internal sealed class RuleEngine_Idle : RuleEngine
	{
		private readonly List<IdleMessage> _messages;
		/// <summary>
		/// Counts open ignore requests, so nesting works: two Start calls need two Stop calls
		/// before recording resumes.
		/// </summary>
		private long _ignoreCount;

		private bool ShouldCreateMessages 
		{
			// Lap 0 never records; on lap 1 after one Start and no Stop, the count is 1, so
			// nothing is recorded.
			get { return (ExecutionLap > 0 && Interlocked.Read(ref _ignoreCount) == 0); }
		}

		public RuleEngine_Idle(RuleEngineArguments args)
		: base ( args, false  /* --> shouldRequestInstrumentation */, CancellationToken.None)
		{
			// Seeded with the pending messages passed in, so the next GetMessages returns them
			// together with any new ones.
			_messages = new List<IdleMessage>(args.IdleMessages);
			this.ExecutionLap = args.ExecutionLap;
		}

		#region Instrumentation callbacks

		public override void Instrument_ValueWrite(IStateElement source, object value, bool valueChanged, long frameId)
		{
			if (ShouldCreateMessages)
			{
				_messages.Add(new IdleMessage_ValueWrite(source, value, valueChanged, frameId));
			}
		}

		public override void Instrument_CollectionMemberAdded(StateCollection collection, StateContainer memberContainer, int memberIndex, long frameId)
		{
			if (ShouldCreateMessages)
			{
				_messages.Add(new IdleMessage_MemberAdded(collection, memberContainer, memberIndex, frameId));
			}
		}

		public override void Instrument_ContainerRemoved(StateContainer container, long frameId)
		{
			if (ShouldCreateMessages)
			{
				_messages.Add(new IdleMessage_ContainerRemoved(container, frameId));
			}
		}

		public override void Instrument_TextFeedback(string message, long frameId)
		{
			if (ShouldCreateMessages)
			{
				_messages.Add(new IdleMessage_TextFeedback(message, frameId));
			}
		}
		#endregion

		#region Idle controls

		public IdleMessage[] GetMessages()
		{
			// The list is copied and then cleared, so each message is returned by only one
			// GetMessages call.
			var messages = _messages.ToArray();

			_messages.Clear();

			return messages;
		}

		public void StartIgnoreMessages()
		{
			Interlocked.Increment(ref _ignoreCount);
		}

		public void StopIgnoreMessages()
		{
			Interlocked.Decrement(ref _ignoreCount);
		}
		#endregion
	}
}
