/*
 * Tracks the notifications raised by rule actions, keyed by action element. A single-fire action
 * keeps one reusable Notification, while a multi-fire action appends a new one on each fire. Each
 * reported change is passed to the engine as a Copy through Instrument_NotificationChanged. Within
 * a cycle, PrepareForNextExecute drops entries that are both marked and inactive, then sets
 * removal marks. Fires during execution clear single-fire marks. RemoveMarkedNotifications then
 * deactivates whatever is still marked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
    internal class NotificationState
    {
        /// <summary>
        /// Holds one notification per action, reused and updated on every fire.
        /// </summary>
        private readonly Dictionary<IStateElement, Notification> _singleFire;
        /// <summary>
        /// Holds each action's notifications in fire order, with Ordinal set to the 1-based
        /// position at creation.
        /// </summary>
        private readonly Dictionary<IStateElement, List<Notification>> _multiFire;

        public NotificationState()
        {
            _singleFire = new Dictionary<IStateElement, Notification>();
            _multiFire = new Dictionary<IStateElement, List<Notification>>();
        }

        /// <summary>
        /// A repeat fire of an action that is already active only clears its removal mark and
        /// replaces its message and values, and no change is reported. An inactive one is
        /// reactivated and reported.
        /// </summary>
        public void AddSingleFireNotification(IStateElement actionReference, string name,
            NotificationType type, string message, IStateElement associatedField,
            IDictionary<string, object> valuePairs, bool isAutoRetractable, RuleEngine engine, long frameId)
        {
            Notification notification;
            // On the first fire, an active notification stamped with the engine timer is created,
            // reported and stored.
            if(!_singleFire.TryGetValue(actionReference, out notification))
            {
                notification = new Notification(engine.Timer.UtcNow)
                               	{
                               		ElementId = actionReference.GetElementId(),
                               		Name = name,
                               		IsAutoRetractable = isAutoRetractable,
                               		Type = type,
                               		Message = message,
                               		AssociatedField = associatedField != null ? associatedField.GetElementId() : null,
                               		IsActive = true
                               	};
				notification.SetValuePairs(valuePairs);
                engine.Instrument_NotificationChanged(notification.Copy(), frameId);
                _singleFire.Add(actionReference, notification);
            }
            else if(!notification.IsActive)
            {
                notification.IsActive = true;
                notification.Message = message;
                notification.SetValuePairs(valuePairs);
                engine.Instrument_NotificationChanged(notification.Copy(), frameId);
            }
            // Runs on every path, so new, reactivated and already-active notifications all end
            // unmarked with the latest message and values. This is what stops a refired
            // notification from being deactivated by RemoveMarkedNotifications.
            notification.IsMarkedForRemoval = false;
            notification.Message = message;
            notification.SetValuePairs(valuePairs);
        }


        /// <summary>
        /// Purging runs before marking, so entries that were marked and deactivated in the previous
        /// cycle are dropped before this cycle's marks are set.
        /// </summary>
        public void PrepareForNextExecute()
        {
            PurgeInActiveNotifications();
            MarkAutoRetractableNotificationsForRemoval();
        }

        private void PurgeInActiveNotifications()
        {
            // Snapshotted with ToArray, because removing from a dictionary while enumerating it
            // throws InvalidOperationException.
            foreach (var singleFireByRef in _singleFire.Where(p => p.Value.IsMarkedForRemoval).ToArray())
            {
                if (!singleFireByRef.Value.IsActive)
                {
                    _singleFire.Remove(singleFireByRef.Key);
                }
            }

            foreach (var multiFireByRef in _multiFire)
            {
                // Snapshotted for the same reason. An action whose list becomes empty keeps its
                // key.
                foreach (var item in multiFireByRef.Value.Where(item => item.IsMarkedForRemoval).ToArray())
                {
                    if (!item.IsActive)
                    {
                        multiFireByRef.Value.Remove(item);
                    }
                }
            }

        }

        private void MarkAutoRetractableNotificationsForRemoval()
        {
            // Selects notifications whose IsAutoRetractable is false. GetNotifications returns the
            // stored objects, so setting the flag here changes the entries themselves.
            foreach (var notification in GetNotifications().Where(note => !note.IsAutoRetractable))
            {
                notification.IsMarkedForRemoval = true;
            }
        }
        public void RemoveMarkedNotifications(RuleEngine engine, long frameId)
        {
            foreach (var item in _singleFire.Where(p => p.Value.IsMarkedForRemoval))
            {                
                // Only active entries are deactivated and reported, so a notification that is
                // already inactive is not reported again.
                if (item.Value.IsActive)
                {
                    item.Value.IsActive = false;
                    engine.Instrument_NotificationChanged(item.Value.Copy(), frameId);
                }
                    
            }

            foreach (var notificationByRef in _multiFire)
            {
                // Marked multi-fire items are deactivated without a report.
                foreach (var item in notificationByRef.Value.Where(item => item.IsMarkedForRemoval))
                {
                    item.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Only sets the mark. Deactivation and its report wait for RemoveMarkedNotifications, and
        /// a refire before then clears the mark. An unknown action is ignored.
        /// </summary>
        public void MarkSingleFireNotificationForRemoval(IStateElement actionReference)
        {
            Notification notification;
            if(_singleFire.TryGetValue(actionReference, out notification))
            {
                notification.IsMarkedForRemoval = true;
            }
        }

        /// <summary>
        /// Deactivates at once and always reports, even if the notification is already inactive. An
        /// unknown action is ignored.
        /// </summary>
        public void RetractSingleFireNotification(IStateElement actionReference, RuleEngine engine, long frameId)
        {
            Notification notification;
            if(_singleFire.TryGetValue(actionReference, out notification))
            {
                notification.IsActive = false;
                engine.Instrument_NotificationChanged(notification.Copy(), frameId);
            }
        }


        public void AddMultiFireNotification(IStateElement actionReference, string name,
            NotificationType type, string message, IStateElement associatedField,
            IDictionary<string, object> valuePairs, RuleEngine engine, long frameId)
        {
            List<Notification> notifications;
            // The list is created on the first fire for an action.
            if(!_multiFire.TryGetValue(actionReference, out notifications))
            {
                notifications = new List<Notification>();
                _multiFire.Add(actionReference, notifications);
            }

            // Ordinal is taken from the list size before the add, so the third fire for an action
            // gets Ordinal 3 when nothing has been purged.
            var notification = new Notification(engine.Timer.UtcNow)
                               	{
                               		ElementId = actionReference.GetElementId(),
                               		Name = name,
                               		Type = type,
                               		Message = message,
                               		IsActive = true,
                               		IsMarkedForRemoval = false,
                               		AssociatedField = associatedField != null ? associatedField.GetElementId() : null,
                               		Ordinal = notifications.Count + 1,
                               	};

            notification.SetValuePairs(valuePairs);
            notifications.Add(notification);
            engine.Instrument_NotificationChanged(notification.Copy(), frameId);
        }

        public int Count
        {
            // Adds the count of single-fire entries to the count of multi-fire action keys, not to
            // the number of individual multi-fire notifications.
            get { return _singleFire.Count + _multiFire.Count; }
        }

        public IEnumerable<Notification> GetNotifications()
        {
            // Union drops duplicates by Notification equality, and the result is ordered by
            // creation timestamp.
            return _singleFire.Values.Union(_multiFire.SelectMany(pair => pair.Value)).OrderBy(item => item.Timestamp);
        }
    }
}
