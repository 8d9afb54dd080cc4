/*
 * Records engine instrumentation events raised while idle as objects that can be replayed later
 * onto a RuleEngine. Each subclass captures the arguments of one event when it is constructed, and
 * its Replay passes them with its FrameId to the matching Instrument_Idle_ method on the engine.
 * Before replay, RemapframeIds can rewrite the stored frame ids through a FrameIdMapper. The
 * mapper draws fresh ids from the engine's trace consumer and reuses them when the same old id
 * appears again.
 */
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	#region IdleMessage
	internal abstract class IdleMessage
	{
		/// <summary>
		/// Subclasses forward their captured arguments and FrameId to the engine and return
		/// nothing.
		/// </summary>
		public abstract void Replay(RuleEngine engine);

		public long FrameId { get; set; }

		public long? InnerframeId { get; set; }

		/// <summary>
		/// Both ids go through the same mapper, so a FrameId and an InnerframeId that share an old
		/// value get the same new value. A null InnerframeId stays null.
		/// </summary>
		internal void RemapframeIds(FrameIdMapper map, SessionState sessionState)
		{
			FrameId = map.GetMappedframeId(FrameId);
			InnerframeId = map.GetMappedframeId(InnerframeId);
		}
	} 
	#endregion

	#region IdleMessage_ValueWrite
	internal class IdleMessage_ValueWrite : IdleMessage
	{
		public IdleMessage_ValueWrite(IStateElement source, object value, bool valueChanged, long frameId)
		{
			_source = source;
			_value = value;
			_valueChanged = valueChanged;
			FrameId = frameId;
		}

		public override void Replay(RuleEngine engine)
		{
			engine.Instrument_Idle_ValueWrite(_source, _value, _valueChanged, FrameId);
		}

		public IStateElement _source;
		public object _value;
		public bool _valueChanged;
	}
	#endregion

	#region IdleMessage_TextFeedback
	internal class IdleMessage_TextFeedback : IdleMessage
	{
		public IdleMessage_TextFeedback(string message, long frameId)
		{
			_message = message;
			FrameId = frameId;
		}

		public override void Replay(RuleEngine engine)
		{
			engine.Instrument_Idle_TextFeedback(_message, FrameId);
		}

		public string _message;
	}
	#endregion

	#region IdleMessage_ContainerRemoved
	internal class IdleMessage_ContainerRemoved : IdleMessage
	{
		public IdleMessage_ContainerRemoved(StateContainer container, long frameId)
		{
			_container = container;
			FrameId = frameId;
		}

		public override void Replay(RuleEngine engine)
		{
			engine.Instrument_Idle_ContainerRemoved(_container, FrameId);
		}

		public StateContainer _container;
	}
	#endregion

	#region IdleMessage_MemberAdded
	internal class IdleMessage_MemberAdded : IdleMessage
	{
		public IdleMessage_MemberAdded(StateCollection collection, StateContainer newMember, int index, long frameId)
		{
			_collection = collection;
			_newMember = newMember;
			_index = index;
			FrameId = frameId;
		}

		public override void Replay(RuleEngine engine)
		{
			// The index passed is the one captured at construction; it is not recomputed against
			// the collection's current contents.
			engine.Instrument_Idle_CollectionMemberAdded(_collection, _newMember, _index, FrameId);
		}

		public StateCollection _collection;
		public StateContainer _newMember;
		public int _index;
	} 
	#endregion

	#region FrameIdMapper
	/// <summary>
	/// Assigns new frame ids lazily and remembers each assignment. As a result, one mapper instance
	/// keeps the old-to-new mapping consistent across every message it remaps.
	/// </summary>
	internal class FrameIdMapper
	{
		public FrameIdMapper(RuleEngine engine)
		{
			_engine = engine;
		}

		public long GetMappedframeId(long oldId)
		{
			long val;

			// The first time an old id such as 7 is seen, the next id is drawn from the trace
			// consumer and stored. Later lookups of 7 return the stored value without drawing
			// another id. With NullExecutionTraceConsumer, every new id is -1.
			if (!_map.TryGetValue(oldId, out val))
			{
				val = _engine.TraceConsumer.GetNextFrameId();
				_map.Add(oldId, val);
			}

			return val;
		}

		public long? GetMappedframeId(long? oldId)
		{
			// An absent id passes through as null without using up a new frame id.
			if (!oldId.HasValue)
				return null;

			return GetMappedframeId(oldId.Value);
		}

		private readonly RuleEngine _engine;
		private readonly System.Collections.Generic.Dictionary<long, long> _map = new System.Collections.Generic.Dictionary<long, long>();

	}
	#endregion
}
