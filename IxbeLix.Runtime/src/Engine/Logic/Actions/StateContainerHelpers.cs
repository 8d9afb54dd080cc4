/*
 * Static helpers that act on state elements, passing the dependency scope, frame id and value
 * stack through to the element and collection calls. The collection helpers fetch a collection
 * element's StateCollection and then clear it, return it, or add a new child container to it.
 * SetValue writes straight to an element, or for a collection element into the "Value" field of a
 * newly added child container. GetElement resolves a field by name and returns null when the
 * container info has no such field.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.Logic.Actions
{
    internal class StateContainerHelpers
    {
        public static void ClearChildrenFromCollectionElement( CollectionElement collectionElement, DependencyScope scope, long frameId, IValueStack stack )
        {
            // The collection is read under scope.CreateNoDepsScope(), while Clear receives the
            // caller's full scope.
            var containerCollection = collectionElement.GetTypedValue( scope.CreateNoDepsScope(), frameId, stack );

            containerCollection.Clear( scope, frameId, stack );
        }

        public static StateCollection GetContainerCollectionForCollectionElement( CollectionElement collectionElement, DependencyScope scope, long frameId, IValueStack stack )
        {
            // Unlike the other collection helpers, this passes the caller's scope straight to the
            // read.
            return collectionElement.GetTypedValue( scope, frameId, stack );
        }

        public static StateContainer GetChildContainerForCollectionElement( CollectionElement collectionElement, DependencyScope scope, long frameId, IValueStack stack )
        {
            var containerCollection = collectionElement.GetTypedValue( scope.CreateNoDepsScope(), frameId, stack );

            // Each call invokes Add on the collection, so two calls mean two Add calls rather than
            // the same child twice.
            return containerCollection.Add( scope, frameId, stack );
        }

        public static StateContainer GetContainerForFieldElement( ContainerElement containerElement, DependencyScope scope, long frameId, IValueStack stack, bool reInitializeValues )
        {
            // reInitializeValues only matters on the fallback path. When GetTypedValue returns
            // non-null, the flag has no effect.
            return
                // selectedEntityElement.GetTypedValue() doesn't necessarily set values onto fields by itself besides
                // the immediate root entity. We'll return this value if it's available.
                containerElement.GetTypedValue( scope.CreateNoDepsScope(), frameId, stack )
                ?? containerElement.Container.GetOrCreateChildContainer( containerElement.ElementInfo, null, scope, frameId, stack, reInitializeValues)
                ;
        }

        public static void SetValue( 
            IStateElement element, 
            bool inCollection, 
            object readerValue, 
            DependencyScope scope, long frameId, IValueStack stack )
        {
            // For collection elements, each call adds a child container, so three calls write
            // three separate values.
            if( inCollection )
            {
                var childContainer = GetChildContainerForCollectionElement( (CollectionElement)element,
                    scope, frameId, stack );

                // The lookup of "Value" is case-sensitive, because caseInsensitive is false.
                var elem = GetElement( childContainer.ContainerInfo, childContainer, "Value", false );

                // If the child's type has no "Value" field, the value is dropped, but the child
                // container added above remains.
                if( elem == null )
                {
                    return;
                }

                elem.SetValue(
                    readerValue,
                    scope, frameId, stack
                );
            }
            else
            {
                element.SetValue(
                    readerValue,
                    scope, frameId, stack
                );
            }
        }

        public static IStateElement GetElement( IContainerInfo containerInfo, StateContainer container, String elementName, Boolean caseInsensitive )
        {
            var field = containerInfo.GetField( elementName, caseInsensitive );

            // A missing field gives null rather than throwing, so callers such as SetValue must
            // check the result.
            if (field == null)
                return null;

            return container.GetElement( field );
        }
    }
}
