/*
 * Looks up the interface method by name only, using Type.GetMethod, and ignores parameter types.
 */
using System;
using System.Reflection;

namespace IxbeLix.Runtime
{
	internal static class MethodInfoExtensions
	{
		public static MethodInfo GetInterfaceDefinition(this MethodInfo method, Type implementedInterface)
		{
			return implementedInterface.GetMethod(method.Name);
		}
	}
}
