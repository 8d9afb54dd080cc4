using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.ComponentModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Common.Utilities;
using IxbeLix.Shared;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The Table settings.
	/// </summary>
	/// <include file='RepositoryCommentsShared.xml' path='comments/class/*'/>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class TableSettings : RuleExceptionValue
	{
		//
		// local consts
		//
		internal const int CacheDurationDefaultSec = 300;

		//
		// local members
		//
		private int _cacheDuration = CacheDurationDefaultSec;
		private string _databaseEndpointName = "";
		private string _sourceTableName = "";
		private DataSet _inlineDataSet;
		private TableSourceType _tableSourceType;
		private String _filter = "";

		///<summary>
		///Class constructor.
		///</summary>
		///<include file='RepositoryCommentsShared.xml' path='comments/ctor/*'/>
		public TableSettings()
		{
		}

		/// <summary>
		/// Cache duration in seconds (300 default).
		/// </summary>        
		public int CacheDuration
		{
			get
			{
				return _cacheDuration;
			}
			set
			{
				_cacheDuration = value;
				OnPropertyChanged("CacheDuration");
			}
		}

		/// <summary>
		/// Indicates whether <see cref="CacheDuration"/> has
		/// been set to some value other than the default.
		/// </summary>
		[XmlIgnore]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CacheDurationSpecified
		{
			// XmlSerializer writes CacheDuration only when this is true, so a value of 300 is
			// never emitted. The setter is empty because the serializer may set it during reads
			// and the value is always derived.
			get { return _cacheDuration != CacheDurationDefaultSec; }
			// ReSharper disable once ValueParameterNotUsed
			set { }
		}

		/// <summary>
		/// Name of the source table in the database or the name of the inline DataSet's DataTable.
		/// </summary>
		[XmlAttribute]
		public string SourceTableName
		{
			get
			{
				return _sourceTableName;
			}
			set
			{
				_sourceTableName = value;
				OnPropertyChanged("SourceTableName");
			}
		}

		/// <summary>
		/// The core DataSet that may contain zero or more inline DataTables.
		/// </summary>
		public DataSet InlineDataSet
		{
			get
			{
				// Created on first read, so this getter never returns null and callers need no
				// null check.
				if (_inlineDataSet == null)
				{
					_inlineDataSet = new DataSet();
				}
                // Unit tests and API clients may gain access while no DocRef is set
                if (ThisRuleApp != null && ThisRuleApp.SerializeInProgress)
				{
					// While the rule app is serializing, dates are cut to midnight and pending
					// changes are accepted, so the written data holds only current values.
					RemoveTimeAndTzPortionsAndSetDateTimeModeIfNec(_inlineDataSet);
                    _inlineDataSet.AcceptChanges();
                }
				return _inlineDataSet;
			}
			set
			{
				// SchemaChanged is raised only when a different DataSet instance is assigned.
				// Reassigning the same instance skips the event but still runs the change handling
				// below.
				if (ReferenceEquals(_inlineDataSet, value) == false)
				{
					_inlineDataSet = value;
					if (_inlineDataSet != null)
					{
						RemoveTimeAndTzPortionsAndSetDateTimeModeIfNec(_inlineDataSet);
					}
					var args = new RuleRepositoryDefChangeEventArgs(this);
					OnSchemaChanged(args);
				}
				// Important not to clear the change tracking from this path in that the resulting element fingerprint would look the same.
				if (_inlineDataSet != null && _inlineDataSet.HasChanges())
				{
					// This must run before AcceptChanges. The column delta reads each modified
					// row's Original version, and AcceptChanges discards it.
					HandleIndirectValueListRefactor(_inlineDataSet);
					_inlineDataSet.AcceptChanges();
				}
			}
		}

		protected override string ValidateProperty(string name)
		{
			string result = null;
			if (name == "SourceTableName")
			{
				if (string.IsNullOrEmpty(SourceTableName))
				{
					result = "Table name is required.";
				}
			}
			else if (name == "CacheDuration")
			{
				// A negative value is rejected only when it differs from the default; zero passes.
				if (CacheDurationSpecified && CacheDuration < 0)
				{
					result = "Cache duration must be a positive number.";
				}
			}
			else
			{
				result = base.ValidateProperty(name);
			}

			return result;
		}

		[Obfuscation]
		internal static void RemoveTimeAndTzPortionsIfNec(XmlNode dsXml)
		{
			// Only a full date-time with a numeric offset matches. For example
			// "2020-05-01T13:45:00+02:00" becomes "2020-05-01T00:00:00". Values ending in "Z" or
			// with no offset are left unchanged.
			var regex = new Regex(@"^([0-9]{4}-[0-9]{2}-[0-9]{2})T[0-9]{2}:[0-9]{2}:[0-9]{2}[\+-][0-9]{2}:[0-9]{2}$");
			var fieldNames = new List<string>();
			// The first pass collects the names of schema element declarations whose type ends in
			// ":dateTime". The second pass rewrites every element with those names anywhere in the
			// document.
			foreach (XmlNode fieldNode in dsXml.SelectNodes("//*[local-name()='element']"))
			{
				if (fieldNode.Attributes["type"] != null && fieldNode.Attributes["type"].Value.EndsWith(":dateTime") && fieldNode.Attributes["name"] != null)
				{
					fieldNames.Add(fieldNode.Attributes["name"].Value);
				}
			}

			foreach (string fieldName in fieldNames)
			{
				// The field name is concatenated into the XPath, so a name that is not a valid
				// XPath step makes SelectNodes throw.
				foreach (XmlNode fieldNode in dsXml.SelectNodes("//" + fieldName))
				{
					// A value with no offset does not match the pattern and is kept as is.
					fieldNode.InnerText = regex.Replace(fieldNode.InnerText, "$1T00:00:00");
				}
			}
		}

		[Obfuscation]
		internal static void RemoveTimeAndTzPortionsIfNec(XElement dsXml)
		{
			var regex = new Regex(@"^([0-9]{4}-[0-9]{2}-[0-9]{2})T[0-9]{2}:[0-9]{2}:[0-9]{2}[\+-][0-9]{2}:[0-9]{2}$");
			var fieldNames = new List<string>();
			// Same two-pass rule as the XmlNode overload, matching on local name only when finding
			// schema declarations.
			foreach (XElement fieldNode in dsXml.Descendants().Where(element => element.Name.LocalName == "element"))
			{
				XAttribute attribute = fieldNode.Attribute("type");
				if (attribute != null && attribute.Value.EndsWith(":dateTime"))
				{
					XAttribute nameAttribute = fieldNode.Attribute("name");
					if (nameAttribute != null)
					{
						fieldNames.Add(nameAttribute.Value);
					}
				}
			}

			foreach (string fieldName in fieldNames)
			{
				// Can't call SelectNodes: accepts only a valid XPath string
				// ReSharper disable once AssignNullToNotNullAttribute
				foreach (XElement fieldNode in dsXml.Descendants(fieldName))
				{
					// Descendants(fieldName) builds an XName with no namespace, so only
					// unqualified elements with that name are rewritten.
					fieldNode.Value = regex.Replace(fieldNode.Value, "$1T00:00:00");
				}
			}
		}

		/// <summary>
		/// Mutates the specified DataSet to set all DataTable DateTime columns to DateTimeMode.Unspecified and then
		/// modifies any DateTime values (into midnight) to maintain repo-serialized compatibility.
		/// </summary>
		[Obfuscation]
		internal static void RemoveTimeAndTzPortionsAndSetDateTimeModeIfNec(DataSet ds)
		{
			foreach (DataTable dt in ds.Tables)
			{
				var dateTimeColumns = new List<DataColumn>();
				foreach (DataColumn dc in dt.Columns)
				{
					if (dc.DataType == typeof(DateTime))
					{
						// Unspecified mode stops the DataSet from shifting values by time zone
						// when it is serialized or read.
						dc.DateTimeMode = DataSetDateTime.Unspecified;
						dateTimeColumns.Add(dc);
					}
				}

				if (dateTimeColumns.Count > 0)
				{
					foreach (DataRow row in dt.Rows)
					{
						foreach (var col in dateTimeColumns)
						{
							if (!row.IsNull(col))
							{
								var val = (DateTime) row[col];
								// Keeps only the date. For example 2020-05-01 13:45 becomes
								// 2020-05-01 00:00 with Kind Unspecified.
								var newVal = new DateTime(val.Year, val.Month, val.Day, 0, 0, 0, DateTimeKind.Unspecified);
								if (val != newVal)
								{
                                    // Accepting an unchanged row right away keeps this normalization
                                    // from looking like a user edit; a row the user edited keeps its
                                    // pending change for the setter's value-list refactoring.
                                    bool wasUnchanged = row.RowState == DataRowState.Unchanged;
									row[col] = newVal;
                                    if (wasUnchanged)
                                        row.AcceptChanges();
								}
							}
						}
					}
				}
			}
		}

		private void HandleIndirectValueListRefactor(DataSet set)
		{
            RuleApplicationDef ruleApp = GetRuleApp();
			if (ruleApp != null)
			{
				var lists = new List<SqlValueListDef>();
				// Derived lists are matched on the parent's name when there is a parent, otherwise
				// on this element's own name.
				CollectDerivedLists((Parent == null) ? Name : Parent.Name, ruleApp.DataElements, lists);
				if (lists.Count > 0)
				{
                    // Only the first table is compared against the derived lists' value columns.
                    DataTable table = set.Tables[0];
					ListValuesChangedRefactorEventArgs refactorEvent = null;
					for (int k = 0; k < lists.Count; k++)
					{
						List<Pair<string>> changes;
						// changes is always assigned, possibly empty, and never null.
						ComputeExistingColumnDelta(table, lists[k].ValueColumnName, out changes);

						if (changes.Count > 0)
						{
							// Deltas for several lists are chained into one event, so the rule app
							// handles a single refactor call.
							if (refactorEvent == null)
							{
								refactorEvent = new ListValuesChangedRefactorEventArgs(lists[k].Name, changes);
							}
							else
							{
								refactorEvent.Chain(new ListValuesChangedRefactorEventArgs(lists[k].Name, changes));
							}
						}
					}
					if (refactorEvent != null)
					{
                        ruleApp.HandleRuleRefactor(refactorEvent);
					}
				}
			}
		}

		private static void CollectDerivedLists(string sourceName, DataElementDefCollection dataElements, List<SqlValueListDef> items)
		{
			foreach (var def in dataElements)
			{
				if (def is DataFolderDef)
				{
					// Recursive call
					CollectDerivedLists(sourceName, ((DataFolderDef)def).DataElements, items);
				}
				else if (def is SqlValueListDef)
				{
					var list = (SqlValueListDef)def;
					if (list.SourceDataElementName == sourceName)
					{
						items.Add(list);
					}
				}
			}
		}

		[NonSerialized]
		private RuleRepositoryDefChangeEventHandler _schemaChanged;

		/// <summary>
		/// Occurs when the schema table's records are added, changed, or removed.
		/// </summary>
		public event RuleRepositoryDefChangeEventHandler SchemaChanged
		{
			add { _schemaChanged += value; }
			remove { _schemaChanged -= value; }
		}

		/// <summary>
		/// Raises the SchemaChanged event.
		/// </summary>
		/// <param name="e">A <see cref="RuleRepositoryDefChangeEventArgs"/> that contains the event data.</param>
		protected virtual void OnSchemaChanged(RuleRepositoryDefChangeEventArgs e)
		{
			_schemaChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Name of the "Is Primary Key" column in the DataTable returned by <see cref="GetInlineDataTableSchema"/> or accepted by <see cref="SetInlineDataTableSchema"/>.
		/// </summary>
		public static readonly string SchemaTableIsPkColName = "IsPk";
		/// <summary>
		/// Name of the "Column Name" column in the DataTable returned by <see cref="GetInlineDataTableSchema"/> or accepted by <see cref="SetInlineDataTableSchema"/>.
		/// </summary>
		public static readonly string SchemaTableColumnNameColName = "Column Name";
		/// <summary>
		/// Name of the "Column Datatype" column in the DataTable returned by <see cref="GetInlineDataTableSchema"/> or accepted by <see cref="SetInlineDataTableSchema"/>.
		/// </summary>
		public static readonly string SchemaTableTypeColName = "Type";

		/// <summary>
		/// Gets or sets the inline DataSet's first DataTable (zero-index).
		/// </summary>
		/// <remarks>
		/// When setting this property, if <see cref="InlineDataSet"/> already contains a DataTable at index 0, it will be replaced.
		/// Otherwise, a new DataTable will be added.
		/// </remarks>
		[XmlIgnore]
		public DataTable InlineDataTable
		{
			get
			{
				// Reading this property adds an empty table when none exists, so even a read
				// changes InlineDataSet.
				if (InlineDataSet.Tables.Count == 0)
				{
					InlineDataSet.Tables.Add();
				}
				return InlineDataSet.Tables[0];
			}
			set
			{
				if (InlineDataSet.Tables.Count == 0)
				{
					InlineDataSet.Tables.Add(value);
				}
				else
				{
					InlineDataSet.Tables.RemoveAt(0);
					// DataTableCollection has no Insert, so the other tables are added back after
					// the new one to keep it at index 0.
					var others = InlineDataSet.Tables.Cast<DataTable>().ToArray();
					InlineDataSet.Tables.Clear();
					InlineDataSet.Tables.Add(value);
					InlineDataSet.Tables.AddRange(others);
				}
			}
		}

		/// <summary>
		/// Returns a non-persistent DataTable that defines this instance's inline DataTable schema.
		/// </summary>
		/// <returns>A DataTable with columns defining the inline DataTable's columns, as well as their data types and primary key status. There are no rows.</returns>
		/// <remarks>
		/// The DataTable returned by this method does not share memory with the inline DataTable (<see cref="InlineDataTable"/>).
		/// Modifications to this DataTable must be applied back via <see cref="SetInlineDataTableSchema"/>.
		/// </remarks>
		public DataTable GetInlineDataTableSchema()
		{
			var ds = new DataSet();
			// create the schema table's definition
			var dt = new DataTable();
			dt = ds.Tables.Add();
			// Case-sensitive, so column names that differ only by case are distinct primary-key
			// values.
			dt.CaseSensitive = true;
			dt.Columns.Add(SchemaTableIsPkColName, typeof(bool)).DefaultValue =  false;
			var colName = dt.Columns.Add(SchemaTableColumnNameColName);
			colName.AllowDBNull = false;
			// Keyed on column name, so adding two columns with the same name throws a
			// ConstraintException.
			dt.PrimaryKey = new[] {colName};
			var colDataType = dt.Columns.Add(SchemaTableTypeColName);
			// New schema rows default to the String data type and to not being a primary key.
			colDataType.DefaultValue =  DataType.String.ToString();
			colDataType.AllowDBNull = false;

			// populate the schema table
			foreach (DataColumn col in InlineDataTable.Columns)
			{
				// One row per column, in the inline table's column order.
				dt.Rows.Add(new object[] { GetIsPk(col), col.ColumnName, TypeUtils.GetEnumTypeEquivalentFromType(col.DataType, typeof(DataType)) });
			}

			return dt;
		}

		/// <summary>
		/// Accepts a DataTable that defines the schema, which replaces the inline DataTable's in <see cref="InlineDataTable"/>.
		/// </summary>
		/// <param name="dataTableSchema">A DataTable with rows defining the inline DataTable's columns, as well as their data types and primary key status.</param>
		/// <param name="clearPriorContents">Indicates whether to clear prior inline DataTable contents or attempt to copy over any rows from the prior DataTable. Copied rows will include only columns
		/// for which they have columns defined in the new schema.</param>
		/// <remarks>
		/// The data table schema must have a string column named as the static <see cref="SchemaTableColumnNameColName"/> string, a string column named as the <see cref="SchemaTableTypeColName"/> string,
		/// and a boolean column named as the <see cref="SchemaTableIsPkColName"/> string.
		/// </remarks>
		public void SetInlineDataTableSchema(DataTable dataTableSchema, bool clearPriorContents)
		{
			var ds = new DataSet();
			DataTable dtTable = ds.Tables.Add();
			dtTable.CaseSensitive = true;
			var primaryKeys = new List<DataColumn>();
			foreach (DataRow row in dataTableSchema.Rows)
			{
				var newCol = dtTable.Columns.Add(row[SchemaTableColumnNameColName].ToString(),
													TypeUtils.GetTypeFromEnumTypeEquivalent((Enum)Enum.Parse(typeof(DataType), row[SchemaTableTypeColName].ToString(), false)));
				if ((bool)row[SchemaTableIsPkColName])
				{
					// Primary key columns must not allow nulls.
					newCol.AllowDBNull = false;
					primaryKeys.Add(newCol);
				}
			}
			dtTable.PrimaryKey = primaryKeys.ToArray();

				// Rows are copied by column name. Columns dropped from the schema lose their data,
				// and a value that cannot convert to a new column type, or a duplicate key,
				// throws.
				if (!clearPriorContents)
				{
					foreach (DataRow oldRow in InlineDataTable.Rows)
					{
						DataRow newRow = dtTable.NewRow();
						foreach (DataColumn oldCol in InlineDataTable.Columns)
						{
							if (dtTable.Columns.Contains(oldCol.ColumnName))
							{
								newRow[oldCol.ColumnName] = oldRow[oldCol];
							}
						}
						dtTable.Rows.Add(newRow);
					}
				}
			// Assigning through the property raises SchemaChanged and runs the value-list refactor
			// check.
			InlineDataSet = ds;
		}
		private bool GetIsPk(DataColumn col)
		{
			foreach (DataColumn pkCol in col.Table.PrimaryKey)
			{
				// Matched by reference, not by name.
				if (ReferenceEquals(pkCol, col))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Name of the database end point, when database queries are executed.
		/// </summary>
		public string DatabaseEndPointName
		{
			get
			{
				return _databaseEndpointName;
			}
			set
			{
				_databaseEndpointName = value;
			}
		}

		/// <summary>
		/// A filter expression.
		/// </summary>        
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Filter
		{
			get
			{
				return _filter;
			}
			set
			{
				_filter = value;
			}
		}

	    public TableSourceType TableSourceType
	    {
	        get { return _tableSourceType; }
	        set
            {
                _tableSourceType = value;
            }
	    }

        /// <summary>
        /// Compares the original and the new string values of a modified column, captures any cases as a change pair
        /// where the value actually changed; adds any found to the output collection (which cannot be null).
        /// </summary>
        private static void ComputeExistingColumnDelta<T>(DataTable table, string columnName, out List<Pair<T>> changes)
        {
            changes = new List<Pair<T>>();
            Type type = typeof(T);
            // GetChanges returns null when no row is in the Modified state.
            DataTable modifiedTable = table.GetChanges(DataRowState.Modified);
            if (modifiedTable != null)
            {
                foreach (DataRow row in modifiedTable.Rows)
                {
                    var original = (T)Convert.ChangeType(row[columnName, DataRowVersion.Original], type);
                    var current = (T)Convert.ChangeType(row[columnName, DataRowVersion.Current], type);
                    // A pair is recorded only when both values are present and differ.
                    if (original != null && current != null && original.Equals(current) == false)
                    {
                        changes.Add(new Pair<T>(original, current));
                    }
                }
            }
        }
	}
}
