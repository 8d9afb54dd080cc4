/*
 * Maps script type names to CLR types, entity definitions and assembly-bound types for
 * IntelliSense parsing.
 */
using System;
using IxbeLix.Repository;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
    abstract class TypeResolver
	{
	    public abstract Type Resolve(string typeName);
        public abstract EntityDef GetEntityInfo(string typeName);
        public abstract Type GetBoundAssemblyType(string assemblyName, string typeName);
	}
}
