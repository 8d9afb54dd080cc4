/*
 * Looks up the rule application's built-in data type infos and maps repository data types and CLR
 * type names onto them. Every property reads a slot of SystemDataTypeInfos, which
 * EnsureSystemDataTypes fills, so the accessor relies on that having run for its
 * RuleApplicationInfo. Repository resolution runs from the DataType enum through the primitive
 * switch, then array and entity lookups; CLR resolution runs from type names through a name
 * switch, then entity lookup, ending at the Unknown type. GetOrCreateCLRTypeInfo keeps one
 * CLRTypes entry per assembly and type name pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class DataTypesAccessor
	{
		/// <summary>
		/// The accessor holds no copies: each property reads through this reference, so types
		/// filled in later are seen at once.
		/// </summary>
		readonly RuleApplicationInfo _ruleAppInfo;
		public DataTypesAccessor(RuleApplicationInfo ruleAppInfo)
		{
			_ruleAppInfo = ruleAppInfo;
		}

		public PrimitiveDataTypeInfo Boolean { get { return _ruleAppInfo.SystemDataTypeInfos.BooleanDataType; } }
		public PrimitiveDataTypeInfo Integer { get { return _ruleAppInfo.SystemDataTypeInfos.IntegerDataType; } }
		public PrimitiveDataTypeInfo Guid { get { return _ruleAppInfo.SystemDataTypeInfos.GuidDataType; } }
		public PrimitiveDataTypeInfo DateTime { get { return _ruleAppInfo.SystemDataTypeInfos.DateTimeDataType; } }
		public PrimitiveDataTypeInfo Date { get { return _ruleAppInfo.SystemDataTypeInfos.DateDataType; } }
		public PrimitiveDataTypeInfo String { get { return _ruleAppInfo.SystemDataTypeInfos.StringDataType; } }
		public PrimitiveDataTypeInfo Decimal { get { return _ruleAppInfo.SystemDataTypeInfos.DecimalDataType; } }
		public PrimitiveDataTypeInfo ElementReference { get { return _ruleAppInfo.SystemDataTypeInfos.ElementReferenceDataType; } }
		public PrimitiveDataTypeInfo ValueList { get { return _ruleAppInfo.SystemDataTypeInfos.ValueListDataType; } }
		public QueryDataTypeInfo Query { get { return _ruleAppInfo.SystemDataTypeInfos.QueryDataType; } }
		public XmlDocumentDataTypeInfo XmlDocument { get { return _ruleAppInfo.SystemDataTypeInfos.XmlDocumentDataType; } }
		public TableDataTypeInfo Table { get { return _ruleAppInfo.SystemDataTypeInfos.TableDataType; } }
		public NamedValueAccessorDataTypeInfo NamedValueAccessor { get { return _ruleAppInfo.SystemDataTypeInfos.NamedValueAccessorDataType; } }
		public EnumerableObjectAccessorDataTypeInfo EnumerableObjectAccessor { get { return _ruleAppInfo.SystemDataTypeInfos.EnumerableObjectAccessorDataType; } }
		public UnknownDataTypeInfo UnknownDataType { get { return _ruleAppInfo.SystemDataTypeInfos.UnknownDataType; } }
		public NullDataTypeInfo Null { get { return _ruleAppInfo.SystemDataTypeInfos.NullDataType; } }

		/// <summary>
		/// Fills only slots that are still null, so calling it again leaves existing infos in place
		/// and adds nothing to DataTypes. Each new info is added to ruleAppInfo.DataTypes and named
		/// under a prefix: the nine primitives as Primitives.Name and the other seven as
		/// SystemTypes.Name, for example Primitives.Integer and SystemTypes.Table.
		/// </summary>
		internal static void EnsureSystemDataTypes(RuleApplicationInfo ruleAppInfo, IRuleAppInfoProvider infoProvider)
		{
			// The container itself is created first through the provider, since every slot check
			// below dereferences it.
			if (ruleAppInfo.SystemDataTypeInfos == null)
				ruleAppInfo.SystemDataTypeInfos = infoProvider.NewInfo<SystemDataTypesInfo>();

			if (ruleAppInfo.SystemDataTypeInfos.BooleanDataType == null)
				ruleAppInfo.SystemDataTypeInfos.BooleanDataType = CreatePrimitiveDataType<BooleanDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Boolean);
			if (ruleAppInfo.SystemDataTypeInfos.IntegerDataType == null)
				ruleAppInfo.SystemDataTypeInfos.IntegerDataType = CreatePrimitiveDataType<IntegerDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Integer);
			if (ruleAppInfo.SystemDataTypeInfos.GuidDataType == null)
				ruleAppInfo.SystemDataTypeInfos.GuidDataType = CreatePrimitiveDataType<GuidDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Guid);
			if (ruleAppInfo.SystemDataTypeInfos.DateTimeDataType == null)
				ruleAppInfo.SystemDataTypeInfos.DateTimeDataType = CreatePrimitiveDataType<DateTimeDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.DateTime);
			if (ruleAppInfo.SystemDataTypeInfos.DateDataType == null)
				ruleAppInfo.SystemDataTypeInfos.DateDataType = CreatePrimitiveDataType<DateDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Date);
			if (ruleAppInfo.SystemDataTypeInfos.StringDataType == null)
				ruleAppInfo.SystemDataTypeInfos.StringDataType = CreatePrimitiveDataType<StringDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.String);
			if (ruleAppInfo.SystemDataTypeInfos.DecimalDataType == null)
				ruleAppInfo.SystemDataTypeInfos.DecimalDataType = CreatePrimitiveDataType<DecimalDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Decimal);
			if (ruleAppInfo.SystemDataTypeInfos.ElementReferenceDataType == null)
				ruleAppInfo.SystemDataTypeInfos.ElementReferenceDataType = CreatePrimitiveDataType<ElementReferenceDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.ElementReference);
			if (ruleAppInfo.SystemDataTypeInfos.ValueListDataType == null)
				ruleAppInfo.SystemDataTypeInfos.ValueListDataType = CreatePrimitiveDataType<ValueListDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.ValueList);

			if (ruleAppInfo.SystemDataTypeInfos.NamedValueAccessorDataType == null)
				ruleAppInfo.SystemDataTypeInfos.NamedValueAccessorDataType
					= CreateSystemDataType<NamedValueAccessorDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.NamedValueAccessor);

			if (ruleAppInfo.SystemDataTypeInfos.EnumerableObjectAccessorDataType == null)
				ruleAppInfo.SystemDataTypeInfos.EnumerableObjectAccessorDataType
					= CreateSystemDataType<EnumerableObjectAccessorDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.EnumerableObjectAccessor);

			if (ruleAppInfo.SystemDataTypeInfos.UnknownDataType == null)
				ruleAppInfo.SystemDataTypeInfos.UnknownDataType
					= CreateSystemDataType<UnknownDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Unknown);

			if (ruleAppInfo.SystemDataTypeInfos.NullDataType == null)
				ruleAppInfo.SystemDataTypeInfos.NullDataType = CreateSystemDataType<NullDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Null);

			if (ruleAppInfo.SystemDataTypeInfos.TableDataType == null)
				ruleAppInfo.SystemDataTypeInfos.TableDataType = CreateSystemDataType<TableDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Table);

			if (ruleAppInfo.SystemDataTypeInfos.QueryDataType == null)
				ruleAppInfo.SystemDataTypeInfos.QueryDataType = CreateSystemDataType<QueryDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.Query);

			if (ruleAppInfo.SystemDataTypeInfos.XmlDocumentDataType == null)
				ruleAppInfo.SystemDataTypeInfos.XmlDocumentDataType = CreateSystemDataType<XmlDocumentDataTypeInfo>(ruleAppInfo, DataTypesAccessor.Names.XmlDocument);
		}

		/// <summary>
		/// Adds the info to the rule application's DataTypes before naming it, so the returned
		/// object is already registered.
		/// </summary>
		private static T CreateSystemDataType<T>(RuleApplicationInfo ruleAppInfo, string localName) where T : DataTypeInfo
		{
			var dataTypeInfo = ruleAppInfo.DataTypes.AddNew<T>();
			dataTypeInfo.Name = string.Format("{0}.{1}", "SystemTypes", localName);
			return dataTypeInfo;
		}

		/// <summary>
		/// Same as CreateSystemDataType except for the Primitives prefix in the name.
		/// </summary>
		private static T CreatePrimitiveDataType<T>(RuleApplicationInfo ruleAppInfo, string localName) where T : DataTypeInfo
		{
			var dataTypeInfo = ruleAppInfo.DataTypes.AddNew<T>();
			dataTypeInfo.Name = string.Format("{0}.{1}", "Primitives", localName);
			return dataTypeInfo;
		}

		/// <summary>
		/// Local names joined to the Primitives or SystemTypes prefix to form data type names.
		/// </summary>
		public static class Names
		{
			public static string Boolean = "Boolean";
			public static string Integer = "Integer";
			public static string Guid = "Guid";
			public static string DateTime = "DateTime";
			public static string Date = "Date";
			public static string String = "String";
			public static string Decimal = "Decimal";
			public static string ElementReference = "ElementReference";
			public static string ValueList = "ValueList";
			public static string Table = "Table";
			public static string Query = "Query";
			public static string XmlDocument = "XmlDocument";
			public static string NamedValueAccessor = "NamedValueAccessor";
			public static string EnumerableObjectAccessor = "EnumerableObjectAccessor";
			public static string Unknown = "Unknown";
			public static string Null = "Null";
		}

		/// <summary>
		/// Throwing form of TryResolveDataTypeAsPrimitive for callers that require a primitive;
		/// Entity and other non-primitive values raise a BuildException.
		/// </summary>
		internal DataTypeInfo ResolveToPrimitiveDataType(DataType dataType)
		{
			DataTypeInfo result;

			if (!TryResolveDataTypeAsPrimitive(dataType, out result))
				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Datatype did not resolve to a primitive"));

			return result;
		}

		/// <summary>
		/// Maps seven DataType values to primitive infos; Number maps to the Decimal type and
		/// valueList to ValueList. Any other value, including Entity, yields null and false, and
		/// Guid and ElementReference have no case here.
		/// </summary>
		internal bool TryResolveDataTypeAsPrimitive(DataType dataType, out DataTypeInfo resolvedDataTypeInfo)
		{
			switch (dataType)
			{
				case DataType.Integer:
					resolvedDataTypeInfo = Integer;
					break;
				case DataType.String:
					resolvedDataTypeInfo = String;
					break;
				case DataType.Date:
					resolvedDataTypeInfo = Date;
					break;
				case DataType.DateTime:
					resolvedDataTypeInfo = DateTime;
					break;
				case DataType.Number:
					resolvedDataTypeInfo = Decimal;
					break;
				case DataType.Boolean:
					resolvedDataTypeInfo = Boolean;
					break;
				case DataType.valueList:
					resolvedDataTypeInfo = ValueList;
					break;
				default:
					resolvedDataTypeInfo = null;
					return false;
			}

			return true;
		}

		/// <summary>
		/// This overload does not permit Named Array Types
		/// </summary>
		internal bool TryResolveDataType(DataType dataType, string dataTypeEntityName, out DataTypeInfo resolvedDataTypeInfo)
		{
			return TryResolveDataType(dataType, dataTypeEntityName, false, out resolvedDataTypeInfo);
		}
		
		/// <summary>
		/// Non-collection requests try the primitive switch and then an entity looked up by
		/// dataTypeEntityName. For a collection the member type is resolved first through the
		/// non-collection path, then the array type registered for that member is fetched; false
		/// results when that array type is absent or the member does not resolve. Example: Integer
		/// with isCollection true resolves Integer, then returns the array info whose member type
		/// is Integer.
		/// </summary>
		internal bool TryResolveDataType(DataType dataType, string dataTypeEntityName, bool isCollection, out DataTypeInfo resolvedDataTypeInfo)
		{
			if (!isCollection && TryResolveDataTypeAsPrimitive(dataType, out resolvedDataTypeInfo))
				return true;

			DataTypeInfo memberDataTypeInfo;
			if (isCollection && TryResolveDataType(dataType, dataTypeEntityName, false, out memberDataTypeInfo))
			{
				resolvedDataTypeInfo = _ruleAppInfo.GetArrayDataTypeByMemberType(memberDataTypeInfo);
				return resolvedDataTypeInfo != null;
			}

			if (dataType == DataType.Entity)
			{
				// A missing entity name gives false rather than throwing, leaving the out value
				// null.
				var entityInfo = _ruleAppInfo.GetEntityByName(dataTypeEntityName);
				if (entityInfo == null)
				{
					resolvedDataTypeInfo = null;
					return false;
				}
				resolvedDataTypeInfo = entityInfo;
				return true;
			}
			
			resolvedDataTypeInfo = null;
			return false;
		}

		#region CLR Info Resolution for Schema Conversion
		/// <summary>
		/// Supplies mscorlib for the listed core System type names and null for any other name; the
		/// caller then stores and matches that value as the assembly name.
		/// </summary>
		private string GetAssemblyForCoreCLRType(string fullTypeName)
		{
			if (fullTypeName == "System.String")
				return "mscorlib";
			if (fullTypeName == "System.DateTime")
				return "mscorlib";
			if (fullTypeName == "System.Boolean")
				return "mscorlib";
			if (fullTypeName == "System.Byte")
				return "mscorlib";
			if (fullTypeName == "System.Char")
				return "mscorlib";
			if (fullTypeName == "System.Currency")
				return "mscorlib";
			if (fullTypeName == "System.Decimal")
				return "mscorlib";
			if (fullTypeName == "System.Double")
				return "mscorlib";
			if (fullTypeName == "System.Guid")
				return "mscorlib";
			if (fullTypeName == "System.Int16")
				return "mscorlib";
			if (fullTypeName == "System.Int32")
				return "mscorlib";
			if (fullTypeName == "System.Int64")
				return "mscorlib";
			if (fullTypeName == "System.IntPtr")
				return "mscorlib";
			if (fullTypeName == "System.SByte")
				return "mscorlib";
			if (fullTypeName == "System.Single")
				return "mscorlib";
			if (fullTypeName == "System.TimeSpan")
				return "mscorlib";
			if (fullTypeName == "System.UInt16")
				return "mscorlib";
			if (fullTypeName == "System.UInt32")
				return "mscorlib";
			if (fullTypeName == "System.UInt64")
				return "mscorlib";
			if (fullTypeName == "System.UIntPtr")
				return "mscorlib";

			if (fullTypeName == "System.Void")
				return "mscorlib";
			return null;
		}

		/// <summary>
		/// A blank assembly name is first replaced by the core type's assembly, so a call with an
		/// empty assembly and System.Int32 looks up and stores mscorlib. The pair is matched
		/// exactly; when no entry matches, a new CLRTypes entry is added and returned, so repeated
		/// calls with the same pair return the same entry.
		/// </summary>
		internal CLRTypeInfo GetOrCreateCLRTypeInfo(string assemblyName, string fullTypeName)
		{
			if (string.IsNullOrWhiteSpace(assemblyName))
			{
				assemblyName = GetAssemblyForCoreCLRType(fullTypeName);
			}
			var typeInfo = _ruleAppInfo.CLRTypes.FirstOrDefault(info => info.AssemblyName == assemblyName  && info.FullTypeName == fullTypeName);
			if (typeInfo == null)
			{
				typeInfo = _ruleAppInfo.CLRTypes.AddNew();
				typeInfo.AssemblyName = assemblyName;
				typeInfo.FullTypeName = fullTypeName;
			}

			return typeInfo;
		}
		/// <summary>
		/// True for the seven DataType values that TryResolveDataTypeAsPrimitive maps; the resolved
		/// info is ignored.
		/// </summary>
		internal bool IsSupportedPrimitiveRepositoryDataType(DataType dataType)
		{
			DataTypeInfo discard;
			return TryResolveDataTypeAsPrimitive(dataType, out discard);
		}

		/// <summary>
		/// Unpacks the definition's names, collection flag, member type name and enum flag, and
		/// passes them to the accessor held by the engine rather than to this instance.
		/// </summary>
		internal DataTypeInfo ResolveCLRTypeToInfoDataType(InfoLoadEngine engine, IxbeLix.Repository.EndPoints.AssemblyDef.InfoWithTypeBase defClrTypeInfo)
		{
			return engine.DataTypes.ResolveCLRTypeToInfoDataType(engine, defClrTypeInfo.TypeName, defClrTypeInfo.FullTypeName, defClrTypeInfo.IsCollectionType(), defClrTypeInfo.CollectionMemberTypeName, defClrTypeInfo.IsTypeEnum);
		}

		internal DataTypeInfo ResolveCLRTypeToInfoDataType(InfoLoadEngine engine, string clrTypeName, string clrFullTypeName, bool typeIsCollectionType, string collectionMemberTypeName, bool typeIsEnum)
		{
			// Collections resolve their member type name and wrap it in an array type through the
			// engine; false is passed as the member's enum flag, so an enum member is not mapped
			// to String here.
			if (typeIsCollectionType)
			{
				var entityTypeInfo = ResolveCLRTypeToInfoDataType(engine, collectionMemberTypeName, false);
				// When the member name is not a known primitive or entity name, the active entity
				// definitions are searched for one whose bound CLR type full name equals it, and
				// the entity built from that definition, looked up by its Guid, is used instead.
				if (entityTypeInfo.IsUnknownDataType)
				{
					// it may not be found because it was excluded
					var entityDefList = new List<EntityDef>();
					entityDefList.AddRange(engine.RuleAppDef.ActiveEntities);
					var entityDef = entityDefList.FirstOrDefault(entDef => entDef.BoundEntityTypeInfo != null && entDef.BoundEntityTypeInfo.FullName == collectionMemberTypeName);
					if(entityDef != null)
					{
						var entInfo = engine.RuleAppInfo.GetEntityBySourceDef(entityDef.Guid);
						if(entInfo != null)
						{
							return engine.EnsureArrayDataTypeFor(entInfo);
						}
					}	
				}
				// Reached when the member resolved or the fallback found nothing; in the latter
				// case the array is built over the Unknown type.
				return engine.EnsureArrayDataTypeFor(entityTypeInfo);
			}
			return ResolveCLRTypeToInfoDataType(engine, clrTypeName, typeIsEnum);
		}

		internal DataTypeInfo ResolveCLRTypeToInfoDataType(InfoLoadEngine engine, string clrTypeName, bool typeIsEnum)
		{
			// Enums are treated as strings before any name matching.
			if (typeIsEnum)
				return String;

			// Matching is exact and case-sensitive over C# keywords, short and full System names;
			// for example float, Single and System.Double all give Decimal, char gives String, and
			// void or null give the Null type.
			switch (clrTypeName)
			{
				case "Boolean":
				case "bool":
				case "System.Boolean":
					return Boolean;
				case "System.DateTime":
				case "DateTime":
					return DateTime;
				case "long":
				case "int":
				case "System.Int16":
				case "System.Int32":
				case "System.Int64":
				case "Int16":
				case "Int32":
				case "Int64":
					return Integer;
				case "decimal":
				case "Decimal":
				case "System.Decimal":
				case "float":
				case "double":
				case "Single":
				case "Double":
				case "System.Single":
				case "System.Double":
					return Decimal;
				case "char":
				case "Char":
				case "String":
				case "string":
				case "System.String":
				case "System.Char":
					return String;
				case "Guid":
				case "guid":
				case "System.Guid":
					return Guid;
				case "Void":
				case "void":
				case "Null":
				case "null":
				case "System.Void":
					return Null;
				case "ElementReference":
					return ElementReference;
				default:
					// Names outside the switch are looked up as entity names; a name matching
					// nothing gives the Unknown type instead of failing.
					var entityInfo = _ruleAppInfo.GetEntityByName(clrTypeName);
					if (entityInfo != null)
						return entityInfo;
					return UnknownDataType;
			}
		}
		#endregion
	}
	
}
