/*
 * Holds the binding configuration for one rule application: per-InfoId tables of member-name
 * overrides, object factories, getters, setters, equality and collection delegates, and
 * delegates-only flags. Integration code fills the tables through the Map methods, and the engine
 * reads them back through the TryGet and Get methods. GetBoundValue wraps a raw bound object in a
 * delegate, XML or object state value, caching one BoundStateDataTypeSettings per data type.
 * GetProviderForBoundValue builds on that wrapper to pick a state provider from the info and the
 * runtime collection type. GetDefaultBoundState creates a fresh bound object for a data type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Common;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Providers.Collections;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Every table is keyed by the InfoId of a value, data type or collection info. Each Map call
    /// assigns through the indexer, so mapping the same id again replaces the earlier entry instead
    /// of throwing.
    /// </summary>
    internal sealed class BoundStateSettings
    {
        private readonly IRuleApplicationInfo _ruleAppInfo;
        /// <summary>
        /// Filled lazily by GetBoundValue, with one BoundStateDataTypeSettings per data type id. It
        /// is built on first use and reused after that.
        /// </summary>
        private Dictionary<int, BoundStateDataTypeSettings> _dataTypeSettings = new Dictionary<int, BoundStateDataTypeSettings>();
        private Dictionary<int, Func<object>> _factories = new Dictionary<int, Func<object>>();
        private Dictionary<int, string> _fieldNameMappings = new Dictionary<int, string>();
        private Dictionary<int, Func<object, object, bool>> _equalityFuncs = new Dictionary<int, Func<object, object, bool>>();
        private Dictionary<int, BoundGetterInfo> _getters = new Dictionary<int, BoundGetterInfo>();
        private Dictionary<int, Action<object, object>> _setters = new Dictionary<int, Action<object, object>>();
        private Dictionary<int, Func<object, int>> _collectionCountFuncs = new Dictionary<int, Func<object, int>>();
        private Dictionary<int, Action<object, object>> _collectionAddMemberFuncs = new Dictionary<int, Action<object, object>>();
        private Dictionary<int, Action<object, int>> _collectionRemoveMemberFuncs = new Dictionary<int, Action<object, int>>();
        private Dictionary<int, Func<object, int, object>> _collectionGetMemberFuncs = new Dictionary<int, Func<object, int, object>>();
        private Dictionary<int, Func<object, IEnumerable<object>>> _collectionGetMembersFuncs = new Dictionary<int, Func<object, IEnumerable<object>>>();
        private Dictionary<int, Action<object>> _collectionClearFuncs = new Dictionary<int, Action<object>>();
        private Dictionary<int, Action<object, int[]>> _collectionReorderFuncs = new Dictionary<int, Action<object, int[]>>();
        private Dictionary<int, Action<object, int, object>> _collectionSetMemberFuncs = new Dictionary<int, Action<object, int, object>>();
        /// <summary>
        /// Per-type overrides of BindOnlyToConfiguredStateDelegates. A missing key means the type
        /// falls back to the global property, while a stored false explicitly turns delegates-only
        /// off for that type.
        /// </summary>
        private Dictionary<int, bool> _delegatesOnlyFlags = new Dictionary<int, bool>();

        /// <summary>
        /// Instances come only from CreateDefault or Copy. The defaults allow authored default
        /// values for containers and do not force delegates-only binding.
        /// </summary>
        private BoundStateSettings(IRuleApplicationInfo ruleAppInfo)
        {
            _ruleAppInfo = ruleAppInfo;
            UseAuthoredTypeInformationForTempFields = true;
            BindOnlyToConfiguredStateDelegates = false;
        }

        public static BoundStateSettings CreateDefault(IRuleApplicationInfo ruleAppInfo)
        {
            return new BoundStateSettings(ruleAppInfo);
        }

        /// <summary>
        /// Each table is rebuilt as a new dictionary with the same entries, so later Map or Reset
        /// calls on the copy leave the original untouched. The delegates, getter infos and cached
        /// settings objects are still shared between the two instances.
        /// </summary>
        public BoundStateSettings Copy()
        {
            return new BoundStateSettings(_ruleAppInfo)
                       {
                           UseAuthoredTypeInformationForTempFields = UseAuthoredTypeInformationForTempFields,
                           BindOnlyToConfiguredStateDelegates = BindOnlyToConfiguredStateDelegates,
                           _dataTypeSettings = new Dictionary<int, BoundStateDataTypeSettings>(_dataTypeSettings),
                           _collectionAddMemberFuncs = new Dictionary<int, Action<object, object>>(_collectionAddMemberFuncs),
                           _collectionCountFuncs = new Dictionary<int, Func<object, int>>(_collectionCountFuncs),
                           _collectionClearFuncs = new Dictionary<int, Action<object>>(_collectionClearFuncs),
                           _collectionGetMemberFuncs = new Dictionary<int, Func<object, int, object>>(_collectionGetMemberFuncs),
                           _collectionGetMembersFuncs = new Dictionary<int, Func<object, IEnumerable<object>>>(_collectionGetMembersFuncs),
                           _collectionRemoveMemberFuncs = new Dictionary<int, Action<object, int>>(_collectionRemoveMemberFuncs),
                           _collectionReorderFuncs = new Dictionary<int, Action<object, int[]>>(_collectionReorderFuncs),
                           _equalityFuncs = new Dictionary<int, Func<object, object, bool>>(_equalityFuncs),
                           _factories = new Dictionary<int, Func<object>>(_factories),
                           _fieldNameMappings = new Dictionary<int, string>(_fieldNameMappings),
                           _getters = new Dictionary<int, BoundGetterInfo>(_getters),
                           _setters = new Dictionary<int, Action<object,object>>(_setters),
                           _collectionSetMemberFuncs = new Dictionary<int, Action<object, int, object>>(_collectionSetMemberFuncs),
                           _delegatesOnlyFlags = new Dictionary<int, bool>(_delegatesOnlyFlags)
                       };
        }
        /// <summary>
        /// Read only by GetDefaultBoundState, and only for container types that have no factory
        /// mapped.
        /// </summary>
        public bool UseAuthoredTypeInformationForTempFields { get; set; }
        /// <summary>
        /// Global fallback used by GetUseOnlyCustomDelegatesFlag when a type has no entry in
        /// _delegatesOnlyFlags.
        /// </summary>
        public bool BindOnlyToConfiguredStateDelegates { get; set; }


        /// <summary>
        /// Resolves the entity by name in the rule application and throws when it is not found. The
        /// returned mapper writes its mappings back into this settings instance.
        /// </summary>
        public EntityMapper Entity(string entityName)
        {
            var entity = _ruleAppInfo.GetEntity(entityName);
            if (entity == null)
                throw IntegrationExceptionFactory.SDKUnableToResolveEntity(entityName);
            return new EntityMapper(entity, this);
        }

        public IRuleApplicationInfo RuleApplicationInfo
        {
            get { return _ruleAppInfo; }
        }

        /// <summary>
        /// Overrides the name that GetBoundMemberNameForValueInfo would otherwise take from the
        /// value info itself.
        /// </summary>
        public void MapBoundMemberNameToValueInfo(IValueInfo valueInfo, string boundMemberName)
        {
            _fieldNameMappings[valueInfo.InfoId] = boundMemberName;
        }

        public void MapTypeToInfo(IDataTypeInfo dataTypeInfo, string assemblyQualifiedTypeName)
        {
            // The type name is resolved inside the lambda, so Type.GetType runs on every factory
            // call rather than at mapping time. An unresolvable name therefore surfaces only when
            // an object is first created.
            _factories[dataTypeInfo.InfoId] = () => TypeUtils.CreateInstance(Type.GetType(assemblyQualifiedTypeName));
        }

        public void MapFactoryToInfo(IDataTypeInfo dataTypeInfo, Func<object> factory)
        {
            _factories[dataTypeInfo.InfoId] = factory;
        }

        public void MapCollectionReorderFuncToContainerInfo(ICollectionInfo containerInfo, Action<object, int[]> function)
        {
            _collectionReorderFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionClearFuncToContainerInfo(ICollectionInfo containerInfo, Action<object> function)
        {
            _collectionClearFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionGetMembersFuncToContainerInfo(ICollectionInfo containerInfo, Func<object, IEnumerable<object>> function)
        {
            _collectionGetMembersFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionGetMemberFuncToContainerInfo(ICollectionInfo containerInfo, Func<object, int, object> function)
        {
            _collectionGetMemberFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionRemoveMemberFuncToContainerInfo(ICollectionInfo containerInfo, Action<object, int> function)
        {
            _collectionRemoveMemberFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionAddMemberFuncToContainerInfo(ICollectionInfo containerInfo, Action<object, object> function)
        {
            _collectionAddMemberFuncs[containerInfo.InfoId] = function;
        }

        public void MapCollectionCountFuncToContainerInfo(ICollectionInfo containerInfo, Func<object, int> function)
        {
            _collectionCountFuncs[containerInfo.InfoId] = function;
        }

        /// <summary>
        /// Unlike the other Map methods, this one takes a raw id. TryGetEqualityFunc reads it back
        /// by the data type's InfoId, so the caller must pass that same id.
        /// </summary>
        public void MapEqualityFuncToContainerInfo(int infoId, Func<object, object, bool> function)
        {
            _equalityFuncs[infoId] = function;
        }

        public void MapGetterToValueInfo(IValueInfo valueInfo, BoundGetterInfo getter)
        {
            _getters[valueInfo.InfoId] = getter;
        }

        public void MapSetterToValueInfo(IValueInfo valueInfo, Action<object, object> setter)
        {
            _setters[valueInfo.InfoId] = setter;
        }

        public void MapCollectionSetMemberFuncToContainerInfo(ICollectionInfo containerInfo, Action<object, int, object> function)
        {
            _collectionSetMemberFuncs[containerInfo.InfoId] = function;
        }

        /// <summary>
        /// Sets the flag on the container and on every collection, entity or complex type reachable
        /// through its values. For example, entity A with a field holding collection B of entity C
        /// flags A, B and C.
        /// </summary>
        public void MapDelegatesOnlyFlagToDataType(IContainerInfo info, bool delegatesOnly)
        {
            // apply flag to top level data type
            Action<IDataTypeInfo> apply = dataTypeInfo => _delegatesOnlyFlags[dataTypeInfo.InfoId] = delegatesOnly;
            apply(info);

            // apply flag to child complex data types
            OnChildComplexTypes(info, apply);
        }

        /// <summary>
        /// Removing the entries, rather than storing false, makes these types follow
        /// BindOnlyToConfiguredStateDelegates again.
        /// </summary>
        public void ResetDelegateOnlyFlagForDataType(IContainerInfo info)
        {
            // remove flag from top level data type
            Action<IDataTypeInfo> remove = dataTypeInfo => _delegatesOnlyFlags.Remove(dataTypeInfo.InfoId);
            remove(info);
            
            // remove flag from child complex data types
            OnChildComplexTypes(info, remove);
        }

        /// <summary>
        /// Seeding walked with the top-level id keeps a child that refers back to the container
        /// from being visited, so the action is not repeated on the container.
        /// </summary>
        private void OnChildComplexTypes(IContainerInfo info, Action<IDataTypeInfo> action)
        {
            // apply the action to all child complex data types (recursive)
            var walked = new HashSet<int> { info.InfoId };
            // The same walked set is shared across all values, so a type reached through two
            // different fields is returned, and acted on, only once.
            foreach (var childComplexType in info.Values.SelectMany(value => GetChildComplexes(value.DataType, walked)))
            {
                action(childComplexType);
            }
        }

        /// <summary>
        /// Walks into members of mapped collections and values of entities and complex types;
        /// primitives and other value classes add nothing. A type already in walked is not walked
        /// again, so a type that reaches itself again through its values ends there.
        /// </summary>
        private IEnumerable<IDataTypeInfo> GetChildComplexes(IDataTypeInfo info, HashSet<int> walked)
        {
            var childComplexTypes = new List<IDataTypeInfo>();
            // walked.Add returns false for an id already seen, which ends the recursion for
            // self-referencing or shared types.
            if (info.ValueClass == ValueClass.Collection && walked.Add(info.InfoId))
            {
                childComplexTypes.Add(info);
                // The collection type itself is included, and then its member type is walked, so a
                // collection of entities contributes both the collection and the entity.
                childComplexTypes.AddRange(GetChildComplexes(((ICollectionInfo) info).MemberDataType, walked));
            }
            else if ((info.ValueClass == ValueClass.EntityContainer || info.ValueClass == ValueClass.ComplexFieldContainer) && walked.Add(info.InfoId))
            {
                childComplexTypes.Add(info);
                foreach (var value in ((IContainerInfo) info).Values)
                {
                    childComplexTypes.AddRange(GetChildComplexes(value.DataType, walked));
                }
            }
            
            return childComplexTypes;
        }

        public bool TryGetSetCollectionMemberFunc(IDataTypeInfo dataTypeInfo, out Action<object, int, object> function)
        {
            return _collectionSetMemberFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetReorderCollectionFunc(IDataTypeInfo dataTypeInfo, out Action<object, int[]> function)
        {
            return _collectionReorderFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetClearCollectionFunc(IDataTypeInfo dataTypeInfo, out Action<object> function)
        {
            return _collectionClearFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetCollectionGetMembersFunc(IDataTypeInfo dataTypeInfo, out Func<object, IEnumerable<object>> function)
        {
            return _collectionGetMembersFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetCollectionGetMemberFunc(IDataTypeInfo dataTypeInfo, out Func<object, int, object> function)
        {
            return _collectionGetMemberFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetCollectionRemoveMemberFunc(IDataTypeInfo dataTypeInfo, out Action<object, int> function)
        {
            return _collectionRemoveMemberFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetCollectionAddMemberFunc(IDataTypeInfo dataTypeInfo, out Action<object, object> function)
        {
            return _collectionAddMemberFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetCollectionCountFunc(IDataTypeInfo dataTypeInfo, out Func<object, int> function)
        {
            return _collectionCountFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetEqualityFunc(IDataTypeInfo dataTypeInfo, out Func<object, object, bool> function)
        {
            return _equalityFuncs.TryGetValue(dataTypeInfo.InfoId, out function);
        }

        public bool TryGetGetterForValueInfo(IValueInfo valueInfo, out BoundGetterInfo getter)
        {
            return _getters.TryGetValue(valueInfo.InfoId, out getter);
        }

        public bool TryGetSetterForValueInfo(IValueInfo valueInfo, out Action<object, object> setter)
        {
            return _setters.TryGetValue(valueInfo.InfoId, out setter);
        }

        /// <summary>
        /// Returns the mapped name when one exists. When no mapping exists, or the mapped name is
        /// null, it returns the value info's own BoundMemberName.
        /// </summary>
        public string GetBoundMemberNameForValueInfo(IValueInfo valueInfo)
        {
            string boundName;
            _fieldNameMappings.TryGetValue(valueInfo.InfoId, out boundName);
            return (boundName ?? valueInfo.BoundMemberName);
        }

        /// <summary>
        /// Returns null when no factory is mapped, and GetDefaultBoundState relies on that null to
        /// choose its fallback.
        /// </summary>
        public Func<object> GetBoundObjectFactoryForDataTypeInfo(IDataTypeInfo memberDataTypeInfo)
        {
            Func<object> func;
            _factories.TryGetValue(memberDataTypeInfo.InfoId, out func);
            return func;
        }

        /// <summary>
        /// Returns a wrapper for the raw bound object together with the cached per-type settings.
        /// </summary>
        public IBoundValue GetBoundValue(object boundValue, IDataTypeInfo info)
        {
            BoundStateDataTypeSettings settings;
            if (!_dataTypeSettings.TryGetValue(info.InfoId, out settings))
            {
                settings = new BoundStateDataTypeSettings(info, this);
                _dataTypeSettings.Add(info.InfoId, settings);
            }

            // The delegates-only check comes before any type test. An XElement bound to a
            // delegates-only type is therefore still wrapped as a DelegateStateValue.
            if (GetUseOnlyCustomDelegatesFlag(info))
            {
                return new DelegateStateValue(boundValue, settings);
            }
            
            // XML state can arrive either as a bare XElement or paired with a string. Every other
            // object is wrapped as an ObjectStateValue.
            if (boundValue is XElement || boundValue is Tuple<XElement,string>)
            {
                return new XmlStateValue(boundValue, settings);
            }

            return new ObjectStateValue(boundValue, settings);
        }

        /// <summary>
        /// Wraps the value through GetBoundValue first, so the per-type settings are cached before
        /// any provider is created.
        /// </summary>
        public IBoundStateProvider GetProviderForBoundValue(object boundValue, Type boundType, IDataTypeInfo info, DelegateCache delegateCache)
        {
            var value = GetBoundValue(boundValue, info);
            var containerInfo = info as IContainerInfo;

            // XML mapped primitive collection member
            if (containerInfo != null && containerInfo.IsMappedPrimitiveCollectionMember)
            {
                return new PrimitiveCollectionMemberDefaultBoundStateProvider(value, boundType, containerInfo, this, delegateCache);
            }

            if (info.IsCollection)
            {
                var collectionInfo = (ICollectionInfo) info;
                // A non-null enumerable first tries the collection providers. If none fits,
                // including the dictionary case, control falls through to the non-primitive
                // default provider at the end.
                if (boundValue is System.Collections.IEnumerable)
                {
                    CollectionBoundStateProvider boundStateProvider;
                    if (GetProviderForBoundCollection(boundType, delegateCache, value, out boundStateProvider))
                        return boundStateProvider;
                }
                else if (boundValue is Tuple<XElement, string>)
                {
                    // The XML tuple form of a collection passes MapsToPrimitiveCollection on to
                    // the default provider. The final return always passes false.
                    return new DefaultBoundStateProvider(value, boundType, this, delegateCache, collectionInfo.MapsToPrimitiveCollection);
                }
            }

            return new DefaultBoundStateProvider(value, boundType, this, delegateCache, false);

        }

        /// <summary>
        /// Only the first entry of the supported type list is examined, so the order
        /// ReflectionUtils returns decides the provider. Arrays are tested before the generic
        /// interfaces, and IList&lt;&gt; is tested before ICollection&lt;&gt; and
        /// IEnumerable&lt;&gt;.
        /// </summary>
        private static bool GetProviderForBoundCollection(Type boundType, DelegateCache delegateCache, IBoundValue value, out CollectionBoundStateProvider boundStateProvider)
        {
            boundStateProvider = null;
            var supportedCollectionTypes = ReflectionUtils.GetSupportedCollectionImplementationOrInterfaces(boundType);
            if (supportedCollectionTypes.Count > 0)
            {
                var collectionType = supportedCollectionTypes[0];
                if (collectionType.IsArray)
                {
                    boundStateProvider = new ArrayBoundStateProvider(value, collectionType, delegateCache);
                    return true;
                }
                if (collectionType.IsGenericType)
                {
                    if (collectionType.GetGenericTypeDefinition() == typeof(IList<>))
                    {
                        boundStateProvider = new GenericListBoundStateProvider(value, collectionType, delegateCache);
                        return true;
                    }
                    if (collectionType.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                    {
                        // Special case to support dictionaries in Collection.GetMember()
                        return false;
                    }
                    if (collectionType.GetGenericTypeDefinition() == typeof(ICollection<>))
                    {
                        boundStateProvider = new GenericCollectionBoundStateProvider(value, collectionType, delegateCache);
                        return true;
                    }
                    if (collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                    {
                        boundStateProvider = new GenericEnumerableBoundStateProvider(value, collectionType);
                        return true;
                    }
                }
            }
            // Reached for an empty list and for any first type that is neither an array nor one of
            // the recognised generic interfaces.
            return false;
        }

        /// <summary>
        /// A mapped factory always wins. Without one, a delegates-only type throws, and a container
        /// uses its authored default only when UseAuthoredTypeInformationForTempFields is set. In
        /// every other case the result is null; a primitive type with no factory, for example,
        /// yields null.
        /// </summary>
        public object GetDefaultBoundState(IDataTypeInfo info)
        {
            object boundValue = null;
            var factory = GetBoundObjectFactoryForDataTypeInfo(info);
            if (factory != null)
            {
                boundValue = factory();
            }
	        else
	        {
		        if (GetUseOnlyCustomDelegatesFlag(info))
                {
			        throw new EngineException($"Custom object factory delegate not specified for engine data type '{info.Name}'.");
		        }

		        if (info is IContainerInfo && UseAuthoredTypeInformationForTempFields)
                {
			        boundValue = StateContainer.GetDefaultAuthoredValueForContainer((IContainerInfo) info);
		        }
	        }

            return boundValue;
        }
        /// <summary>
        /// A per-type entry decides the result whether it is true or false. For example, with the
        /// global property true and a type flagged false, the result is false; with no entry for
        /// the type, the result is true.
        /// </summary>
        public bool GetUseOnlyCustomDelegatesFlag(IDataTypeInfo dataType)
        {
            bool flag;
            return _delegatesOnlyFlags.TryGetValue(dataType.InfoId, out flag) ? flag : BindOnlyToConfiguredStateDelegates;
        }
    }
}
