/*
 * Info tied to a source def, which can be read, replaced through SetSourceDefInfo, and identified
 * by Guid; it uses the concrete SourceDefInfo type.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos
{
    internal interface IDefInfo : IInfo
    {
        SourceDefInfo SourceDefInfo { get; }
        void SetSourceDefInfo(SourceDefInfo sourceDefInfo);
        Guid SourceDefGuid { get; }
    }
}
