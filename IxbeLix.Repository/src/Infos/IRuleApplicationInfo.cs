/*
 * Declares the read-only view of a built rule application. It exposes the application's identity
 * and source definition, and collections of data types, CLR types, libraries, categories, data
 * infos and external assemblies. It also gives run limits, the error policy and build output, plus
 * lookups of containers, categories, schema end points and infos by name or id. The underlying
 * provider is reached through InfoDataProvider.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.DecisionTables;
using System.Diagnostics;
using System.Linq.Expressions;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRuleApplicationInfo : IInfo
    {
      ISourceDefInfo SourceDefInfo { get; }
      string Name { get; }
      Guid RuleApplicationInfoUniqueId { get; }
      IRuleApplicationInfoDataTypesCollection DataTypes { get; }
      /// <summary>
      /// Each collection has a matching _HasMembers flag, so callers can test for members without
      /// enumerating it; the same pairing repeats for the collections below.
      /// </summary>
      bool DataTypes_HasMembers { get; }
      IRuleApplicationInfoCLRTypesCollection CLRTypes { get; }
      bool CLRTypes_HasMembers { get; }
      IRuleApplicationInfoUdfLibrariesCollection UdfLibraries { get; }
      bool UdfLibraries_HasMembers { get; }
      IRuleApplicationInfoCategoriesCollection Categories { get; }
      bool Categories_HasMembers { get; }
      IRuleApplicationInfoDataInfosCollection DataInfos { get; }
      bool DataInfos_HasMembers { get; }
      IRuleApplicationInfoExternalAssembliesCollection ExternalAssemblies { get; }
      bool ExternalAssemblies_HasMembers { get; }
      IVersionSelectionFormulasInfo VersionSelectionFormulas { get; }
      IRuleApplicationInfoErrorsCollection Errors { get; }
      bool Errors_HasMembers { get; }
      IRuleApplicationInfoWarningsCollection Warnings { get; }
      bool Warnings_HasMembers { get; }
      TimeSpan ExecutionTimeout { get; }
      /// <summary>
      /// MaxCycleCount and ExecutionTimeout are the two run limits exposed here. The long type
      /// allows cycle counts beyond the int range.
      /// </summary>
      long MaxCycleCount { get; }
      bool EnableXsdValidationOnInternalSchema { get; }
      bool SchemaEndPointXmlInfos_HasMembers { get; }
      RuntimeErrorHandlingPolicy RuntimeErrorHandlingPolicy { get; }
      IRuleAppInfoProvider InfoDataProvider { get; }

      bool HasErrors { get; }
      bool HasEvalExpressions { get; }

      /// <summary>
      /// Builds an eval info for an expression string, resolved in the given container context and
      /// validated against the given platform.
      /// </summary>
      IEvalInfo MakeEvalInfoForExpression(IContainerInfo context, string expression, PlatformValidation platform);

      RuleApplicationInfo.RuleApplicationInfoDebug Debug { get; }

      RuleApplicationDef GetRuleApplicationDef();
      IEnumerable<string> GetExternalAssemblyNames();
      IInfo GetInfoById(int infoId);
      IContainerInfo GetEntity(string name);
      IContainerInfo GetIndependentRuleset(string name);
      IContainerInfo GetDecision(string name);
      ICategoryInfo GetCategory(string name);
      IContainerInfo GetContainerByName(string name);
      ISchemaEndPointXmlInfo GetSchemaEndPointXmlInfo(string name);
      /// <summary>
      /// Follows the try pattern: the return value says whether the path resolved, and the result
      /// arrives in the out parameter.
      /// </summary>
      bool TryResolveToRulesetInfoByAbsolutePattern(string ruleSetPath, out RuleSetInfo ruleSetInfo);
      string BuildLog { get; }
      bool RefreshesFields { get; }
      IEnumerable<IContainerInfo> GetContainerInfos();
    }
}
#pragma warning restore 1591
