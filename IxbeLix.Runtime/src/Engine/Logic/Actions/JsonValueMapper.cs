/*
 * Fills engine state elements from a JSON string by streaming tokens through a JsonTextReader. Map
 * checks the input, creates a mapper that holds the option flags and calls MapJson, which handles
 * one object level. Property names select the target element in the current container, scalar
 * tokens set that element's value, and arrays switch into collection mode after clearing the
 * target collection. Nested objects go to DeserializeObject, which picks or creates a child
 * container and calls MapJson again for it. JsonException is rethrown as an engine invalid-JSON
 * error, and auto rule sets run after a collection's array closes or a container field is filled,
 * unless the session state is idle.
 */
using System;
using Newtonsoft.Json;
using System.IO;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class JsonValueMapper
    {
        /// <summary>
        /// Overwrite is passed as a flag to GetContainerForFieldElement when a nested object fills
        /// a container field. Merge passes false.
        /// </summary>
        internal enum MergeStrategy
        {
            Merge,
            Overwrite
        }
        private readonly MergeStrategy _mergeStrategy;
        /// <summary>
        /// When set, a scalar whose conversion raises a casting exception is skipped instead of
        /// ending the mapping.
        /// </summary>
        private readonly bool _ignoreCastingErrors;
        /// <summary>
        /// When set, an object that does not fit the target element's shape is skipped with
        /// reader.Skip instead of throwing.
        /// </summary>
        private readonly bool _ignoreDataShapeErrors;
        /// <summary>
        /// This flag is passed to the element lookup for each JSON property name.
        /// </summary>
        private readonly bool _useCaseInsensitiveNameMatch;

        private JsonValueMapper(MergeStrategy mergeStrategy, bool ignoreCastingErrors, bool ignoreDataShapeErrors, bool useCaseInsensitiveNameMatch)
        {
            _mergeStrategy = mergeStrategy;
            _ignoreCastingErrors = ignoreCastingErrors;
            _ignoreDataShapeErrors = ignoreDataShapeErrors;
            _useCaseInsensitiveNameMatch = useCaseInsensitiveNameMatch;
        }

        /// <summary>
        /// The shorter overloads turn off all three tolerance flags. This one also passes no
        /// selector, so every matched property is mapped.
        /// </summary>
        internal static void Map(string json, MergeStrategy mergeStrategy, IStateElement element, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            Map(json, mergeStrategy, false, false, false, element, scope, frameId, valueStack, null);
        }

        internal static void Map(string json, MergeStrategy mergeStrategy, IStateElement element, DependencyScope scope, long frameId, IValueStack valueStack, Common.Utilities.Predicate<IStateElement, int> selector)
        {
            Map(json, mergeStrategy, false, false, false, element, scope, frameId, valueStack, selector);
        }

        public static void Map(string json, MergeStrategy mergeStrategy, bool ignoreCastingErrors, bool ignoreDataShapeErrors,
            bool useCaseInsensitiveNameMatch, IStateElement targetElement, DependencyScope scope, long frameId, IValueStack valueStack, Common.Utilities.Predicate<IStateElement, int> selector)
        {
            // Null and empty input are both rejected before any reader is created.
            if (string.IsNullOrEmpty(json))
                throw EngineExceptionFactory.JsonStringCannotBeNullOrEmpty();

            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                // The top-level StartObject raises the depth to 0, so the selector sees 0 for
                // top-level properties, 1 for properties of nested objects, and so on.
                const int startingStackDepth = -1;
                var mapper = new JsonValueMapper(mergeStrategy, ignoreCastingErrors, ignoreDataShapeErrors, useCaseInsensitiveNameMatch);

                try
                {
                    mapper.MapJson(reader, targetElement, null, null, scope, frameId, valueStack, selector, startingStackDepth);
                }
                catch (JsonException exc)
                {
                    throw EngineExceptionFactory.InvalidJson(exc.Message, exc);
                }
            }
        }

        private void MapJson(JsonTextReader reader, IStateElement element, 
            IContainerInfo containerInfo,
            StateContainer container,
            DependencyScope scope, long frameId, IValueStack valueStack, 
            Common.Utilities.Predicate<IStateElement, int> selector, int stackDepth)
        {
            // element is replaced on each property name and then receives the value tokens that
            // follow it. When this level's EndObject is read the method returns, so a nested call
            // consumes exactly one object.
            var exitReader = false;
            bool inCollection = false;
            StateCollection collectionInstance = null;
            // The session state is read once from the element passed in, before property names
            // replace element.
            SessionState sessionState = element.Container.SessionState;

            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonToken.Boolean:
                    case JsonToken.Date:
                    case JsonToken.Float:
                    case JsonToken.Integer:
                    case JsonToken.String:
                        {
                            var value = reader.Value;
                            try
                            {
                                // inCollection lets SetValue tell an array item apart from a
                                // single field value.
                                StateContainerHelpers.SetValue(element, inCollection, value, scope, frameId, valueStack);
                            }
                            catch (EngineException exc)
                            {
                                // This break leaves the switch, so the failed value is dropped and
                                // reading goes on. Any other engine exception, or a casting error
                                // with the flag off, is rethrown.
                                if (exc.IsCastingException() && _ignoreCastingErrors)
                                    break;

                                throw;
                            }
                        }
                        break;

                    case JsonToken.StartObject:
                        {
                            // The depth is raised only while the nested object is mapped, so
                            // selector calls inside it see one level deeper.
                            ++stackDepth;
                            DeserializeObject(reader, element, inCollection, scope, frameId, valueStack, selector, stackDepth);
                            --stackDepth;
                        }
                        break;

                    // Arrays do not recurse. Their items are read by this same loop with
                    // inCollection set, and the ++/-- pair leaves the depth unchanged.
                    case JsonToken.StartArray:
                        {
                            ++stackDepth;
                            inCollection = true;
                            var collectionElement = element as CollectionElement;
                            if (collectionElement != null)
                            {
                                collectionInstance = collectionElement.GetTypedValue(scope.CreateNoDepsScope(), frameId, valueStack);
                                // The existing collection is cleared whatever the merge strategy
                                // is, so the array's items replace its previous contents.
                                collectionInstance.Clear(scope, frameId, valueStack);
                            }
                            --stackDepth;
                        }
                        break;

                    case JsonToken.PropertyName:
                        {
                            var name = reader.Value.ToString();
                            // Lookup runs against the current container. An unknown name or one
                            // rejected by the selector makes SkipToken consume its whole value,
                            // nested structures included.
                            element = StateContainerHelpers.GetElement(containerInfo, container, name, _useCaseInsensitiveNameMatch);

                            if (element == null)
                            {
                                reader.SkipToken();
                                break;
                            }

                            if (selector != null && !selector(element, stackDepth))
                            {
                                reader.SkipToken();
                                break;
                            }
                        }
                        break;

                    case JsonToken.EndObject:
                        // Checked after the switch, this returns control to DeserializeObject or
                        // to Map.
                        exitReader = true;
                        break;

                    case JsonToken.EndArray:
                        {
                            // Rules run only when an array actually captured a collection
                            // instance, and only while the session state is not idle. The
                            // reference is then cleared for the next array.
                            inCollection = false;
                            if (collectionInstance == null)
                                break;

                            if (!sessionState.IsIdle)
                                RuleEngine.ExecuteAutoRuleSets(collectionInstance, scope, frameId, valueStack);
                            
                            collectionInstance = null;
                        }
                        break;

                    // These tokens are ignored. A JSON null in particular leaves the element's
                    // current value unchanged.
                    case JsonToken.None:
                    case JsonToken.StartConstructor:
                    case JsonToken.Comment:
                    case JsonToken.Raw:
                    case JsonToken.Null:
                    case JsonToken.Undefined:
                    case JsonToken.EndConstructor:
                    case JsonToken.Bytes:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                if (exitReader)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Chooses where a nested object goes based on the target element's shape. A primitive
        /// element cannot hold an object. A collection element accepts objects only as array items,
        /// each one getting a new child container. A container field or the root accepts an object
        /// only outside an array. reader.Skip on a StartObject moves past the matching EndObject,
        /// which is how shape mismatches are dropped when the flag is set.
        /// </summary>
        private void DeserializeObject(JsonTextReader reader, IStateElement targetElement, 
            bool inCollection, DependencyScope scope, long frameId, IValueStack valueStack,
            Common.Utilities.Predicate<IStateElement, int> selector, int stackDepth)
        {
            if (targetElement.IsPrimitive)
            {
                if (_ignoreDataShapeErrors)
                {
                    reader.Skip();
                    return;
                }

                throw EngineExceptionFactory.CannotMapDataToPrimitiveField(GetElementFullName(targetElement));
            }
            StateContainer childContainer = null;

            if (targetElement.IsCollection)
            {
                if (!inCollection)
                {
                    if (_ignoreDataShapeErrors)
                    {
                        reader.Skip();
                        return;
                    }

                    throw EngineExceptionFactory.CannotAssignObjectToACollection(GetElementFullName(targetElement));
                }
                childContainer = StateContainerHelpers.GetChildContainerForCollectionElement((CollectionElement)targetElement, scope, frameId, valueStack);
            }
            else if (targetElement.IsContainerElement || targetElement.IsRoot)
            {
                if (inCollection)
                {
                    if (_ignoreDataShapeErrors)
                    {
                        reader.Skip();
                        return;
                    }

                    throw EngineExceptionFactory.CannotAssignArrayToAField(GetElementFullName(targetElement));
                }
                // The root maps straight into its own container. A container field gets its
                // container from the helper, which receives the overwrite flag.
                childContainer = targetElement.IsRoot
                    ? targetElement.Container
                    : StateContainerHelpers.GetContainerForFieldElement((ContainerElement)targetElement, scope, frameId, valueStack, _mergeStrategy == MergeStrategy.Overwrite);
            }

            if (childContainer != null)
            {
                MapJson(reader, targetElement, childContainer.ContainerInfo, childContainer, scope, frameId, valueStack, selector, stackDepth);
            }

            // Only plain container fields, which are not collections, complex elements or the
            // root, get the container assigned back and their rules run. Rules run only when a
            // container exists and the session state is not idle.
            if (!targetElement.IsCollection && !targetElement.IsComplex && !targetElement.IsRoot)
            {
                targetElement.SetValue(childContainer, scope, frameId, valueStack);

                if (childContainer != null && !targetElement.Container.SessionState.IsIdle)
                {
                    scope.Engine.ExecuteAutoRuleSets(targetElement, childContainer, frameId, valueStack);
                }
            }
        }

        private string GetElementFullName(IStateElement element)
        {
            // The root is named after its container info; other elements use their element info's
            // full name.
            return element.IsRoot ? element.Container.ContainerInfo.Name : element.ElementInfo.FullName;
        }
    }
}
