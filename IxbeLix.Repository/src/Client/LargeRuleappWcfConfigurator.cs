/*
 * Raises WCF limits for large rule app traffic. One overload sets the object-graph item limit on
 * every operation of an endpoint contract, and the other adds a throttling behavior to a service
 * host. Both work on the description, so they take effect only if called before the channel or
 * host opens.
 */
using System.ServiceModel;
using System.ServiceModel.Description;

namespace IxbeLix.Repository.Client
{
    static class LargeRuleappWcfConfigurator
    {
        public static void Configure(ServiceEndpoint endpoint, int maxItemsInObjectGraph)
        {
            foreach (var operation in endpoint.Contract.Operations)
            {
                // Find returns null if an operation lacks the serializer behavior (Mono's contract
                // description carries none); such an operation keeps its default limit.
                var dcsOperationBehavior = operation.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dcsOperationBehavior != null)
                    dcsOperationBehavior.MaxItemsInObjectGraph = maxItemsInObjectGraph;
            }
        }

        public static void Configure(ServiceHost host, int maxConcurrentCalls, int maxConcurrentSessions, int maxConcurrentInstances)
        {
            // An existing throttling behavior is left unchanged, so the given limits apply only
            // when the host has none yet.
            var throttleBehavior = host.Description.Behaviors.Find<ServiceThrottlingBehavior>();
            
            if (throttleBehavior == null)
            {
                throttleBehavior = new ServiceThrottlingBehavior { MaxConcurrentCalls = maxConcurrentCalls, MaxConcurrentSessions = maxConcurrentSessions, MaxConcurrentInstances = maxConcurrentInstances };
                host.Description.Behaviors.Add(throttleBehavior);
            }
        }
    }
}
