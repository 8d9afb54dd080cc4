/*
 * Container that returns child value infos from a method and exposes child logic, excluding
 * parameters, as a property, along with its names.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface ILogicElementsContainerInfo : IInfo, Info
    {
        IEnumerable<IValueInfo> GetChildElements();

        IEnumerable<ILogicInfo> ChildLogicElements_ExcludingParameters { get; }

        string FullName { get; }

        string Name { get; }
    }
}
