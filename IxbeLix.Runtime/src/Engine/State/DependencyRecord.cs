/*
 * Pairs a publishing state element with a subscribing one and exposes, for each side, its
 * container id, info id and an element id looked up through its container.
 */
using System;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class DependencyRecord
    {
        public DependencyRecord(IStateElement publisher, IStateElement subscriber)
        {
            Publisher = publisher;
            Subscriber = subscriber;
        }

        public IStateElement Publisher { get; private set; }
        public IStateElement Subscriber { get; private set; }

        public string PublishingElementId => GetElementId(Publisher);

        public string SubscribingElementId => GetElementId(Subscriber);

        private string GetElementId(IStateElement element)
        {
            // An element without ElementInfo resolves to its container's root element; both ids
            // are looked up again on each access rather than stored.
            if (element.ElementInfo != null)
            {
                return element.Container.GetElement(element.ElementInfo).GetElementId();
            }

            return element.Container.GetRootElement().GetElementId();
        }


        public Guid PublishingContainerId => Publisher.ContainerId;

        public int PublishingInfoId => Publisher.InfoId;

        public Guid SubscribingContainerId => Subscriber.ContainerId;

        public int SubscribingInfoId => Subscriber.InfoId;
    }
}
