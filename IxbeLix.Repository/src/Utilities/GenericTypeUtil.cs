/*
 * Turns a textual name of a constructed generic type, such as "Foo.Box`1[[Foo.Item, ItemLib]],
 * BoxLib", into a runtime Type. The two-argument overload splits off the outer assembly name and
 * passes both parts to the three-argument overload. That overload loads each type argument from
 * its own assembly, then loads the generic definition and closes it over the arguments with
 * MakeGenericType. throwOnError decides whether a name that does not parse, or a type that is not
 * found, throws or yields null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.Schema;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Utilities
{
    [System.Reflection.Obfuscation]
    internal sealed class GenericTypeUtil
    {
        /// <summary>
        /// Captures the base name up to the first '[' (its character class excludes brackets) and
        /// everything up to the last ']' as the argument text; for "Foo.Box`1[[Foo.Item, ItemLib]]"
        /// that gives "Foo.Box`1" and "[Foo.Item, ItemLib]".
        /// </summary>
        private static readonly Regex   s_typeRegex = new Regex(@"(?<type>[a-zA-Z0-9_.`+]+)\[(?<args>.+)\]");
        /// <summary>
        /// Matches each "[TypeName, AssemblyName]" pair inside the argument text; anything after
        /// the assembly name, such as version or culture, is matched but not captured.
        /// </summary>
        private static readonly Regex   s_argsRegex = new Regex(@"\[(?<type>[a-zA-Z0-9_+.`]+),\s*(?<assembly>[a-zA-Z0-9._]+)(,[^\[\]]*)?\]");
        /// <summary>
        /// The greedy .* runs to the last ']' so the whole bracketed argument list stays with the
        /// type, and the assembly class stops at the next comma, leaving out any version or culture
        /// that follows.
        /// </summary>
        private static readonly Regex   s_assmQualifiedNameRegex = new Regex(@"(?<type>[a-zA-Z0-9_+.`]+\[.*\]),\s*(?<assembly>[a-zA-Z0-9_.]+)");

        public static Type GetConstructedGenericType(string assemblyQualifiedTypeName, bool throwOnError)
        {
            Match match = s_assmQualifiedNameRegex.Match(assemblyQualifiedTypeName);
            Type retType = null;

            if ( match.Success )
            {
                string typeName = match.Groups["type"].Value;
                string assemblyName = match.Groups["assembly"].Value;
			
                retType = GetConstructedGenericType(typeName, assemblyName, throwOnError);
            }
            else if ( throwOnError )
            {
                throw new RuleException("assemblyQualifiedTypeName does not appear to have type and assembly names.");
            }
	    
            return retType;
        }

        public static Type GetConstructedGenericType(string typeName, string assemblyName, bool throwOnError)
        {
            Type constructedGenericType = null;
            Match typeMatch = s_typeRegex.Match(typeName);
		
            if ( typeMatch.Success )
            {
                Group argGroup = typeMatch.Groups["args"];
                string baseTypeName = typeMatch.Groups["type"].Value;
                List<Type> typeArgs = new List<Type>();
			
                // Find the types for the generic type arguments.
                foreach ( Match typeArgMatch in s_argsRegex.Matches(argGroup.Value) )
                {
                    string typeArgAssmName = typeArgMatch.Groups["assembly"].Value;
                    string typeArgTypeName = typeArgMatch.Groups["type"].Value;
                    Assembly typeArgAssm = AssemblyLoaderUtility.LoadAssembly(typeArgAssmName, AssemblyDef.GetDefaultEndPointAssembliesDir());
				
                    // NOTE: The Assembly.GetType method requires the 
                    // full type name (ie. NamespaceName.NestedNamespaceName.TypeName)
                    // when it is case sensitive.
                    Type typeArg = typeArgAssm.GetType(typeArgTypeName, throwOnError);
                    // Assembly.GetType returns null only when throwOnError is false; the method
                    // then gives up before loading the generic definition's assembly.
                    if ( typeArg == null )
                    {
                        return null;
                    }
                    typeArgs.Add(typeArg);
                }
			
                // Construct the generic type name portion
                Assembly typeAssm = AssemblyLoaderUtility.LoadAssembly(assemblyName, AssemblyDef.GetDefaultEndPointAssembliesDir());
                // With throwOnError false a missing base type gives null here, and null
                // is returned.
                Type baseType = typeAssm.GetType(baseTypeName, throwOnError);
                if ( baseType != null )
                {
                    // The argument count comes from how many bracketed pairs matched, so it must
                    // equal the definition's arity or MakeGenericType throws ArgumentException.
                    constructedGenericType = baseType.MakeGenericType(typeArgs.ToArray());
                }
            }
            else if ( throwOnError )
            {
                throw new RuleException("typeName does not appear to be a generic type name.");
            }
		
            return constructedGenericType;
        }

        /// <summary>
        /// Generic type names in .NET carry a backtick before their arity, as in "List`1", so any
        /// backtick in the name counts as generic.
        /// </summary>
        public static bool IsGenericTypeName(string typeName)
        {
            return (typeName.IndexOf('`') > -1);
        }
    }
}
