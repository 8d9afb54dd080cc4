/*
 * Builds a table info from an authored table definition and describes it. Load_TableDef checks the
 * settings and picks the linked or the inline loader. Each loader creates the TableInfo, a default
 * version and one version per active authored version, and fills each through the PopulateVersion
 * overload for its version type. It then builds a row collection type from the columns shared by
 * the inline DataTables and sets it as the table's return data type. The table's icon follows its
 * default version.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class TableInfo : VersionableDataInfo, ITableInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region GetIconName
		/// <summary>
		/// A linked table thus shows "DatabaseTable" and an inline one shows "InlineTable";
		/// "DatabaseTable" is also the fallback while no default version is set.
		/// </summary>
		protected override string GetIconName()
		{
			return (this.DefaultVersion != null)
				? ((IVisualDisplayInfo)this.DefaultVersion).TreeIconName
				: "DatabaseTable";
		}
		#endregion

		#region LoadEngine extensions

		internal class TableDefLoader
		{
			#region Load_TableDef
			/// <summary>
			/// Missing settings are recorded as an authoring error and nothing is built. Any source
			/// type other than linked or inline is recorded as an error too.
			/// </summary>
			internal static void Load_TableDef(InfoLoadEngine engine, TableDef tableDef)
			{
				if (tableDef.TableSettings == null)
				{
					BuildErrorMessage msg = AuthoringErrorMessages.Factory.TableSettingsAreNull(tableDef.Name);
			
					engine.RecordAuthoringError(tableDef, msg);
					return;
				}

				switch (tableDef.TableSettings.TableSourceType)
				{
					case TableSourceType.LinkedTable:
						Load_TableDef_Linked(engine, tableDef);
						break;
					case TableSourceType.Inline:
						Load_TableDef_Inline(engine, tableDef);
						break;
					default:
						BuildErrorMessage msg = AuthoringErrorMessages.Factory.UnexpectedDataTableSourcetype(tableDef.TableSettings.TableSourceType.ToString());

						engine.RecordAuthoringError(tableDef, msg);
						break;
				}
			}
			#endregion

			/// <summary>
			/// Name and CLR type of a shared column, kept for building the row container's fields.
			/// </summary>
			private class DataColumnStructure
			{
				public string ColumnName;
				public Type DataType;
			}

			// Finding intersection of column names and types, to be used for data container members
			private static DataColumnStructure[] GetDistinctColumns(TableDef tableDef)
			{
				// Only inline tables contribute columns. When the settings have no InlineDataTable
				// the result is empty, and the row container gets no fields. Version tables are
				// taken from every authored version, not only the active ones used to build
				// versions.
				var allDataTables = new List<DataTable>();
				var matchingColumns = new List<DataColumn>();
				if (tableDef.TableSettings.InlineDataTable != null)
				{
					allDataTables.Add(tableDef.TableSettings.InlineDataTable);

					if (tableDef.TableSettings.Versions.Count > 0)
						allDataTables.AddRange(tableDef.TableSettings.Versions.Select(item => ((TableSettings) item.ExceptionValue).InlineDataTable));

					if (allDataTables.Count == 0)
						return new DataColumnStructure[0];

					// A column of the first (default) table is kept only if every table has a
					// column of that name with the same DataType. Example: a default table with
					// Id:Int32 and Name:String plus a version with Id:Int32 and Name:Int32 keeps
					// only Id.
					foreach (DataColumn column in allDataTables.First().Columns)
					{
						bool colMatches = true;
						foreach (DataTable table in allDataTables)
						{
							DataColumn match = table.Columns[column.ColumnName];
							if (match == null || match.DataType != column.DataType)
								colMatches = false;
						}

						if (colMatches)
							matchingColumns.Add(column);
					}
				}
				return matchingColumns.Select(item => new DataColumnStructure {ColumnName = item.ColumnName, DataType = item.DataType}).ToArray();
			}

			#region Load_TableDef_Inline
			/// <summary>
			/// Follows the same steps as the linked loader, but builds InlineTableVersionInfo
			/// versions whose rows come from each settings' InlineDataTable. The row container is
			/// set as the return data type without being added to the rule app's data types here.
			/// </summary>
			private static void Load_TableDef_Inline(InfoLoadEngine engine, TableDef tableDef)
			{
				TableSettings tableSettingsDef = tableDef.TableSettings;

				TableInfo tableInfo = engine.RuleAppInfo.DataInfos.AddNew<TableInfo>();
				engine.CreateSourceDefInfo(tableDef, tableInfo);
				tableInfo.Name = tableDef.Name;

				InlineTableVersionInfo versionInfo = engine.NewInfo<InlineTableVersionInfo>();
				tableInfo.DefaultVersion = versionInfo;
				PopulateVersion(engine, versionInfo, tableSettingsDef, null);
				tableInfo.DefaultVersion.Name = string.Format("{0}.Default", tableDef.Name);


				// The default version counts as the first, so authored versions are numbered from
				// 2. A table "Rates" with two active versions yields "Rates.Default", "Rates.v2"
				// and "Rates.v3".
				int v = 2;
				foreach (RuleVersion versionDef in tableDef.TableSettings.Versions.GetActiveVersions(engine))
				{
					var curTableSettingsDef = versionDef.ExceptionValue as TableSettings;

					InlineTableVersionInfo curVersionInfo = tableInfo.Versions.AddNew<InlineTableVersionInfo>();
					PopulateVersion(engine, curVersionInfo, curTableSettingsDef, versionDef);
					curVersionInfo.Name = string.Format("{0}.v{1}", tableDef.Name, v++);
				}

				tableInfo.ReturnDataType = CreateTableDataContainer(engine, tableInfo, GetDistinctColumns(tableDef));
			}
			#endregion

			/// <summary>
			/// Creates the "Data.&lt;table&gt;" collection type and its "Data.&lt;table&gt;.Row"
			/// member container, with one field per shared column. Each column's CLR type name and
			/// enum flag are resolved to an info data type, for example "Int32" for a System.Int32
			/// column. A type that resolves to unknown throws a BuildException naming it.
			/// </summary>
			private static DataTypeInfo CreateTableDataContainer(InfoLoadEngine engine, TableInfo tableInfo, IEnumerable<DataColumnStructure> distinctColumns)
			{
				var result = engine.NewInfo<TableDataContainerInfo>();
				result.Name = "Data." + tableInfo.Name;

				result.SourceTableInfo = tableInfo;
				result.ValueClass = ValueClass.DataCollection;

				ContainerInfo memberContainer = engine.AddNewContainer<ContainerInfo>();
				memberContainer.Name = "Data." + tableInfo.Name + ".Row";
				memberContainer.ValueClass = ValueClass.DataCollectionMember;

				
				foreach (DataColumnStructure column in distinctColumns)
				{
					FieldInfo fieldInfo = memberContainer.Values.AddNewField();
					fieldInfo.Name = column.ColumnName;

					DataTypeInfo resolvedDataType = engine.DataTypes.ResolveCLRTypeToInfoDataType(engine, column.DataType.Name, column.DataType.GetTypeInfo().IsEnum);

					if (resolvedDataType.IsUnknownDataType)
						throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage(string.Format("Data type '{0}' is not supported as a data column type", column.DataType.Name)));

					fieldInfo.DataType = resolvedDataType;
				}

				result.MemberDataType = memberContainer;
				return result;
			}


			#region PopulateVersion
			/// <summary>
			/// Sets the version metadata first: dates and name from the authored version, or
			/// IsDefaultVersion with "(default)" when versionDef is null. It then sets the
			/// connection, source table name and cache duration in that order. Each failing check
			/// records its error and returns, leaving the later properties unset.
			/// </summary>
			private static void PopulateVersion(InfoLoadEngine engine, DatabaseTableVersionInfo versionInfo, TableSettings tableSettings, RuleVersion versionDef)
			{
				if (versionDef != null)
				{
					versionInfo.IsDefaultVersion = false;
					versionInfo.EffectiveAsOfDate = versionDef.EffectiveDate;
					versionInfo.CreatedAsOfDate = versionDef.CreatedAsOfDate;
					versionInfo.VersionName = versionDef.Name;
				}
				else
				{
					versionInfo.IsDefaultVersion = true;
					versionInfo.VersionName = "(default)";
				}

				DatabaseConnectionInfo connectionInfo;
				if (!engine.AuthoringErrorCheckers.Ensure_ResolveToDatabaseEndpointConnection(tableSettings, "DatabaseEndPointName", tableSettings.DatabaseEndPointName, out connectionInfo))
				{
					return;
				}
				versionInfo.Connection = connectionInfo;

				if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(tableSettings, "SourceTableName", tableSettings.SourceTableName))
				{
					return;
				}
				versionInfo.SourceTableName = tableSettings.SourceTableName;

				if (!engine.AuthoringErrorCheckers.Ensure_ValidCacheDuration(tableSettings, "CacheDuration", tableSettings.CacheDuration))
				{
					return;
				}
				versionInfo.CacheTimeout = tableSettings.CacheDuration;
			}
			#endregion

			#region PopulateVersion
			/// <summary>
			/// Sets the same metadata as the database overload. If the cache duration check fails
			/// it returns before DataTable is assigned, so that version holds no inline rows.
			/// </summary>
			private static void PopulateVersion(InfoLoadEngine engine, InlineTableVersionInfo versionInfo, TableSettings tableSettings, RuleVersion versionDef)
			{
				if (versionDef != null)
				{
					versionInfo.IsDefaultVersion = false;
					versionInfo.EffectiveAsOfDate = versionDef.EffectiveDate;
					versionInfo.CreatedAsOfDate = versionDef.CreatedAsOfDate;
					versionInfo.VersionName = versionDef.Name;
				}
				else
				{
					versionInfo.IsDefaultVersion = true;
					versionInfo.VersionName = "(default)";
				}

				if (!engine.AuthoringErrorCheckers.Ensure_ValidCacheDuration(tableSettings, "CacheDuration", tableSettings.CacheDuration))
				{
					return;
				}
				versionInfo.CacheTimeout = tableSettings.CacheDuration;

				versionInfo.DataTable = tableSettings.InlineDataTable;
			}
			#endregion

			#region Load_TableDef_Linked
			/// <summary>
			/// Unlike the inline loader, this also adds the row collection type to the rule app's
			/// data types before setting it as the return type. Columns still come from
			/// GetDistinctColumns, which reads only inline tables.
			/// </summary>
			private static void Load_TableDef_Linked(InfoLoadEngine engine, TableDef tableDef)
			{
				TableSettings tableSettingsDef = tableDef.TableSettings;

				TableInfo tableInfo = engine.RuleAppInfo.DataInfos.AddNew<TableInfo>();
				engine.CreateSourceDefInfo(tableDef, tableInfo);
				tableInfo.Name = tableDef.Name;

				DatabaseTableVersionInfo versionInfo = engine.NewInfo<DatabaseTableVersionInfo>();
				tableInfo.DefaultVersion = versionInfo;
				PopulateVersion(engine, versionInfo, tableSettingsDef, null);
				tableInfo.DefaultVersion.Name = string.Format("{0}.Default", tableDef.Name);

				int v = 2;
				foreach (RuleVersion versionDef in tableDef.TableSettings.Versions.GetActiveVersions(engine))
				{
					TableSettings curTableSettingsDef = versionDef.ExceptionValue as TableSettings;

					DatabaseTableVersionInfo curVersionInfo = tableInfo.Versions.AddNew<DatabaseTableVersionInfo>();
					PopulateVersion(engine, curVersionInfo, curTableSettingsDef, versionDef);
					curVersionInfo.Name = string.Format("{0}.v{1}", tableDef.Name, v++);
				}

				DataTypeInfo dataCollection = CreateTableDataContainer(engine, tableInfo, GetDistinctColumns(tableDef));
				engine.RuleAppInfo.DataTypes.Add(dataCollection);
				tableInfo.ReturnDataType = dataCollection;
			}
			#endregion
		}
		#endregion
	}
}
