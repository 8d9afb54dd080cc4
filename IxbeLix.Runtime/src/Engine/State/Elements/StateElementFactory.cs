/*
 * Chooses, from a value info, a delegate that builds the state element for a container slot.
 * Rule-set parameters come first, then calculated fields, then plain fields by data type
 * (primitive, collection, other), and finally any remaining container type. Each branch creates a
 * ContainerElement or a CollectionElement, initialized with the bound provider and settings, or
 * defers to the executable or primitive element factories.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal static class StateElementFactory
    {
        public static Func<StateContainer, IValueInfo, IBoundStateProvider, BoundStateSettings, IStateElement> GetElementFactory(IValueInfo valueInfo)
        {
            if (valueInfo is IRuleSetParameterInfo)
            {
                // A container-typed parameter becomes a container element; any other rule-set
                // parameter is treated as executable.
                if (valueInfo.DataType.IsContainer)
                {
                    return (c, i, bp, ss) =>
                    {
                        var container = new ContainerElement(c, i);
                        container.Initialize(bp, ss);
                        return container;
                    };
                }
                return ExecutableElementFactory.Create(valueInfo);
            }

            // Every info that reaches here must implement IExecutableInfo, or this cast throws. A
            // calculated field is built as executable even if it is also a field.
            if (((IExecutableInfo) valueInfo).IsCalculatedField)
            {
                return ExecutableElementFactory.Create(valueInfo);
            }

            if (valueInfo is IFieldInfo)
            {
                if (valueInfo.DataType.ValueClass == ValueClass.Primitive)
                {
                    return PrimitiveElementFactory.Create(valueInfo);
                }

                // Collections are checked before the fallback, so a collection-typed field gets a
                // CollectionElement rather than a ContainerElement.
                if (valueInfo.DataType is ICollectionInfo)
                {
                    return (c, i, bp, ss) =>
                    {
                        var field = new CollectionElement(c, i);
                        field.Initialize(bp, ss);
                        return field;
                    };
                }

                return (c, i, bp, ss) =>
                {
                    var container = new ContainerElement(c, i);
                    container.Initialize(bp, ss);
                    return container;
                };
            }
            if (valueInfo.DataType.IsContainer)
            {
                return (c, i, bp, ss) =>
                {
                    var container = new ContainerElement(c, i);
                    container.Initialize(bp, ss);
                    return container;
                };
            }
            // Non-field, non-container infos fall through to an executable element.
            return ExecutableElementFactory.Create(valueInfo);
        }
    }
}
