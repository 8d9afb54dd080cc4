/*
 * Turns a reflected service method into path-based field mappings. Each parameter, out parameter
 * and return type is split into its members, and each member becomes a TypeMapping. That
 * TypeMapping's root FieldMapping holds a tree of child FieldMappings, built by walking members
 * recursively. Header members go to separate request or response header collections, and both
 * collections are written into the OperationDef as well as returned. .NET types are named in the
 * rule engine's terms, such as "Text", "Integer[]" or "Dictionary<Text,Integer>", and
 * GetFieldMappingDataType turns those names, or plain .NET names, back into a DataType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
	internal static class ReflectionMappingUtility
	{
		/// <summary>
		/// Mapping name given to the return type member that IsResultMember picks out, in place of
		/// its own member name.
		/// </summary>
		public const string ReturnValueName = "[return]";

		#region Method Interface Parsing

		public static TypeMappingCollection GetInputMappings(MethodInfo methodInfo, ExecuteWebServiceOperationActionDef wsOperationActionDef)
		{
			// The action's operation name is wrapped in a fresh OperationDef so the shared
			// overload can fill it; only the returned mappings reach the caller.
			return GetInputMappings(methodInfo, new WebServiceDef.OperationDef(wsOperationActionDef.OperationName));
		}

		public static TypeMappingCollection GetInputMappings(MethodInfo methodInfo, WebServiceDef.OperationDef webServiceOperationDef)
		{
			TypeMappingCollection inputMappings = new TypeMappingCollection();
			TypeMappingCollection messageHeaders = new TypeMappingCollection();

			// Parameters flagged out are skipped unless also flagged in; one flagged both counts
			// as input here and, because GetOutputMappings takes every IsOut parameter, as output
			// too.
			foreach (ParameterInfo param in methodInfo.GetParameters().Where(param => !param.IsOut || param.IsIn))
			{
				// The parameter's type is split into its members, so a parameter whose type has
				// members A and B yields two top-level mappings named A and B.
				foreach (MutableMemberInfo mappingMember in MutableMemberInfo.GetMembers(param.ParameterType))
				{
					if (mappingMember.IsSOAPHeader)
						messageHeaders.Add(ReflectionMappingUtility.CreatePathsForType(mappingMember.Name, mappingMember.MemberType));
					else
						inputMappings.Add(ReflectionMappingUtility.CreatePathsForType(mappingMember.Name, mappingMember.MemberType));
				}
			}

			// Inputs and RequestHeaders are both replaced on the passed OperationDef, while only
			// the inputs are returned.
			webServiceOperationDef.Inputs = inputMappings;
			webServiceOperationDef.RequestHeaders = messageHeaders;

			return inputMappings;
		}

		public static TypeMappingCollection GetOutputMappings(MethodInfo methodInfo, ExecuteWebServiceOperationActionDef wsOperationActionDef)
		{
			return GetOutputMappings(methodInfo, new WebServiceDef.OperationDef(wsOperationActionDef.OperationName));
		}

		public static TypeMappingCollection GetOutputMappings(MethodInfo methodInfo, WebServiceDef.OperationDef webServiceOperationDef)
		{
			TypeMappingCollection outputMappings = new TypeMappingCollection();
			TypeMappingCollection responseHeaders = new TypeMappingCollection();
			foreach (ParameterInfo param in methodInfo.GetParameters().Where(param => param.IsOut))
			{
				// Header status is decided once per out parameter type, and each member of a
				// header-bearing type is added to both the response headers and the outputs; the
				// return type below tests each member instead and puts header members only in the
				// headers.
				bool paramIsMessageHeader = (MutableMemberInfo.HasSOAPHeader(param.ParameterType));
				foreach (MutableMemberInfo mappingMember in MutableMemberInfo.GetMembers(param.ParameterType))
				{
					if (paramIsMessageHeader)
						responseHeaders.Add(ReflectionMappingUtility.CreatePathsForType(mappingMember.Name, mappingMember.MemberType));

					outputMappings.Add(ReflectionMappingUtility.CreatePathsForType(mappingMember.Name, mappingMember.MemberType));
				}
			}
			foreach (MutableMemberInfo returnValue in MutableMemberInfo.GetMembers(methodInfo.ReturnType))
			{
				if (returnValue.IsSOAPHeader)
					responseHeaders.Add(ReflectionMappingUtility.CreatePathsForType(returnValue.Name, returnValue.MemberType));
				else if (returnValue.IsResultMember(methodInfo))
					outputMappings.Add(ReflectionMappingUtility.CreatePathsForType(ReturnValueName, returnValue.MemberType));
				else
					outputMappings.Add(ReflectionMappingUtility.CreatePathsForType(returnValue.Name, returnValue.MemberType));
			}

			webServiceOperationDef.Outputs = outputMappings;
			webServiceOperationDef.ResponseHeaders = responseHeaders;

			return outputMappings;
		}

		#endregion

		#region Utilities

		private static Boolean IsArray(Type type, out Type arrayElementType)
		{
			// The name test also catches by-ref array types such as "Int32[]&" from a ref or out
			// array parameter, whose IsArray is false.
			if (type.IsArray || type.Name.IndexOf("[]&", StringComparison.Ordinal) > 0)
			{
				arrayElementType = type.GetElementType();
				return true;
			}
			arrayElementType = null;
			return false;
		}

		private static Boolean IsGenericList(Type type, out Type listElementType)
		{
			// Only the exact List<T> definition counts; other generic collections fall through as
			// non-collections.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				listElementType = type.GetGenericArguments()[0];
				return true;
			}
			listElementType = null;
			return false;
		}

		public static Boolean IsCollection(Type type, out Type collectionMemberType)
		{
			if (IsArray(type, out collectionMemberType) || IsGenericList(type, out collectionMemberType))
				return true;
			collectionMemberType = null;
			return false;
		}

		private static bool IsNullableValueType(Type nullableType, out Type wrappedValueType)
		{
			if (nullableType.IsValueType && nullableType.IsGenericType && nullableType.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				wrappedValueType = nullableType.GetGenericArguments()[0];
				return true;
			}

			wrappedValueType = null;
			return false;
		}

		private static Boolean IsPrimitiveType(Type valueType)
		{
			// IConvertible covers string, the numeric types, Boolean, Char and DateTime, so these
			// and Guid end the walk as leaf values; other types are expanded member by member.
			return (typeof(IConvertible).IsAssignableFrom(valueType) || valueType == typeof(Guid));
		}

		public static TypeMapping CreatePathsForType(string instanceName, Type type)
		{
			bool isComplex;
			TypeMapping complexTypeMapping;
			FieldMapping instanceFieldMapping;

			Type typeOfCollectionMember;
			// Collections get a root field whose fourth FieldMapping argument is true, and the
			// walk continues on the element type; Nullable<T> gets a leaf root named after T; any
			// other type gets a root whose fifth argument records whether it is complex.
			if (IsCollection(type, out typeOfCollectionMember))
			{
				isComplex = !IsPrimitiveType(type);
				complexTypeMapping = new TypeMapping(instanceName, GetIxbeLixTypeNameFromDotNetType(type));
				instanceFieldMapping = new FieldMapping(string.Empty, instanceName, GetIxbeLixTypeNameFromDotNetType(type), true, false);
				complexTypeMapping.FieldMappings.Add(instanceFieldMapping);
				type = typeOfCollectionMember;
			}
			else
			{
				Type typeOfNullableMember;
				if (IsNullableValueType(type, out typeOfNullableMember))
				{
					isComplex = false;
					complexTypeMapping = new TypeMapping(instanceName, typeOfNullableMember.Name);
					instanceFieldMapping = new FieldMapping(string.Empty, instanceName, GetIxbeLixTypeNameFromDotNetType(typeOfNullableMember), false, false);
					complexTypeMapping.FieldMappings.Add(instanceFieldMapping);
					type = typeOfNullableMember;
				}
				else
				{
					isComplex = !IsPrimitiveType(type);
					complexTypeMapping = new TypeMapping(instanceName, type.Name);
					instanceFieldMapping = new FieldMapping(string.Empty, instanceName, GetIxbeLixTypeNameFromDotNetType(type), false, isComplex);
					complexTypeMapping.FieldMappings.Add(instanceFieldMapping);
				}
			}

			if (isComplex)
			{
				// The set starts with the root type, so a member typed as the root itself is
				// listed but not expanded.
				HashSet<Type> circularTypeCheck = new HashSet<Type>();
				circularTypeCheck.Add(type);
				foreach (MutableMemberInfo memberMapping in MutableMemberInfo.GetMembers(type))
				{
					// When the root field reports IsReturnValue, child paths are rooted at the
					// type name instead of the instance name.
					if (instanceFieldMapping.IsReturnValue)
						instanceName = type.Name;

					CreatePathsForMember(memberMapping, instanceName, instanceFieldMapping.FieldMappings, circularTypeCheck);
				}
			}

			return complexTypeMapping;
		}

		private static void CreatePathsForMember(MutableMemberInfo memberInfo, string parentPath, FieldMappingCollection paths, HashSet<Type> circularTypeCheck)
		{
			Type type = memberInfo.MemberType;
			// Example: member "Lines" under "order" gives the path "order.Lines"; if Lines is a
			// List<Line>, element members follow as "order.Lines[].Quantity".
			parentPath = String.Format("{0}.{1}", parentPath, memberInfo.Name);

			bool isComplex;
			FieldMapping fieldMapping;

			Type typeOfCollectionMember;
			if (IsCollection(type, out typeOfCollectionMember))
			{
				isComplex = !IsPrimitiveType(type);
				fieldMapping = new FieldMapping(string.Empty, parentPath, GetIxbeLixTypeNameFromDotNetType(type), true, false);
				paths.Add(fieldMapping);
				parentPath += "[]";
				type = typeOfCollectionMember;
			}
			else
			{
				Type typeOfNullableMember;
				if (IsNullableValueType(type, out typeOfNullableMember))
				{
					isComplex = false;
					fieldMapping = new FieldMapping(string.Empty, parentPath, GetIxbeLixTypeNameFromDotNetType(typeOfNullableMember), false, false);
					paths.Add(fieldMapping);
					type = typeOfNullableMember;
				    
				}
				else
				{
					isComplex = !IsPrimitiveType(type);
					fieldMapping = new FieldMapping(string.Empty, parentPath, GetIxbeLixTypeNameFromDotNetType(type), false, isComplex);
					paths.Add(fieldMapping);
				}
			}

			// Circular references will be listed in the WebServicesDef, but each reference node will have an empty Mappings collection
			if (circularTypeCheck.Contains(type))
				return;

			// The type is added before its members and removed in finally, so the set holds only
			// the types on the current branch: a type met again in a sibling branch is expanded
			// again, while a Node member of type Node, such as "node.Next", is listed with no
			// children.
			if (isComplex)
			{
				circularTypeCheck.Add(type);
				try
				{
					foreach (MutableMemberInfo memberMapping in MutableMemberInfo.GetMembers(type))
						CreatePathsForMember(memberMapping, parentPath, fieldMapping.FieldMappings, circularTypeCheck);
				}
				finally
				{
					circularTypeCheck.Remove(type);
				}
			}
		}

		private static String GetIxbeLixTypeNameFromDotNetType(Type type)
		{
			// Type.GetTypeCode gives Object for arrays, lists, Nullable<T> and Guid, so these
			// reach the default branch; DateTime has no case here and ends as its type name
			// "DateTime".
			switch(Type.GetTypeCode(type))
			{
				case TypeCode.String:
				case TypeCode.Char:
					return "Text";
				case TypeCode.Byte:
				case TypeCode.SByte:
				case TypeCode.UInt16:
				case TypeCode.UInt32:
				case TypeCode.UInt64:
					return "Integer";
				case TypeCode.Int16:
				case TypeCode.Int32:
				case TypeCode.Int64:
					return "Integer";
				case TypeCode.Decimal:
				case TypeCode.Double:
				case TypeCode.Single:
					return "Decimal";
				case TypeCode.Boolean:
					return "Boolean";
				default:
					if (type == typeof(Guid))
						return "Text";

					{
						Type subType;
						// Collections recurse on the element: int[] gives "Integer[]",
						// List<string> gives "Text[]", and Nullable<int> below gives "Integer".
						if (IsArray(type, out subType) || IsGenericList(type, out subType))
							return GetIxbeLixTypeNameFromDotNetType(subType) + "[]";
					}
					{
						Type subType;
						if (IsNullableValueType(type, out subType))
							return GetIxbeLixTypeNameFromDotNetType(subType);
					}
					if (type.GetTypeInfo().IsEnum)
						return "Option list";

					if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
						return String.Format("Dictionary<{0},{1}>", GetIxbeLixTypeNameFromDotNetType(type.GetGenericArguments()[0]), GetIxbeLixTypeNameFromDotNetType(type.GetGenericArguments()[1]));

					// Should be complex, so, grab the type name normally
					return type.Name;
			}

		}

		public static DataType GetFieldMappingDataType(string mappingType)
		{
			// "[]" past the first character is treated as a suffix and the last two characters are
			// cut, so "Integer[]" becomes "Integer"; a leading "List<" is cut with the final ">",
			// so "List<Int32>" (length 11) becomes Substring(5, 5) = "Int32".
			int index = mappingType.IndexOf("[]", StringComparison.Ordinal);
			var genericListIndex = mappingType.IndexOf("List<", StringComparison.Ordinal);
			if (index > 0)
				mappingType = mappingType.Substring(0, mappingType.Length - 2);
			else if (genericListIndex == 0)
				mappingType = mappingType.Substring(5, mappingType.Length - 6);

			// Rule engine names and .NET names are both accepted; "DateTime" arrives as a raw type
			// name, and any unrecognised name, including complex type names, maps to Entity.
			switch (mappingType)
			{
				case ("Text"):
				case ("Char"):
				case ("Guid"):
				case ("String"):
				case ("Option list"):
					return DataType.String;
				case ("Byte"):
				case ("UInt16"):
				case ("UInt32"):
				case ("UInt64"):
				case ("Integer"):
				case ("Int16"):
				case ("Int32"):
				case ("Int64"):
				case ("SByte"):
					return DataType.Integer;
				case ("Double"):
				case ("Single"):
				case ("Decimal"):
					return DataType.Number;
				case ("Boolean"):
					return DataType.Boolean;
				case ("DateTime"):
					return DataType.DateTime;
				default:
					return DataType.Entity;
			}
		}

		#endregion
	}
}
