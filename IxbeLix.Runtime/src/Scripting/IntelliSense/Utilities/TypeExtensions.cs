/*
 * Reports whether a type's interfaces, including those inherited from base types, contain the
 * given interface exactly.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.Utilities {
	using System;
	using System.Collections.Generic;

	internal static class TypeExtensions {
		public static bool IsImplementsInterface(this Type type, Type intf) {
			var ints = new List<Type>();
			ints.AddRange(type.GetInterfaces());
			return ints.Contains(intf);
		}
	}

}
