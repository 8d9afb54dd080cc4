/*
 * Builds RSObjectInfo descriptions for IntelliSense from three sources: a type loaded by assembly
 * and name, an entity in a rule application schema, and the Interop script object. The Interop
 * description is built once and cached in a static field. GetSurrogates scans a fixed set of
 * meta-object interfaces for TypeSurrogateAttribute entries and yields each interface whose
 * attribute targets the given type. TypeSurrogateAttribute itself only carries that target type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IxbeLix.Runtime.Scripting.Reflection;
using RuleRepository = IxbeLix.Repository;

namespace IxbeLix.Runtime.Scripting.IntelliSense.Reflection
{
    [System.Reflection.Obfuscation(ApplyToMembers = true)]
    internal static class IntelliSenseReflector
    {
        /// <summary>
        /// Filled on the first ReflectInteropType call and returned as is afterwards.
        /// </summary>
        private static RSObjectInfo _interopInfo;
        /// <summary>
        /// Fixed candidate list that GetSurrogates scans, set once by the static constructor.
        /// </summary>
        private static readonly IEnumerable<Type> s_surrogateLookupTypes;

		static IntelliSenseReflector()
		{
            s_surrogateLookupTypes = new[] { typeof(ICollectionMetaObject), typeof(IEnumerableMetaObject) };
        }

		public static RSObjectInfo ReflectType(string assemblyName, string typeName)
		{
			Assembly asm = RuleRepository.Utilities.AssemblyLoaderUtility.LoadAssembly(assemblyName, null);
			if (asm != null)
			{
				// Assembly.GetType returns null for an unknown name, which becomes a null result.
				Type type = asm.GetType(typeName);

				if (type == null)
					return null;

				// Only name, namespace and type are filled; no members are reflected here.
				return new RSObjectInfo
								{
									Name = type.Name,
									Namespace = type.Namespace,
									ReflectedType = type
								};
			}

			return null;
		}

		public static RSObjectInfo ReflectRuleAppSchemaType(RuleRepository.RuleApplicationDef ruleApp, string entityName)
		{
			var entity = ruleApp.Entities[entityName];

			if (!ReferenceEquals(entity, null))
			{
				var info = new RSObjectInfo
				{
					Name = entity.Name,
					Namespace = "RuleAppSchema"
				};
                // The reflected type is EntityDef itself, and every field property below is typed
                // as FieldDef. The member type is the field's data type entity name, held as a
                // string.
                info.ReflectedType = typeof(RuleRepository.EntityDef);
				var props = new List<RSPropertyInfo>();

				foreach (RuleRepository.FieldDef field in entity.Fields)
				{
					var prop = new RSPropertyInfo
					{
						Name = field.Name,
						PropertyType = InferRuleAppSchemaType(field.Name),
						CollectionMemberType = field.DataTypeEntityName
					};
                    prop.DeclaringType = typeof(RuleRepository.EntityDef);

					props.Add(prop);
				}

				info.SetProperties(props.ToArray());
				
				return info;
			}

			return null;
		}

		public static RSObjectInfo ReflectInteropType()
		{
			// A cached result returns without taking the lock.
			if (_interopInfo != null)
				return _interopInfo;

			lock (typeof(IntelliSenseReflector))
			{
				_interopInfo = new RSObjectInfo
				{
					IsStatic = true
				};

				// Members are read from a live Interop script object made with a null argument.
				ScriptObject iopSO = Interop.Make(null);
				var props = new List<RSPropertyInfo>();

				foreach (string member in iopSO.Properties)
				{
					var propInfo = new RSPropertyInfo
					{
						Name = member,
						PropertyType = InferType(member)
					};
					propInfo.DeclaringType = iopSO.GetType();
					props.Add(propInfo);
				}
				
				var methods = new List<RSMethodInfo>();

				foreach (string member in iopSO.Methods)
				{
					object obj = iopSO.Get(member);

					// Only members whose values are delegates become methods. Their parameters and
					// return type come from the delegate's target method.
					var del = obj as Delegate;

					if (del != null)
					{
						var methodInfo = new RSMethodInfo
						{
							Name = member
						};
						methodInfo.SetParameters(del.Method.GetParameters());
						methodInfo.ReturnType = del.Method.ReturnType;

						methods.Add(methodInfo);
					}
				}

				_interopInfo.Name = iopSO.Class;
				_interopInfo.SetProperties(props.ToArray());
				_interopInfo.SetMethods(methods.ToArray());
				
				_interopInfo.ReflectedType = iopSO.GetType();
			}

			return _interopInfo;
		}

		/// <summary>
		/// Lazy iterator over the candidates. A candidate is yielded when an attribute's
		/// SurrogateFor equals the type or passes the IsImplementsInterface check. Because the
		/// attribute allows multiples, one candidate can be yielded once per matching attribute.
		/// </summary>
		public static IEnumerable<Type> GetSurrogates(Type type)
		{
            foreach (var candidate in s_surrogateLookupTypes)
            {
                var mds = candidate.GetCustomAttributes(false);
                foreach (object md in mds)
                {
                    // The exact type comparison ignores subclasses of TypeSurrogateAttribute.
                    if (md.GetType() == typeof(TypeSurrogateAttribute))
                    {
                        var typeSurrogateAttribute = md as TypeSurrogateAttribute;
                            if (typeSurrogateAttribute != null)
                                if (typeSurrogateAttribute.SurrogateFor == type ||
                                    type.IsImplementsInterface(typeSurrogateAttribute.SurrogateFor)
                                )
                                {
                                    yield return candidate;
                                }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a member name to a type: "Regex" gives the Regex type, and other names are tried
        /// under System, so "Math" looks up System.Math. Names not found give null.
        /// </summary>
        private static Type InferType(string name)
        {
            if (name == "Regex")
                return typeof(System.Text.RegularExpressions.Regex);

            return Type.GetType("System" 
				+ Type.Delimiter
				+ name);
        }

        private static Type InferRuleAppSchemaType(string name)
        {
            return typeof(RuleRepository.FieldDef);
        }
    }

    /// <summary>
    /// The attribute can be applied several times per type and is not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = false)]
    [Obfuscation(ApplyToMembers = true)]
    internal class TypeSurrogateAttribute : Attribute
    {
        private readonly Type _surrogateFor;

        public Type SurrogateFor => _surrogateFor;

        public TypeSurrogateAttribute(Type surrogateFor)
        {
            _surrogateFor = surrogateFor;
        }
    }
}
