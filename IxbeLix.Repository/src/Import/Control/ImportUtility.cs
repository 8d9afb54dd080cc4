using System;
using System.Reflection;
using System.Collections.Specialized;
using System.Collections;

namespace IxbeLix.Repository.Import.Control
{
	/// <summary>
	/// Maps import attributes defined in other assemblies onto the local classes of the same short
	/// name, so casts to local types succeed.
	/// </summary>
	public sealed class ImportUtility
	{
		private static readonly string LocalAttributeQualifier;
		private static StringCollection AttributeNames;

		static ImportUtility()
		{
			// This block of code gets the actual assembly qualified namespace name for the IxbeLixImportAttribute and its derivatives so that
			//    later on, when we iterate through the decorated assembly's attributes (objects loaded within an app domain), we can know
			//    whether or not the attribute is an Import attribute based on it's qualified name.
			AttributeNames = new StringCollection();
			Type genericAttribute = typeof(IxbeLixImportAttributeBase);
			// Holds the namespace prefix including the trailing dot, found by cutting the short
			// name off the full name. For example, from
			// "IxbeLix.Repository.Import.Control.IxbeLixImportAttributeBase" it keeps
			// "IxbeLix.Repository.Import.Control.".
			int index = genericAttribute.FullName.LastIndexOf(genericAttribute.Name);
            LocalAttributeQualifier = genericAttribute.FullName.Substring(0, index);
			
			// These names must match the types checked for duplicates. A new import attribute or
			// enum type has to be added here.
			AttributeNames.Add(typeof(IxbeLixImportAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportAttributeBase).Name);
			AttributeNames.Add(typeof(IxbeLixImportAttributeType).Name);
            AttributeNames.Add(typeof(IxbeLixImportRuleWriteTarget).Name);
			AttributeNames.Add(typeof(IxbeLixImportAvailableAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportRuleWriteAllAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportRuleWriteAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportIncludeAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportIncludeBaseMethodsAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportIncludeFieldsAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportIncludeMethodsAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportIncludePropertiesAttribute).Name);
			AttributeNames.Add(typeof(IxbeLixImportSerializerAttribute).Name);
		}

		/// <summary>
		/// Returns local copy of assembly's custom attributes..  This methods fixes the issue with referencing, for example,
		/// the <see cref="IxbeLixImportAttribute"/> in an external assembly, but expecting IxbeLix to find the attribute.
		/// This method will return a local representation of the attribute type so that when the object is cast to the 
		/// <see cref="IxbeLixImportAttribute"/> the cast is valid.
		/// </summary>
		/// <param name="remoteAssembly">The <see cref="System.Reflection.Assembly"/> that IxbeLix is 
		/// requesting attribute values for assembly, class and method attributes.</param>
		/// <returns>An array of locally represented attribute objects</returns>
		public static object[] GetLocalCustomAttributes(System.Reflection.Assembly remoteAssembly)
		{
			// The true argument includes inherited attributes, and the returned array is changed
			// in place.
			object[] retVal = remoteAssembly.GetCustomAttributes(true);
			for (int index = 0; index < retVal.Length; index++)
			{
				retVal[index] = ConvertRemoteAttributeToLocal(retVal[index]);
			} 
			return(retVal);
		}

		/// <summary>
		/// Returns local copy of method's custom attributes..  This methods fixes the issue with referencing, for example,
		/// the <see cref="IxbeLixImportAttribute"/> in an external assembly, but expecting IxbeLix to find the attribute.
		/// This method will return a local representation of the attribute type so that when the object is cast to the 
		/// <see cref="IxbeLixImportAttribute"/> the cast is valid.
		/// </summary>
		/// <param name="memberInfo">The <see cref="System.Reflection.MemberInfo"/> that IxbeLix is 
		/// requesting attribute values for.</param>
		/// <returns>An array of locally represented attribute objects</returns>
		public static object[] GetLocalCustomAttributes(System.Reflection.MemberInfo memberInfo)
		{
			object[] retVal = memberInfo.GetCustomAttributes(true);
			for (int index = 0; index < retVal.Length; index++)
			{
				retVal[index] = ConvertRemoteAttributeToLocal(retVal[index]);
			}
			return (retVal);
		}

		/// <summary>
		/// Returns local copy of type's custom attributes..  This methods fixes the issue with referencing, for example,
		/// the <see cref="IxbeLixImportAttribute"/> in an external assembly, but expecting IxbeLix to find the attribute.
		/// This method will return a local representation of the attribute type so that when the object is cast to the 
		/// <see cref="IxbeLixImportAttribute"/> the cast is valid.
		/// </summary>
		/// <param name="remoteType">The <see cref="System.Type"/> that IxbeLix is 
		/// requesting attribute values for assembly, class and method attributes.</param>
		/// <returns>An array of locally represented attribute objects</returns>
		public static object[] GetLocalCustomAttributes(System.Type remoteType)
		{
			object[] retVal = remoteType.GetCustomAttributes(true);
			for (int index = 0; index < retVal.Length; index++)
			{
				retVal[index] = ConvertRemoteAttributeToLocal(retVal[index]);
			}
			return (retVal);
		}

		/// <summary>
		/// This method will look for a local representation of a remote attribute type and return a copy of the local
		/// attribute type populated with the same values as the remote attribute type.  If the local representation 
		/// cannot be found then the remote attribute is returned.
		/// </summary>
		private static object ConvertRemoteAttributeToLocal(object remoteAtt)
		{
			// Create a new instance of the local attribute type
			Type remoteType = remoteAtt.GetType();
			// Matches by short name only, so any foreign type named like a class in this namespace
			// is mapped. Type.GetType with a name that is not assembly-qualified searches only the
			// calling assembly and mscorlib.
			Type localType = System.Type.GetType(LocalAttributeQualifier + remoteType.Name);
			if (localType != null)
			{
				// Passing true allows the private parameterless constructors of the attributes.
				object localAtt = Activator.CreateInstance(localType, true);

				// For each field in the remote attribute, get the corresponding field from the local attribute
				CopyFields(localType, localAtt, remoteType, remoteAtt);
				return (localAtt);
			}
			// Attributes with no local match are passed through unchanged.
			return (remoteAtt);
		}

		/// <summary>
		/// Populates an object with the same values as an existing object (similar to a copy constructor)
		/// </summary>
		private static void CopyFields(Type lhsType, object lhs, Type rhsType, object rhs)
		{
			// Only fields declared on the type itself are returned; private fields of base classes
			// are not copied.
			foreach (FieldInfo rhsFieldInfo in rhsType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
			{
				FieldInfo lhsFieldInfo = lhsType.GetField(rhsFieldInfo.Name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (lhsFieldInfo != null)
				{
					lhsFieldInfo.SetValue(lhs, rhsFieldInfo.GetValue(rhs));
				}
			}
		}

		/// <summary>
		/// Ensure that there is only a single copy of all types within the Import.Control project
		/// </summary>
		public static void EnsureSingleCopyOfImportAttributes(Assembly assembly)
		{
			Hashtable attributeTypeTable = new Hashtable();
			// GetTypes throws ReflectionTypeLoadException if any type in the assembly cannot be
			// loaded.
			foreach (Type type in assembly.GetTypes())
			{
				// Compares by short name, so two copies in different namespaces count as
				// duplicates and cause an exception that names both namespaces.
				if (AttributeNames.Contains(type.Name))
				{
					if (attributeTypeTable.ContainsKey(type.Name))
					{
						string lhsNamespace = ((Type)attributeTypeTable[type.Name]).Namespace;
						string rhsNamespace = type.Namespace;
						throw new Exception(string.Format("More than one copy of type '{0}' was found in assembly '{1}'.  One was found in the namespace '{2}' and the other in the namespace '{3}'.",
							type.Name, assembly.GetName().Name, lhsNamespace, rhsNamespace));
					}
					attributeTypeTable[type.Name] = type;
				}
			}
		}

		private ImportUtility()
		{ }
	}
}
