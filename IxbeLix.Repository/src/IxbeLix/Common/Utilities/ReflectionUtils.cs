using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Reflection helpers shared by the repository and the runtime.
	/// </summary>
	public static class ReflectionUtils
	{
		private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Generic collection interfaces in the order they are preferred; IDictionary&lt;,&gt;
		/// comes before ICollection&lt;&gt; since every dictionary is also a collection.
		/// </summary>
		private static readonly Type[] SupportedCollectionInterfaces =
		{
			typeof(IList<>),
			typeof(IDictionary<,>),
			typeof(ICollection<>),
			typeof(IEnumerable<>)
		};

		/// <summary>
		/// True if type is baseType, derives from it, or implements it (for an interface).
		/// </summary>
		public static bool IsOrIsSubclassOf(Type baseType, Type type)
		{
			if (baseType == null || type == null)
				return false;
			return baseType == type || baseType.IsAssignableFrom(type);
		}

		/// <summary>
		/// True if the calling assembly is not one of the IxbeLix assemblies.
		/// </summary>
		public static bool IsNonSdkAssemblyCaller(Assembly caller)
		{
			if (caller == null)
				return true;
			if (caller == typeof(ReflectionUtils).Assembly)
				return false;
			string name = caller.GetName().Name;
			return !name.StartsWith("IxbeLix.", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The public key of the assembly name, or its public key token when only the token is
		/// known. An unsigned assembly gives an empty array.
		/// </summary>
		public static byte[] GetPublicKeyOrToken(AssemblyName assemblyName)
		{
			byte[] key = assemblyName.GetPublicKey();
			if (key != null && key.Length > 0)
				return key;
			return assemblyName.GetPublicKeyToken() ?? new byte[0];
		}

		/// <summary>
		/// Copies every field and property of the given type marked with the attribute from
		/// source to the member of the same name on target.
		/// </summary>
		public static void CopyMarkedFieldsAndProperties(Type attributeType, Type type, object source, object target)
		{
			foreach (MemberInfo member in type.GetMembers(InstanceMembers))
			{
				if ((member.MemberType != MemberTypes.Field && member.MemberType != MemberTypes.Property)
					|| !member.IsDefined(attributeType, true))
					continue;

				object value = GetMemberValue(source, member.Name);
				SetMemberValue(target, member.Name, value);
			}
		}

		private static object GetMemberValue(object instance, string name)
		{
			Type type = instance.GetType();
			PropertyInfo property = FindProperty(type, name);
			if (property != null)
				return property.GetValue(instance, null);
			FieldInfo field = type.GetField(name, InstanceMembers);
			if (field != null)
				return field.GetValue(instance);
			throw new MissingMemberException(type.FullName, name);
		}

		private static void SetMemberValue(object instance, string name, object value)
		{
			Type type = instance.GetType();
			PropertyInfo property = FindProperty(type, name);
			if (property != null)
			{
				property.SetValue(instance, value, null);
				return;
			}
			FieldInfo field = type.GetField(name, InstanceMembers);
			if (field != null)
			{
				field.SetValue(instance, value);
				return;
			}
			throw new MissingMemberException(type.FullName, name);
		}

		/// <summary>
		/// Finds a property by name on the type or, failing that, on one of its interfaces (a
		/// view may implement its properties explicitly).
		/// </summary>
		private static PropertyInfo FindProperty(Type type, string name)
		{
			PropertyInfo property = type.GetProperty(name, InstanceMembers);
			if (property != null)
				return property;
			return type.GetInterfaces()
				.Select(i => i.GetProperty(name))
				.FirstOrDefault(p => p != null);
		}

		/// <summary>
		/// True for primitives, strings, decimals, dates, time spans, Guids and enums (nullable
		/// or not).
		/// </summary>
		public static bool IsTypeIntrinsicTypeOrEnum(Type type)
		{
			if (type == null)
				return false;
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive
				|| type.IsEnum
				|| type == typeof(string)
				|| type == typeof(decimal)
				|| type == typeof(DateTime)
				|| type == typeof(DateTimeOffset)
				|| type == typeof(TimeSpan)
				|| type == typeof(Guid);
		}

		/// <summary>
		/// True if the full type name lies in a .NET framework namespace (System or Microsoft).
		/// </summary>
		public static bool IsFrameworkNamespace(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
				return false;
			return typeName == "System" || typeName.StartsWith("System.", StringComparison.Ordinal)
				|| typeName == "Microsoft" || typeName.StartsWith("Microsoft.", StringComparison.Ordinal);
		}

		/// <summary>
		/// The collection shapes the type supports, best first: the array type itself, then the
		/// constructed IList&lt;&gt;, IDictionary&lt;,&gt;, ICollection&lt;&gt; and
		/// IEnumerable&lt;&gt; it is or implements. Strings are not treated as collections.
		/// </summary>
		public static List<Type> GetSupportedCollectionImplementationOrInterfaces(Type type)
		{
			var result = new List<Type>();
			if (type == null || type == typeof(string))
				return result;

			if (type.IsArray)
				result.Add(type);

			var interfaces = new List<Type>();
			if (type.IsInterface)
				interfaces.Add(type);
			interfaces.AddRange(type.GetInterfaces());

			foreach (Type definition in SupportedCollectionInterfaces)
			{
				foreach (Type candidate in interfaces)
				{
					if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == definition && !result.Contains(candidate))
						result.Add(candidate);
				}
			}
			return result;
		}
	}
}
