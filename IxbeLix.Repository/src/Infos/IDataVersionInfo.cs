/*
 * A versioned data source: a default-version flag, creation and effective dates, a version name,
 * an integer cache timeout and a data source name.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IDataVersionInfo : IDataInfo, IInfo
    {
        bool IsDefaultVersion { get; }
        DateTime CreatedAsOfDate { get; }
        DateTime EffectiveAsOfDate { get; }
        string VersionName { get; }
        int CacheTimeout { get; }
        string DataSourceName { get; }
    }
}
