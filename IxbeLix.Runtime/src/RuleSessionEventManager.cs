/*
 * Lets callers subscribe to the change and completion events of one rule session. Adding a handler
 * to any of the six change events puts it in a list for that message kind. It also turns on the
 * log options that make the engine write those messages and raises a listener count. After a run,
 * OnExecutionComplete walks the log once, sends each message to the matching list, and then raises
 * RuleExecutionComplete. Every handler goes through ThreadManager.MarshalDelegate with the session
 * as sender. Each add and remove first runs the session's AssertSessionNotDisposedAndIdle check.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Authoring.Threading;

namespace IxbeLix.Runtime
{
	public sealed class RuleSessionEventManager
	{
		/// <summary>
		/// Backing multicast field for RuleExecutionComplete; it stays null until a handler is
		/// added.
		/// </summary>
		private event EventHandler<RuleExecutionCompleteEventArgs> _ruleExecutionComplete;
		/// <summary>
		/// Each list is created on the first add, so null means no handler was ever added;
		/// FireEvent treats null as no listeners.
		/// </summary>
		private List<EventHandler<MessageEventArgs<ValueChangeLogMessage>>> _stateValueChangeListeners;
		private List<EventHandler<MessageEventArgs<ValueChangeLogMessage>>> _ruleValueChangeListeners;
		private List<EventHandler<MessageEventArgs<ValidationChangeLogMessage>>> _validationChangeListeners;
		private List<EventHandler<MessageEventArgs<NotificationChangeLogMessage>>> _notificationChangeListeners;
		private List<EventHandler<MessageEventArgs<ActivationChangeLogMessage>>> _activationChangeListeners;
		private List<EventHandler<MessageEventArgs<CollectionChangeLogMessage>>> _collectionChangeListeners;

		private RuleSession _session;
		/// <summary>
		/// Number of change-event handlers registered across the six lists. While it is zero,
		/// OnExecutionComplete skips the walk over the log.
		/// </summary>
		private int _logListenerCount;

		/// <summary>
		/// One args object is built per message and shared by every listener of that kind.
		/// </summary>
		private void FireEvent<TMessage>(IEnumerable<EventHandler<MessageEventArgs<TMessage>>> listeners, TMessage message)
			where TMessage : LogMessage
		{
			if (listeners == null) return;
			var args = new MessageEventArgs<TMessage>(message);
			foreach (var l in listeners)
			{
				ThreadManager.MarshalDelegate(l, _session, args);
			}
		}

		internal RuleSessionEventManager(RuleSession session)
		{
			_session = session;
		}

		/// <summary>
		/// Drops all handlers and the session reference; the LogOptions flags that subscriptions
		/// turned on stay set in the settings.
		/// </summary>
		internal void Dispose()
		{
			_session = null;
			_logListenerCount = 0;
			_stateValueChangeListeners = null;
			_ruleValueChangeListeners = null;
			_validationChangeListeners = null;
			_notificationChangeListeners = null;
			_activationChangeListeners = null;
			_collectionChangeListeners = null;
			_ruleExecutionComplete = null;
		}

		internal void OnExecutionComplete(RuleExecutionLog log)
		{
			// Only messages already in the log are reported; subscribing turns on StateChanges
			// logging (and RuleValues for rule values) so they get written.
			if (_logListenerCount > 0)
			{
				// Messages are dispatched in log order, each to at most one list. For example, a
				// log holding a state value change and then a validation change fires
				// StateValueChanged first, then ValidationChanged. A value change whose ValueType
				// is Rule goes to RuleValueChanged instead.
				foreach (var message in log.GetAllMessages())
				{
					if (message is ValueChangeLogMessage valueMessage)
					{
						FireEvent(valueMessage.ValueType == ValueChangeType.Rule
							? _ruleValueChangeListeners
							: _stateValueChangeListeners, valueMessage);
					}
					else if (message is ValidationChangeLogMessage)
					{
						FireEvent(_validationChangeListeners, (ValidationChangeLogMessage) message);
					}
					else if (message is NotificationChangeLogMessage)
					{
						FireEvent(_notificationChangeListeners, (NotificationChangeLogMessage) message);
					}
					else if (message is ActivationChangeLogMessage)
					{
						FireEvent(_activationChangeListeners, (ActivationChangeLogMessage) message);
					}
					else if (message is CollectionChangeLogMessage)
					{
						FireEvent(_collectionChangeListeners, (CollectionChangeLogMessage) message);
					}
				}
			}

			// The handler is copied to a local before the null check, so the delegate that was
			// checked is the one invoked. The completion event fires even with no change
			// listeners, and only after all change events.
			var eventHandler = _ruleExecutionComplete;
			if (eventHandler != null)
			{
				ThreadManager.MarshalDelegate(eventHandler, _session, new RuleExecutionCompleteEventArgs(_session));
			}
		}

		/// <summary>
		/// Explicit accessors make the session check run on every subscribe and unsubscribe.
		/// </summary>
		public event EventHandler<RuleExecutionCompleteEventArgs> RuleExecutionComplete
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				_ruleExecutionComplete += value;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				_ruleExecutionComplete -= value;
			}
		}

		public event EventHandler<MessageEventArgs<ValueChangeLogMessage>> StateValueChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_stateValueChangeListeners == null) _stateValueChangeListeners = new List<EventHandler<MessageEventArgs<ValueChangeLogMessage>>>();
				_stateValueChangeListeners.Add(value);
				// Flags are only ever ORed in. Removing the last listener does not clear them, so
				// the logging stays on.
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges;
				// Adding the same handler twice stores and counts it twice, so it is called twice
				// per message. Each remove takes out one copy.
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				// The count drops only when Remove finds the handler, so removing an unknown
				// handler never lowers it.
				if (_stateValueChangeListeners != null && _stateValueChangeListeners.Remove(value)) _logListenerCount--;
			}
		}

		public event EventHandler<MessageEventArgs<ValueChangeLogMessage>> RuleValueChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_ruleValueChangeListeners == null) _ruleValueChangeListeners = new List<EventHandler<MessageEventArgs<ValueChangeLogMessage>>>();
				_ruleValueChangeListeners.Add(value);
				// Rule value messages need RuleValues on top of StateChanges, so both flags are
				// set.
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges | EngineLogOptions.RuleValues;
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_ruleValueChangeListeners != null && _ruleValueChangeListeners.Remove(value)) _logListenerCount--;
			}
		}

		public event EventHandler<MessageEventArgs<ValidationChangeLogMessage>> ValidationChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_validationChangeListeners == null) _validationChangeListeners = new List<EventHandler<MessageEventArgs<ValidationChangeLogMessage>>>();
				_validationChangeListeners.Add(value);
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges;
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_validationChangeListeners != null && _validationChangeListeners.Remove(value)) _logListenerCount--;
			}
		}

		public event EventHandler<MessageEventArgs<NotificationChangeLogMessage>> NotificationChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_notificationChangeListeners == null) _notificationChangeListeners = new List<EventHandler<MessageEventArgs<NotificationChangeLogMessage>>>();
				_notificationChangeListeners.Add(value);
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges;
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_notificationChangeListeners != null && _notificationChangeListeners.Remove(value)) _logListenerCount--;
			}
		}

		public event EventHandler<MessageEventArgs<ActivationChangeLogMessage>> ActivationChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_activationChangeListeners == null) _activationChangeListeners = new List<EventHandler<MessageEventArgs<ActivationChangeLogMessage>>>();
				_activationChangeListeners.Add(value);
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges;
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_activationChangeListeners != null && _activationChangeListeners.Remove(value)) _logListenerCount--;
			}
		}

		public event EventHandler<MessageEventArgs<CollectionChangeLogMessage>> CollectionChanged
		{
			add
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_collectionChangeListeners == null) _collectionChangeListeners = new List<EventHandler<MessageEventArgs<CollectionChangeLogMessage>>>();
				_collectionChangeListeners.Add(value);
				_session.Settings.LogOptions |= EngineLogOptions.StateChanges;
				_logListenerCount++;
			}
			remove
			{
				_session.AssertSessionNotDisposedAndIdle(false);
				if (_collectionChangeListeners != null && _collectionChangeListeners.Remove(value)) _logListenerCount--;
			}
		}
	}

	/// <summary>
	/// Carries one log message to a change-event handler; only the constructor can set Message.
	/// </summary>
	public sealed class MessageEventArgs<TMessage> : EventArgs
		where TMessage : LogMessage
	{
		internal MessageEventArgs(TMessage message)
		{
			Message = message;
		}

		public TMessage Message { get; private set; }
	}

	public sealed class RuleExecutionCompleteEventArgs : EventArgs
	{
		internal RuleExecutionCompleteEventArgs(RuleSession ruleSession)
		{
			RuleSession = ruleSession;
		}

		public RuleSession RuleSession { get; }

		/// <summary>
		/// Read from the session at access time rather than captured when the args were built, so a
		/// later run changes what a handler sees if it reads this afterwards.
		/// </summary>
		public RuleExecutionLog Log => RuleSession.LastRuleExecutionLog;

		public bool HasErrors => Log.HasErrors;
	}
}
