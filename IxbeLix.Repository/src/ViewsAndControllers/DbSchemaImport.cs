using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.Utilities;

namespace IxbeLix.Common.Rules
{
	/// <summary>
	/// Reads the tables, columns, keys and foreign keys of a database over OLE DB and turns them
	/// into entity infos: one entity a table, one field a column, and, when asked, a collection
	/// field on the parent table for each foreign key. The schema is also kept as a data set XSD.
	/// </summary>
	internal sealed class DbSchemaImport
	{
		/// <summary>
		/// A column counts as writable when either flag is set: flags 0x4, 0x8 or 0xC give
		/// writable; 0x1 gives read-only.
		/// </summary>
		private const long ColumnFlagWrite = 0x4;
		private const long ColumnFlagWriteUnknown = 0x8;

		/// <summary>
		/// selectedItems names the tables to select; null or empty selects every table. With
		/// importFields false only the tables are listed.
		/// </summary>
		public EntityDefsInfo ImportOleDbSchema(string connectionString, EntityDefInfo[] selectedItems, bool importFields, bool ignoreReadonlySettings, bool createChildFields)
		{
			var notes = new List<string>();
			var result = new EntityDefsInfo();
			var dataSet = new DataSet();
			var entityInfos = new List<object>();

			using (var connection = new OleDbConnection(connectionString))
			{
				connection.Open();
				DataTable tables = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
				foreach (DataRow tableRow in tables.Rows)
				{
					string tableType = tableRow["TABLE_TYPE"] as string;
					// Only tables and views are imported. A DBNull type gives null and is skipped.
					if (tableType != "TABLE" && tableType != "VIEW")
						continue;

					string tableName = (string)tableRow["TABLE_NAME"];
					// Unselected tables are still listed and, with importFields, still read into
					// the data set.
					bool isSelected = selectedItems == null || selectedItems.Length == 0 || selectedItems.Any(item => item.MappedSourceEntityName == tableName);
					var entityInfo = new EntityDefInfo(tableName, tableName, null, isSelected);
					entityInfos.Add(entityInfo);
					result.EntityDefInfos.Add(entityInfo);

					if (importFields)
						dataSet.Tables.Add(ImportTable(connection, tableName, entityInfo, ignoreReadonlySettings, notes));
				}

				if (importFields)
				{
					// Relations need every table in the data set first, so they are read after the
					// table loop.
					ImportRelations(connection, dataSet, entityInfos, createChildFields, notes);
					result.XmlSchemaString = dataSet.GetXmlSchema();
				}
			}

			if (importFields && createChildFields)
				DataSetUtility.FindAndConvert1To1Relationships(dataSet, result);

			result.Notes = notes.ToArray();
			result.LastImportDateTime = DateTime.Now;
			return result;
		}

		private static DataTable ImportTable(OleDbConnection connection, string tableName, EntityDefInfo entityInfo, bool ignoreReadonlySettings, List<string> notes)
		{
			var table = new DataTable(tableName);
			DataTable columns = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, tableName, null });
			// Columns are ordered by ORDINAL_POSITION so the data table keeps the database's
			// column order.
			foreach (DataRow columnRow in columns.Rows.Cast<DataRow>().OrderBy(row => Convert.ToInt64(row["ORDINAL_POSITION"])))
			{
				string columnName = (string)columnRow["COLUMN_NAME"];
				var dbType = (OleDbType)Convert.ToInt32(columnRow["DATA_TYPE"]);
				Type clrType = SchemaUtils.GetClrDataType(dbType, columnName, notes);
				// A type with no CLR mapping leaves the column out of both the data table and the
				// fields.
				if (clrType == null)
					continue;

				// Missing flags are treated as writable.
				long flags = columnRow["COLUMN_FLAGS"] is DBNull ? ColumnFlagWrite : Convert.ToInt64(columnRow["COLUMN_FLAGS"]);
				// With ignoreReadonlySettings, every column is writable whatever its flags.
				bool readOnly = !ignoreReadonlySettings && (flags & (ColumnFlagWrite | ColumnFlagWriteUnknown)) == 0;
				table.Columns.Add(new DataColumn(columnName, clrType) { ReadOnly = readOnly });

				DataType dataType = SchemaUtils.CnvFromClrType(clrType, dbType, columnName);
				// Such a column stays in the data table and its XSD but gets no field.
				if (dataType == DataType.None)
				{
					notes.Add("No field type for col " + columnName + " of table " + tableName + ", ignoring");
					continue;
				}
				entityInfo.Fields.Add(new FieldDefInfo(tableName, columnName, dataType, columnName) { ReadOnly = readOnly });
			}

			DataTable primaryKeys = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, null, tableName });
			// Key columns dropped for their type are not found, and the null filter drops them
			// from the key.
			table.PrimaryKey = primaryKeys.Rows.Cast<DataRow>()
				.OrderBy(row => Convert.ToInt64(row["ORDINAL"]))
				.Select(row => table.Columns[(string)row["COLUMN_NAME"]])
				.Where(column => column != null)
				.ToArray();
			return table;
		}

		/// <summary>
		/// Each foreign key becomes a relation in the data set and, with createChildFields, a
		/// collection field on the parent entity holding the child entity, named in the plural.
		/// </summary>
		private static void ImportRelations(OleDbConnection connection, DataSet dataSet, List<object> entityInfos, bool createChildFields, List<string> notes)
		{
			DataTable foreignKeys = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Foreign_Keys, null);
			// Rows are grouped per key and table pair, so a composite key yields one relation.
			var keyRows = foreignKeys.Rows.Cast<DataRow>()
				.GroupBy(row => new { Name = row["FK_NAME"] as string, Parent = (string)row["PK_TABLE_NAME"], Child = (string)row["FK_TABLE_NAME"] });
			foreach (var key in keyRows)
			{
				// Only tables skipped for their type are missing here.
				DataTable parentTable = dataSet.Tables[key.Key.Parent];
				DataTable childTable = dataSet.Tables[key.Key.Child];
				if (parentTable == null || childTable == null)
					continue;

				// Ordering by ORDINAL pairs parent and child columns position by position.
				var ordered = key.OrderBy(row => Convert.ToInt64(row["ORDINAL"])).ToArray();
				DataColumn[] parentColumns = ordered.Select(row => parentTable.Columns[(string)row["PK_COLUMN_NAME"]]).ToArray();
				DataColumn[] childColumns = ordered.Select(row => childTable.Columns[(string)row["FK_COLUMN_NAME"]]).ToArray();
				if (parentColumns.Contains(null) || childColumns.Contains(null))
				{
					notes.Add("Foreign key " + key.Key.Name + " from " + key.Key.Child + " to " + key.Key.Parent + " uses unsupported columns, ignoring");
					continue;
				}
				// Without a key name the relation is named Parent_Child, e.g. "Orders_Lines". No
				// constraints are created.
				dataSet.Relations.Add(key.Key.Name ?? key.Key.Parent + "_" + key.Key.Child, parentColumns, childColumns, false);

				if (!createChildFields)
					continue;

				EntityDefInfo parentEntity = SchemaUtils.GetEntityInfoForTbl(entityInfos, key.Key.Parent);
				EntityDefInfo childEntity = SchemaUtils.GetEntityInfoForTbl(entityInfos, key.Key.Child);
				// When a child reference already exists, no second collection field is added for
				// the same parent and child.
				if (SchemaUtils.ChildRefExists(parentEntity.Fields, childEntity.Name))
					continue;

				parentEntity.Fields.Add(new FieldDefInfo(parentEntity.Name, SchemaUtils.GetPluralName(childEntity.Name), DataType.Entity, childEntity.MappedSourceEntityName)
				{
					DataTypeEntityName = childEntity.Name,
					IsCollection = true
				});
			}
		}
	}
}
