/*
 * Binds a collection of primitive members to an IBoundStateProvider. Each member's bound value is
 * a Tuple of the value cast to the provider's ContractedMemberType and a setter delegate. The set,
 * add, logical-add and remove overrides unwrap Item1, cast it again and forward it to the provider
 * with the member's 1-based index. XElement values skip ImplicitCaster. The setter writes later
 * changes back through the member's CollectionMemberContext.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State
{
    internal sealed class PrimitiveBoundStateCollection : BoundStateCollection
    {
        public PrimitiveBoundStateCollection(CollectionElement collectionElement, Repository.Infos.ICollectionInfo collectionInfo, IBoundStateProvider stateProvider, DependencyScope scope, long frameId) : base(collectionElement, collectionInfo, stateProvider, scope, frameId)
        {}

        protected override void SetBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            // BoundValue holds the tuple built by CreatePrimitiveMemberValue, and the cast throws
            // InvalidCastException for any other shape.
            var primitiveAccessor = (Tuple<object, Action<StateContainer, object>>) memberValue.BoundValue.Value;
            object actualMemberValue = this.GetCastedValue(primitiveAccessor);
            _stateProvider.SetCollectionMember(oneBasedMemberIndex, actualMemberValue);
        }

        protected override void LogicalAddBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            var primitiveAccessor = (Tuple<object, Action<StateContainer, object>>) memberValue.BoundValue.Value;
            object actualMemberValue = this.GetCastedValue(primitiveAccessor);
            _stateProvider.LogicalAddCollectionMember(oneBasedMemberIndex, actualMemberValue);
        }

        private object GetCastedValue(Tuple<object, Action<StateContainer, object>> primitiveAccessor)
        {
            // XElement members pass through unchanged, and every other value is converted to the
            // contracted member type.
            var actualMemberValue = _stateProvider.ContractedMemberType == typeof(XElement) ? 
                primitiveAccessor.Item1 : ImplicitCaster.Convert(primitiveAccessor.Item1, _stateProvider.ContractedMemberType);
            return actualMemberValue;
        }

        protected override void AddBoundCollectionValue(StateContainer memberValue)
        {
            var primitiveAccessor = (Tuple<object, Action<StateContainer, object>>) memberValue.BoundValue.Value;
            object actualMemberValue = this.GetCastedValue(primitiveAccessor);
            _stateProvider.AddCollectionMember(actualMemberValue);
        }

        protected override void RemoveBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            var primitiveAccessor = (Tuple<object, Action<StateContainer, object>>)memberValue.BoundValue.Value;
            object actualMemberValue = this.GetCastedValue(primitiveAccessor);
            // Removal also passes the collection's parent contexts and the member's parent
            // contexts, along with the index and value.
            _stateProvider.RemoveCollectionMember(_parentContexts, memberValue.GetParentContexts(), oneBasedMemberIndex, actualMemberValue);
        }

        public Action<StateContainer, object> GetMemberValueSetter()
        {
            return (member, value) =>
                       {
                           // SingleOrDefault gives null when there is no context, and the setter
                           // then does nothing. It throws when the member has more than one
                           // context.
                           var memberContext = (CollectionMemberContext)member.GetParentContexts().SingleOrDefault();
                           if(memberContext == null) return;
                           var type = _stateProvider.ContractedMemberType;
                           if (type.GetTypeInfo().IsEnum)
                           {
                               // For enum types, null becomes the default instance (zero), and
                               // anything else is parsed from its string. Both names and numeric
                               // text work, e.g. "2" parses to the member with value 2.
                               value = value == null ? Activator.CreateInstance(type) : Enum.Parse(type, value.ToString());
                           }
                           else if (type != typeof (XElement))
                           {
                               value = ImplicitCaster.Convert(value, type);
                           }
                           try
                           {
                               // Provider failures are rethrown as an engine exception that names
                               // the collection element id.
                               _stateProvider.SetCollectionMember(memberContext.OneBasedMemberIndex, value);
                           }
                           catch (Exception ex)
                           {
                               throw EngineExceptionFactory.CannotSetValueOfCollection(memberContext.ElementId, ex);
                           }
                       };
        }

        protected override StateContainer CreateMember(Repository.Infos.IContainerInfo memberContainerInfo, object boundValue, Func<object> getBoundValue, DependencyScope scope, long frameId)
        {
            // The getBoundValue delegate is dropped and null is passed on, because the member's
            // value becomes the fixed tuple.
            boundValue = this.CreatePrimitiveMemberValue(_stateProvider, boundValue);
            return base.CreateMember(memberContainerInfo, boundValue, null, scope, frameId);
        }

        public object CreatePrimitiveMemberValue(IBoundStateProvider stateProvider, object value)
        {
            var type = _stateProvider.ContractedMemberType;
            if (value == null && type.IsValueType)
            {
	            // A null value for a value type is replaced by a default. DateTime uses
	            // Constants.MinDateTime instead of default(DateTime).
	            value = type == typeof (DateTime)
		                    ? Constants.MinDateTime
		                    : Activator.CreateInstance(type);
            }

            var castedValue = ImplicitCaster.Convert(value, type);
            // Each member gets its own setter closure, which captures this collection's state
            // provider.
            Action<StateContainer, object> getMemberValue = this.GetMemberValueSetter();
            return Tuple.Create(castedValue, getMemberValue);
        }
    }
}
