/*
 * Logic element whose only own member is a sequence of inner logic.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface IPassthruLogicContainerInfo : ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEnumerable<ILogicInfo> InnerLogic { get; }
    }
}
