/*
 * Gathers reflection helpers used across the repository. They map enum members to types, and back,
 * through EnumTypeEquivalentAttribute, and resolve types by name while rejecting non-public ones.
 * They also pick the properties and methods a type offers to UDFs, filtered by attributes, and
 * build single-table DataSets of names and display names for list choices. The lookups scan
 * members in the order reflection returns them and take the first match.
 */
using IxbeLix.Repository;
using IxbeLix.Repository.Attributes;

namespace IxbeLix.Shared
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Reflection;
    using System.Data;
    using System.Linq;

    [EditorBrowsable(EditorBrowsableState.Never), Obfuscation]
    public static class TypeUtils
	{
        [Obfuscation]
        internal static Type GetTypeFromEnumTypeEquivalent(Enum enumValue)
        {
            // Enum.GetFields also returns the value__ instance field, and the IsSpecialName test
            // skips it, so only the declared members are checked.
            foreach (FieldInfo info in enumValue.GetType().GetFields())
            {
                if (!info.IsSpecialName)
                {
                    EnumTypeEquivalentAttribute[] attribsArr = (EnumTypeEquivalentAttribute[])info.GetCustomAttributes(typeof(EnumTypeEquivalentAttribute), false);
                    if (attribsArr.Length > 0)
                    {
                        // Matches on the name that ToString gives. A combined flags value such as
                        // "A, B" matches no member and returns null, as does a member without the
                        // attribute.
                        if (enumValue.ToString() == info.Name)
                        {
                            return attribsArr[0].TypeEquivalent;
                        }
                    }
                }
            }
            return null;
        }

        [Obfuscation]
        internal static Enum GetEnumTypeEquivalentFromType(Type valType, Type enumType)
        {
            foreach (FieldInfo info in enumType.GetFields())
            {
                if (!info.IsSpecialName)
                {
                    EnumTypeEquivalentAttribute[] attribsArr = (EnumTypeEquivalentAttribute[])info.GetCustomAttributes(typeof(EnumTypeEquivalentAttribute), false);
                    if (attribsArr.Length > 0)
                    {
                        // Compares full names, not Type instances, so a same-named type loaded
                        // from another assembly also matches. The result is the first such member,
                        // parsed back into a boxed enum value.
                        if (attribsArr[0].TypeEquivalent.FullName == valType.FullName)
                        {
                            return (Enum)Enum.Parse(enumType, info.Name, false);
                        }
                    }
                }
            }
            return null;
        }

        [Obfuscation]
        public static Type GetTypeThrowNonPublic(string typeName, Assembly assembly)
        {
            string typeAndAssembly = typeName;
            if (assembly != null)
            {
                AssemblyName assemblyName = new AssemblyName(assembly.FullName);
                // Builds an assembly-qualified name. Type.GetType returns null rather than
                // throwing when no such type exists, so a missing type comes back as null.
                typeAndAssembly = typeName + "," + assemblyName;
            }

            Type result = Type.GetType(typeAndAssembly);
            // Nested types report IsPublic as false even when declared public, so they are
            // rejected here too.
            if (result != null && result.IsPublic == false)
            {
                throw new IxbeLix.Common.Exceptions.RuleException(string.Format("The type '{0}' is missing or non-public", typeName));
            }

            return result;
        }

        [Obfuscation]
        public static Type GetTypeThrowNonPublic(string typeName, string assemblyName)
        {
            string typeAndAssembly = typeName;
            if (assemblyName != null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Accepts either the full display name or the simple name of an already loaded
                    // assembly, and the first match wins. If nothing matches, the bare type name
                    // is resolved, which only searches the calling assembly and the core library.
                    if (assembly.GetName().FullName == assemblyName ||
                        assembly.GetName().Name == assemblyName)
                    {
                        typeAndAssembly = typeName + "," + assembly.GetName()?.ToString();
                        break;
                    }
                }
            }

            Type result = Type.GetType(typeAndAssembly);
            if (result != null && result.IsPublic == false)
            {
                throw new IxbeLix.Common.Exceptions.RuleException(string.Format("The type '{0}' is missing or non-public", typeName));
            }

            return result;

        }

        [Obfuscation]
        public static Type GetTypeThrowNonPublic(string typeAndAssembly)
        {
            string[] splitTypeAssemblyNames = typeAndAssembly.Split(',');
            return GetTypeThrowNonPublic(splitTypeAssemblyNames.Length > 0 ? splitTypeAssemblyNames[0].Trim() : null,
                                         splitTypeAssemblyNames.Length > 1 ? splitTypeAssemblyNames[1].Trim() : null);

        }


        // Used to determine a set of functions or properties which can be used in UDF.
        internal static IEnumerable<MemberInfo> GetAllowedMembersForUdfs(Type defType, BindingFlags flags)
        {
            // Keeps members that carry neither EditorBrowsable(Never) nor a
            // TypeMemberDiscriminator set to DisallowedForUdfs. Inherited attributes count as
            // well. The query is lazy, so attributes are read only when the result is enumerated.
            IEnumerable<PropertyInfo> properties = defType.GetProperties(flags).Cast<PropertyInfo>()
                .Select(member => new {member, attrs = member.GetCustomAttributes(true)})
                .Where(a => a.attrs.Count(attr => attr is EditorBrowsableAttribute 
                    && (attr as EditorBrowsableAttribute).State == EditorBrowsableState.Never) == 0
                    && a.attrs.Count(attr => attr is TypeMemberDiscriminatorAttribute 
                    && (attr as TypeMemberDiscriminatorAttribute).Discriminator == MemberDiscriminator.DisallowedForUdfs) == 0)
                .Select(a => a.member);

            // GetMethods also returns property accessors such as get_X. Attributes placed on a
            // property are not on its accessors, so those accessors pass this filter.
            IEnumerable<MethodInfo> methods = defType.GetMethods(flags).Cast<MethodInfo>()
                .Select(member => new {member, attrs = member.GetCustomAttributes(true)})
                .Where(a => a.attrs.Count(attr => attr is EditorBrowsableAttribute 
                    && (attr as EditorBrowsableAttribute).State == EditorBrowsableState.Never) == 0
                    && a.attrs.Count(attr => attr is TypeMemberDiscriminatorAttribute 
                    && (attr as TypeMemberDiscriminatorAttribute).Discriminator == MemberDiscriminator.DisallowedForUdfs) == 0)
                .Select(a => a.member);

            // Union drops any member that appears in both sequences.
            return properties.Union(methods.Cast<MemberInfo>());
        }
        [EditorBrowsable(EditorBrowsableState.Never), Obfuscation]
        internal static IEnumerable<MemberInfo> GetAllowedMembersForUdfs(Type defType)
        {
            // With only public instance members, static members are never offered.
            return GetAllowedMembersForUdfs(defType, BindingFlags.Instance | BindingFlags.Public);
        }

        internal static DataTable CreateListDataTable()
        {
            DataSet set = new DataSet();
            DataTable displayNamesTable = new DataTable();

            displayNamesTable = set.Tables.Add();
            displayNamesTable.Columns.Add("Value");
            // Making Value the primary key lets Rows.Contains look up by value, and Rows.Add
            // rejects a second row with the same Value.
            displayNamesTable.PrimaryKey = new DataColumn[] { displayNamesTable.Columns["Value"] };
            displayNamesTable.Columns.Add("DisplayName");

            return displayNamesTable;
        }
        internal static void AddToListDataTableOnlyIfNotBlankNotDup(DataTable tbl, string value, string text)
        {
            // Whitespace-only values are skipped, but a stored value keeps its original, untrimmed
            // text.
            if (value.Trim() == String.Empty) return;
            if (tbl.Rows.Contains(value) == true) return;
            tbl.Rows.Add(new object[] { value, text });
        }
        internal static void AddToListOnlyIfNotBlankNotDup(List<string> list, string value)
        {
            if (value.Trim() == String.Empty) return;
            // List.Contains compares exactly, so "a" and " a" are both kept.
            if (list.Contains(value) == true) return;
            list.Add(value);
        }

        /// <summary>
        /// Lists the type's public fields, which for an enum are its member names, as Value and
        /// DisplayName rows. With requireDisplayNameAttrib, only members carrying
        /// EnumListDisplayItemAttribute are listed. For example, a member Navy whose attribute's
        /// DisplayName is "Dark blue" gives the row (Navy, Dark blue), and one whose DisplayName is
        /// null gives (Navy, Navy).
        /// </summary>
        internal static DataTable GetListDisplayNames(Type type, bool requireDisplayNameAttrib)
        {
            DataTable tbl = CreateListDataTable();

            FieldInfo[] fields = type.GetFields();
            foreach (FieldInfo info in fields)
            {
                if (!info.IsSpecialName)
                {
                    if (requireDisplayNameAttrib == true)
                    {
                        EnumListDisplayItemAttribute[] attribsArr = (EnumListDisplayItemAttribute[])info.GetCustomAttributes(typeof(EnumListDisplayItemAttribute), false);
                        if (attribsArr.Length > 0)
                        {
                            if (attribsArr[0].DisplayName == null)
                            {
                                tbl.Rows.Add(new object[] { info.Name, info.Name });
                            }
                            else
                            {
                                tbl.Rows.Add(new object[] { info.Name, attribsArr[0].DisplayName });
                            }
                        }
                    }
                    else
                    {
                        tbl.Rows.Add(new object[] { info.Name, info.Name });
                    }
                }
            }

            return tbl;
        }

        /// <summary>
        /// Passes straight through to Type.FindInterfaces, which hands criteria to the filter for
        /// each interface.
        /// </summary>
        public static Type[] FindInterfaces(TypeFilter typeFilter,Type target, object criteria)
        {
            return target.FindInterfaces(typeFilter, criteria);
        }

        public static bool IsNested(this Type t)
        {
            return t.IsNested;
        }

        /// <summary>
        /// Includes attributes inherited from base types and returns only the first one found. A
        /// null type or a missing attribute gives null.
        /// </summary>
        public static T GetAttribute<T>(this Type type) where T : Attribute
        {
            // If no backing Type, return null
            if(type == null) return null;
            
            var attributes = (T[]) type.GetCustomAttributes(typeof(T), true);

            return attributes.Length > 0
                ? attributes[0]
                : null;
        }
    }

}
