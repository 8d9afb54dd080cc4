/*
 * Translates repository definitions of user-defined functions into the CLR types and argument
 * descriptions that scripting IntelliSense uses. Argument and return data types all pass through
 * one switch, ConvertReposToType. Any type the switch cannot map is handed to the TypeResolver as
 * an entity lookup by name, so every public method here depends on that switch's mapping.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.Utilities
{
    using System;

    using IxbeLix.Repository.ValueLists;
    using IxbeLix.Repository;
    using IxbeLix.Runtime.Scripting.Reflection;
    using IxbeLix.Repository.UDFs;

    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = false)]
	internal static class FunctionHelper
	{
	    /// <summary>
	    /// Returns one Type per argument, in argument order. An empty argument collection yields an
	    /// empty array, and a data type the switch does not list leaves a null slot.
	    /// </summary>
	    public static Type[] GetFunctionTypes(UdfDef udf)
	    {
            Type[] types = new Type[udf.FunctionArguments.Count];
            for (int i = 0; i < udf.FunctionArguments.Count; i++)
            {
				types[i] = ConvertReposToType(udf.FunctionArguments[i].ArgumentTypeInfo.DataType);
            }
            return types;
	    }

        public static Type GetFunctionReturnType(UdfDef udf)
        {
			// None maps to null here, unlike ConvertReposToType which maps it to object, so an
			// untyped return reports no type.
			if (udf.ReturnTypeInfo.DataType == DataType.None)
				return null;
			return ConvertReposToType(udf.ReturnTypeInfo.DataType);
        }

        /// <summary>
        /// Builds one RSArgumentInfo per argument and copies its name and description. Each entry
        /// gets either ReflectedType or BoundClassInfo, never both.
        /// </summary>
        public static RSArgumentInfo[] GetFunctionArguments(UdfArgumentDefCollection args, TypeResolver typeResolver)
        {
            RSArgumentInfo[] arguments = new RSArgumentInfo[args.Count];

            for(int i = 0; i < args.Count; i++)
            {
                RSArgumentInfo rsArgumentInfo = arguments[i] = new RSArgumentInfo();
                rsArgumentInfo.Name = args[i].Name;

                // Only a data type outside the switch's listed cases gives null here. Entity and
                // Complex map to typeof(EntityDef), so they take the ReflectedType branch.
                Type argType = ConvertReposToType(args[i].ArgumentTypeInfo.DataType);
                if (argType == null)
                {
                    // The entity is resolved by DataTypeEntityName, not by a full type name.
                    EntityDef boundClassInfo = typeResolver.GetEntityInfo(args[i].ArgumentTypeInfo.DataTypeEntityName);
                    rsArgumentInfo.BoundClassInfo = boundClassInfo;
                }
                else
                {
                    rsArgumentInfo.ReflectedType = argType;
                }

                rsArgumentInfo.Description = args[i].Description;
            }

            return arguments;
        }

        /// <summary>
        /// Date and DateTime both map to DateTime; Entity and Complex both map to EntityDef;
        /// unknown values return null.
        /// </summary>
        internal static Type ConvertReposToType(DataType dataType)
        {
            switch(dataType)
            {
                case DataType.Boolean:
                    return typeof(bool);
                case DataType.Number:
                    return typeof(decimal);
                case DataType.Integer:
                    return typeof(int);
                case DataType.String:
                    return typeof(string);
                case DataType.Date:
                case DataType.DateTime:
                    return typeof(DateTime);
                case DataType.None:
                    return typeof(object);
                case DataType.Entity:
                case DataType.Complex:
                    return typeof(EntityDef);
				case DataType.valueList:
					return typeof(InlineValueListDef);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Resolves the return's FullTypeName through the resolver whatever its DataType, so the
        /// lookup runs even for primitive or None returns.
        /// </summary>
        internal static EntityDef GetFunctionBoundReturnType(UdfDef udf, TypeResolver typeResolver)
        {
            return typeResolver.GetEntityInfo(udf.ReturnTypeInfo.FullTypeName);
        }
	}
}
