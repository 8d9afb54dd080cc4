/*
 * Describes a container's place as the value of a field in a parent container, and builds element
 * ids from the parent's id plus the field name. The parent is the element's own container, unless
 * a context container is given; in that case it is the container held in that context container's
 * parent field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
    internal class FieldContext : IContainerContext
    {
        private readonly ContainerElement _element;
        private readonly StateContainer _contextContainer;
        private readonly Lazy<string> _elementId;
        
        public FieldContext(ContainerElement element, StateContainer contextContainer)
        {
            _element = element;
            _contextContainer = contextContainer;
            // Computed on the first read of ElementId and kept afterwards, while GetAllElementIds
            // builds one path for each parent path on every call.
            _elementId = new Lazy<string>(() =>
            {
                StateContainer parent = GetParentContainer();

                IValueInfo info = _element.ElementInfo;
                string elementId = ElementIdentifier.FormatValuePath(parent.GetElementId(), info.Name);
                return elementId;
            });
        }
            
        public string ElementId => _elementId.Value;

        public IEnumerable<string> GetAllElementIds()
        {
            StateContainer parent = GetParentContainer();
            IValueInfo elementInfo = _element.ElementInfo;
            return parent.GetAllElementIds().Select(parentPath => ElementIdentifier.FormatValuePath(parentPath, elementInfo.Name));
        }

        private StateContainer GetParentContainer()
        {
            StateContainer parent;

            // A context container's info must be an IContextContainerInfo, and its parent field
            // must be a ContainerElement, or these casts throw InvalidCastException.
            if (ContextContainer != null)
            {
                IContextContainerInfo info = (IContextContainerInfo)ContextContainer.ContainerInfo;
                parent = ((ContainerElement)ContextContainer.GetElement(info.ContextParentContainerFieldInfo)).GetCachedValue();
            }
            else
            {
                parent = _element.Container;
            }

            return parent;
        }

        public IStateElement Element => _element;
        public StateContainer ContextContainer => _contextContainer;
        public StateContainerParentContextType ContextType => StateContainerParentContextType.ContainerField;
    }
}
