/*
 * Base for all value list infos, plus the loader that turns value list definitions into them. The
 * three Is…ValueList flags default to false, and each subclass overrides the one that matches it,
 * so callers can branch without type checks. ValueListDefLoader.Load_ValueListDef dispatches on
 * the definition type. Inline definitions become InlineValueListInfo; SQL definitions resolve
 * their named source and become a TableValueListInfo or a SqlQueryValueListInfo depending on what
 * that source is. Problems are recorded as authoring errors, and most of them end the load early;
 * an unknown definition type throws instead.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal abstract class ValueListInfo : DataInfo, IValueListInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		/// <summary>
		/// InlineValueListInfo overrides this to true; the other two flags follow the same pattern
		/// for table and query lists.
		/// </summary>
		public virtual bool IsInlineValueList
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsTableValueList
		{
			get
			{
				return false;
			}
		}

		public virtual bool IsQueryValueList
		{
			get
			{
				return false;
			}
		}

		internal class ValueListDefLoader
		{
			internal static void Load_ValueListDef(InfoLoadEngine engine, ValueLists.ValueListDef valueListDef)
			{
				if (valueListDef is ValueLists.InlineValueListDef)
				{
					Load_ValueListDef_Inline(engine, (ValueLists.InlineValueListDef) valueListDef);
				}
				else if (valueListDef is ValueLists.SqlValueListDef)
				{
					Load_ValueListDef_SqlQuery(engine, (ValueLists.SqlValueListDef) valueListDef);
				}
				else
				{
					// Any other definition type is a build failure rather than an authoring error,
					// raised as a BuildException that names the type.
					throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Loader not found for '" + valueListDef.GetType().Name + "'"));
				}
			}

			private static void Load_ValueListDef_Inline(InfoLoadEngine engine, ValueLists.InlineValueListDef valueListDef)
			{
				// The info is registered in DataInfos before any item is checked, so a duplicate
				// found later returns with the items added so far already in place.
				InlineValueListInfo inlineInfo = engine.RuleAppInfo.DataInfos.AddNew<InlineValueListInfo>();
				engine.CreateSourceDefInfo(valueListDef, inlineInfo);

				inlineInfo.Name = valueListDef.Name;

				// Both maps are keyed on text and hold the 1-based item position as a string,
				// which is used to cite the earlier item in duplicate errors.
				var values = new Dictionary<string, string>();
				var displayTexts = new Dictionary<string, string>();
				var currentIndex = 0;

				foreach (ValueLists.ValueListItemDef itemDef in valueListDef.Items)
				{
					currentIndex++;
					string currentValue = itemDef.Value;
					string currentDisplayText = itemDef.DisplayText;

					// A null value is treated as empty, so at most one item may have a null or
					// empty value.
					if (string.IsNullOrEmpty(currentValue))
					{
						currentValue = string.Empty;
					}
					if (values.ContainsKey(currentValue))
					{
						string existingIndex = null;
						values.TryGetValue(currentValue, out existingIndex);
						engine.RecordAuthoringError(valueListDef, AuthoringErrorMessages.Factory.ValueListItemValueIsNotUnique(currentValue, existingIndex, currentIndex.ToString()));
						return;
					}
					values.Add(currentValue, currentIndex.ToString());

					// A blank display text falls back to the value. For example, items (A, blank)
					// and (B, A) both end up displayed as A, so item 2 is rejected as a duplicate
					// of item 1.
					if (string.IsNullOrEmpty(currentDisplayText))
					{
						currentDisplayText = currentValue;
					}
					if (displayTexts.ContainsKey(currentDisplayText))
					{
						string existingIndex = null;
						displayTexts.TryGetValue(currentDisplayText, out existingIndex);
						engine.RecordAuthoringError(valueListDef, AuthoringErrorMessages.Factory.ValueListItemDisplayNameIsNotUnique(currentValue, existingIndex, currentIndex.ToString()));
						return;
					}
					displayTexts.Add(currentDisplayText, currentIndex.ToString());

					InlineValueListItemInfo newInlineValueListItemDefInfo = inlineInfo.Values.AddNew();
					newInlineValueListItemDefInfo.Value = currentValue;
					newInlineValueListItemDefInfo.DisplayName = currentDisplayText;
				}
			}

			private static void Load_ValueListDef_SqlQuery(InfoLoadEngine engine, ValueLists.SqlValueListDef valueListDef)
			{
				// Checks run in order: the source name is present, the source is found in
				// DataInfos, and the value column is present. The first failure records an error
				// and returns before anything is created.
				if (string.IsNullOrWhiteSpace(valueListDef.SourceDataElementName))
				{
					engine.RecordAuthoringError(valueListDef, "SourceDataElementName", AuthoringErrorMessages.Factory.PropertyIsBlank("ValueListSource"));
					return;
				}

				DataInfo sourceDataInfo = engine.RuleAppInfo.DataInfos[valueListDef.SourceDataElementName];

				if (sourceDataInfo == null)
				{
					engine.RecordAuthoringError(valueListDef, "SourceDataElementName", AuthoringErrorMessages.Factory.UnableToResolveValueListSource(valueListDef.SourceDataElementName));
					return;
				}
				if (string.IsNullOrWhiteSpace(valueListDef.ValueColumnName))
				{
					engine.RecordAuthoringError(valueListDef, "ValueColumn", AuthoringErrorMessages.Factory.PropertyIsBlank("ValueColumn"));
					return;
				}

				// The kind of the resolved source decides the info type; a source that is neither
				// a table nor a SQL query is reported as unresolvable.
				if (sourceDataInfo is TableInfo)
				{
					TableValueListInfo tableInfo = engine.RuleAppInfo.DataInfos.AddNew<TableValueListInfo>();
					engine.CreateSourceDefInfo(valueListDef, tableInfo);

					tableInfo.Name = valueListDef.Name;
					tableInfo.DisplayNameColumnName = valueListDef.DisplayNameColumnName;
					tableInfo.ValueColumnName = valueListDef.ValueColumnName;
					tableInfo.SourceTable = (TableInfo)sourceDataInfo;
				}
				else if (sourceDataInfo is SqlQueryInfo)
				{
					SqlQueryInfo queryInfo = (SqlQueryInfo)sourceDataInfo;

					SqlQueryValueListInfo queryValueListInfo = engine.RuleAppInfo.DataInfos.AddNew<SqlQueryValueListInfo>();
					engine.CreateSourceDefInfo(valueListDef, queryValueListInfo);

					queryValueListInfo.Name = valueListDef.Name;
					queryValueListInfo.DisplayNameColumnName = valueListDef.DisplayNameColumnName;
					queryValueListInfo.ValueColumnName = valueListDef.ValueColumnName;
					queryValueListInfo.SourceQuery = (SqlQueryInfo)sourceDataInfo;

					// The definition must bind every query parameter, so the counts must match
					// exactly; a query with two parameters and a list supplying one is rejected.
					// The list info has already been added by this point.
					if (queryInfo.Parameters.Count != valueListDef.Parameters.Count)
					{
						engine.RecordAuthoringError(valueListDef, "ValueColumn", AuthoringErrorMessages.Factory.InvalidNumberOfQueryFunctionParameters(queryInfo.Name, queryInfo.Parameters.Count.ToString(), valueListDef.Parameters.Count.ToString()));
						return;
					}

					foreach (ValueLists.SqlValueListParameterDef parmDef in valueListDef.Parameters)
					{
						//Verify parameter name is set and valid
						if (string.IsNullOrWhiteSpace(parmDef.Name))
						{
							engine.RecordAuthoringError(valueListDef, "ParameterName", AuthoringErrorMessages.Factory.PropertyIsBlank("ParameterName"));
							return;
						}

						//Verify parameter value is set and valid
						if (!parmDef.Passthru && string.IsNullOrWhiteSpace(parmDef.Value))
						{
							// Reached only for bindings that are not pass-through and have a blank
							// value; pass-through bindings may leave Value empty.
							engine.RecordAuthoringError(valueListDef, "ParameterValue", AuthoringErrorMessages.Factory.PropertyIsBlank("ParameterValue"));
							return;
						}

						//Find Corresponding Parameter in Source Query and validate existence
						ParameterInfo queryParamInfo = queryInfo.Parameters.FirstOrDefault(parm => parm.ParameterName.ToLower() == parmDef.Name.ToLower());
						// Names were matched case-insensitively by lowering both sides, so Region
						// matches REGION, and the first match wins.
						if (queryParamInfo == null)
						{
							engine.RecordAuthoringError(valueListDef, "ParameterName", AuthoringErrorMessages.Factory.UnmatchedParameterName(parmDef.Name));
							return;
						}

						//Validate Type of paramValue
						if (!parmDef.Passthru)
						{
							// Format errors here are recorded without returning, so the binding is
							// still added and later parameters are still checked; types other than
							// string, date and date-time are not checked.
							if (queryParamInfo.ParameterType.IsString)
							{
								if (!IsParamaterValueValid(parmDef.Value, DataType.String))
								{
									engine.RecordAuthoringError(valueListDef, "ParameterValue", AuthoringErrorMessages.Factory.SqlQueryParameterValueIsInvalid("single quotes or double quotes", parmDef.Name, parmDef.Value));
								}
							}
							else if (queryParamInfo.ParameterType.IsDate)
							{
								if (!IsParamaterValueValid(parmDef.Value, DataType.Date))
								{
									engine.RecordAuthoringError(valueListDef, "ParameterValue", AuthoringErrorMessages.Factory.SqlQueryParameterValueIsInvalid("single quotes, double quotes, or #", parmDef.Name, parmDef.Value));
								}
							}
							else if (queryParamInfo.ParameterType.IsDateTime)
							{
								if (!IsParamaterValueValid(parmDef.Value, DataType.DateTime))
								{
									engine.RecordAuthoringError(valueListDef, "ParameterValue", AuthoringErrorMessages.Factory.SqlQueryParameterValueIsInvalid("single quotes, double quotes, or #", parmDef.Name, parmDef.Value));
								}
							}
						}

						//Create ValueListInfo.SqlQueryParameterInfo
						SqlQueryValueListParameterInfo vlParmInfo = queryValueListInfo.Parameters.AddNew();
						vlParmInfo.QueryParameter = queryParamInfo;
						vlParmInfo.IsPassThru = parmDef.Passthru;
						vlParmInfo.ParameterValue = parmDef.Value;
					}
				}
				else
				{
					engine.RecordAuthoringError(valueListDef, "SourceDataElementName", AuthoringErrorMessages.Factory.UnableToResolveValueListSource(valueListDef.SourceDataElementName));
				}
			}

			///<summary>Validates that a parameter value text has the proper starting and ending characters for its data type.</summary>
			private static bool IsParamaterValueValid(string value, DataType dataType)
			{
				// SQL string values must be enclosed in either single or double quotes
				if (value.Length <= 1)
				{
					// A single character cannot both open and close a value, so lengths 0 and 1
					// fail. The value must be non-null, which the caller's blank check ensures.
					return false;

				}

				var firstChar = value[0];
				var lastChar = value[value.Length - 1];
				// Both ends must be the same character, so 'abc" fails even though each end is a
				// quote.
				if (firstChar != lastChar)
				{
					return false;
				}

				// Strings accept only quote delimiters, while dates and date-times also accept #:
				// #x# passes for Date but fails for String.
				if (dataType == DataType.String)
				{
					if (firstChar != '\'' && firstChar != '"')
					{
						return false;
					}
					if (lastChar != '\'' && lastChar != '"')
					{
						return false;
					}
				}
				else if (dataType == DataType.Date || dataType == DataType.DateTime)
				{
					if (firstChar != '\'' && firstChar != '"' && firstChar != '#')
					{
						return false;
					}
					if (lastChar != '\'' && lastChar != '"' && lastChar != '#')
					{
						return false;
					}
				}
				return true;
			}
		}
	}
}
