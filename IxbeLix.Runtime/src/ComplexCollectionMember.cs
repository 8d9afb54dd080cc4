using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Represents a complex member in this rule application's domain model.
    /// </summary>
    public class ComplexCollectionMember : CollectionMember
    {
        internal ComplexCollectionMember(System.Guid containerId, IInfo valueInfo, ComplexCollection parentCollection) : base(containerId, valueInfo, parentCollection)
        {
        }

        /// <summary>
        /// Context-dependent lookups for a complex member resolve against the root element of its
        /// member container rather than the collection.
        /// </summary>
        internal override IStateElement ContextElement => MemberContainer.GetRootElement();

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="SchemaElement">SchemaElement</see>s associated with this complex member.
        /// </summary>
        public override Collection<SchemaChildElement> GetSchemaElements()
        {
            return GetElements<SchemaChildElement>(MemberContainer.ContainerInfo.AuthoredChildElements, info => MemberContainer.GetElement(info));
        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="Field">Field</see>s associated with this complex member.
        /// </summary>
        public override Collection<Field> Fields
        {
            get
            {
                return GetElements<Field>(MemberContainer.ContainerInfo.AuthoredFields, info => MemberContainer.GetElement(info));
            }
        }

        /// <summary>
        /// Returns an <see cref="Collection{T}">Collection&lt;T&gt;</see> representing the <see cref="Collection">Collection</see>s associated with this complex member.
        /// </summary>
        public override Collection<Collection> Collections
        {
            get
            {
                return GetElements<Collection>(MemberContainer.ContainerInfo.AuthoredCollections, info => MemberContainer.GetElement(info));
            }
        }

        /// <summary>
        /// Gets the value of the this complex member.
        /// </summary>
        public override ElementValue Value
        {
            get
            {
                // The getter is deferred, so the session and idle checks run each time the value
                // is read, not when Value is fetched.
                var boundValueGetter = new Func<object>(() =>
                {
                    if (!IsConnectedToSession)
                    {
                        throw IntegrationExceptionFactory.SDKElementNoLongerValidInSession(Name, "complex collection member");
                    }

                    // Elements handed out through the SDK may not read engine state while rules
                    // are executing; elements used by the engine itself skip this check.
                    if (IsFromSDK && !IsIdle)
                    {
                        throw IntegrationExceptionFactory.SDKCannotAccessEngineStateDuringRuleExecution();
                    }
                    
                    var boundValue = MemberContainer.BoundValue;
                    // For a mapped primitive collection member the bound value holds a tuple, and
                    // only its first item, the object itself, is returned; other members return
                    // the bound value as is, and null stays null.
                    return boundValue == null ? null : (MemberContainer != null && MemberContainer.ContainerInfo.IsMappedPrimitiveCollectionMember) ? ((Tuple<object, Action<StateContainer, object>>)boundValue.Value).Item1 : boundValue.Value;
                });

                // Only mapped primitive members pass the getter in the first slot as well; other
                // members pass null there.
                return ((IContainerInfo)Info).IsMappedPrimitiveCollectionMember ? ElementValue.ForBoundPrimitiveCollectionMember(boundValueGetter, boundValueGetter) : ElementValue.ForBoundPrimitiveCollectionMember(null, boundValueGetter);
            }
            // A complex member's value comes from its container and cannot be replaced through
            // this property.
            set { throw new InvalidOperationException("Cannot set the value of a complex collection member."); }
        }
        
        /// <summary>
        /// Returns a <see cref="System.String">String</see> representation of the <see cref="ElementId">ElementId</see> associated with this complex member.
        /// </summary>
        /// <returns>The <see cref="ElementId">ElementId</see> associated with this complex member</returns>
        public override string ToString()
        {
            return ElementId;
        }
    }
}
