/*
 * Declares the store a rule application build works against. It creates, fetches and queries infos
 * by id or type, and exposes containers, values, errors and XML schema sets. It also tracks build
 * state per info id and persists through SaveChanges.
 */
using System;
using System.Linq;
using System.Xml.Schema;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal interface IRuleAppInfoProvider
    {
      /// <summary>
      /// In all three generic members, T must be a reference type that implements IInfo.
      /// </summary>
      T NewInfo<T>() where T : class, IInfo;
      T GetInfo<T>(int infoId) where T : class, IInfo;
      IQueryable<T> GetInfos<T>() where T : class, IInfo;

      RuleApplicationInfo RuleApplicationInfo { get; }
      IQueryable<ContainerInfo> Containers { get; }

      SourceDefInfo GetSourceDefInfo(Guid defGuid);

      IQueryable<ValueInfo> GetValuesOfDataType(DataTypeInfo dataTypeInfo);

      RuleApplicationDef GetRuleApplicationDef();

      bool HasErrors { get; }
      IQueryable<BuildErrorInfo> Errors { get; }
      bool IsBuilt(int infoId);
      /// <summary>
      /// IsBuilding, StartedBuilding and CompletedBuilding each take an info id, so build state is
      /// recorded per info rather than for the whole application.
      /// </summary>
      bool IsBuilding(int infoId);
      void StartedBuilding(int infoId);
      void CompletedBuilding(int infoId);
      void SaveChanges();
      XmlSchemaSet GetXmlSchemaDefSchemaSet(string xmlSchemaDefName);

      InfoUsageTable GetInfoUsageTable();

      int GetNextValueLoadSeq();
    }
}
#pragma warning restore 1591
