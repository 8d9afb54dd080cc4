/*
 * Versioned logic: an eval for the active version index, a field for the active version name, the
 * version count and names, the default logic, and logic selected by int version index.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal interface ILogicVersionSetInfo : ILogicInfo, IValueInfo, IInfo, Info, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo ActiveVersionIndexEvalInfo { get; }

        IFieldInfo ActiveVersionNameFieldInfo { get; }

        int VersionCount { get; }

        bool HasVersions { get; }

        IEnumerable<string> GetVersionNames();

        string DefaultVersionName { get; }

        IEnumerable<ILogicInfo> DefaultLogic { get; }

        IEnumerable<ILogicInfo> VersionedLogic(int versionIndex);
    }
}
