/*
 * Builds a script-facing model of .NET members: RSObjectInfo wraps a reflected type and lists its
 * properties, methods and fields as RSPropertyInfo, RSMethodInfo and RSFieldInfo entries. Members
 * come from the type itself and from its IntelliSense surrogate types, then pass through
 * per-instance predicates that hide plumbing, underscore-named, obsolete or non-allow-listed
 * members. Results are cached per binding flags and filter, and the parameterless getters also
 * keep a default list that callers can replace or edit. RSMethodInfo rebuilds its argument list
 * lazily by reflection and formats a signature string.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Runtime.Scripting.IntelliSense;
using IxbeLix.Runtime.Scripting.IntelliSense.Reflection;
using IxbeLix.Runtime.Scripting.Reflection;
using IxbeLix.Shared;

namespace IxbeLix.Runtime.Scripting.Reflection
{
	/// <summary>
	/// Describes one method: its name plus the declaring type and parameter types needed to find it
	/// again by reflection, with arguments and a display signature derived on demand.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	internal sealed class RSMethodInfo : RSNamedObject
	{
		public Guid Guid { get; set; }

		/// <summary>
		/// Recomputed on every read; for example, declaring type System.String and Name "Trim" give
		/// "System.String.Trim", since Type.Delimiter is '.'.
		/// </summary>
		public string FullName
		{
			get { return GetFullName(); }
		}

		public Type DeclaringType { get; set; }
		public Type ReturnType { get; set; }
		public Type[] Types { get; set; }
		public EntityDef BoundReturnType { get; set; }
		public MethodInfo MethodInfo { get; internal set; }

		public string FullSignature
		{
			get { return GetFullSignature(); }
		}

		/// <summary>
		/// Null means not computed yet; it is filled by GetArguments, SetArguments or
		/// SetParameters.
		/// </summary>
		private RSArgumentInfo[] _arguments;

		/// <summary>
		/// On first call it looks the method up again on DeclaringType by Name and Types and maps
		/// each parameter to an RSArgumentInfo. With no declaring type or no match it caches an
		/// empty array, so the lookup is not retried.
		/// </summary>
		public RSArgumentInfo[] GetArguments()
		{
			if(_arguments == null)
			{
				if(DeclaringType != null)
				{
					var method = DeclaringType.GetMethod(Name, Types);
					if(method != null)
					{
						var arguments = method.GetParameters().Select(parameter => new RSArgumentInfo { Name = parameter.Name, ReflectedType = parameter.ParameterType }).ToArray();
						_arguments = arguments;
					}
					else
					{
						_arguments = new RSArgumentInfo[0];
					}
				}
				else
				{
					_arguments = new RSArgumentInfo[0];
				}
			}
			
			
			return _arguments;
		}

		/// <summary>
		/// Replaces the cached list as is; passing null makes the next GetArguments call rebuild it
		/// from reflection.
		/// </summary>
		public void SetArguments(RSArgumentInfo[] arguments)
		{
			_arguments = arguments;
		}
		
		/// <summary>
		/// Unlike SetArguments, a null array leaves the current arguments unchanged.
		/// </summary>
		public void SetParameters(ParameterInfo[] parameters)
		{
			if(parameters != null)
			{
				var arguments = parameters.Select(parameter => new RSArgumentInfo { Name = parameter.Name, ReflectedType = parameter.ParameterType }).ToArray();
				_arguments = arguments;
			}
		}

		private string GetFullName()
		{
			var fullName = String.Empty;
			if(DeclaringType != null)
			{
				fullName = DeclaringType.FullName + Type.Delimiter;
			}
			return fullName + Name;
		}
		
		/// <summary>
		/// A method with no arguments gets no parentheses, so its signature equals FullName. For
		/// example, Foo(int, List&lt;string&gt;) on Ns.T gives
		/// "Ns.T.Foo(System.Int32,System.Collections.Generic.List{System.String})".
		/// </summary>
		private string GetFullSignature()
		{
			var signature = new StringBuilder(FullName);
			var args = GetArguments();
			if(args.Length != 0)
			{
				var types = args.Select(arg => NormalizeTypeName(arg.ReflectedType));
				signature.Append("(");
				signature.Append(String.Join(",", types.ToArray()));
				signature.Append(")");
			}
			return signature.ToString();

		}
		/// <summary>
		/// Generic types are written as namespace, the name without its arity suffix, and the type
		/// arguments in braces, recursing for nested generics. For example,
		/// Dictionary&lt;string,int&gt; has Name "Dictionary`2", the backtick sits at index 10, and
		/// the result is "System.Collections.Generic.Dictionary{System.String,System.Int32}". Other
		/// types use Type.ToString, and null gives an empty string.
		/// </summary>
		private static string NormalizeTypeName(Type type)
		{
			if(type != null)
			{
				if(type.IsGenericType)
				{
					var normalized = new StringBuilder();
					normalized.Append(type.Namespace);
					normalized.Append(Type.Delimiter);
					int backTickIndex = type.Name.IndexOf("`");
					normalized.Append(backTickIndex >= 0 ? type.Name.Substring(0, backTickIndex) : type.Name);
					var genericArguments = type.GetGenericArguments();
					if(genericArguments.Length != 0)
					{
						normalized.Append("{");
						var isFirst = true;
						foreach(var arg in genericArguments)
						{
							if (isFirst)
							{
								isFirst = false;
							}
							else
							{
								normalized.Append(",");
							}
							normalized.Append(NormalizeTypeName(arg));
						}
						normalized.Append("}");
					}
					return normalized.ToString();
				}
				return type.ToString();
			}
			return String.Empty;

		}

		public override RSObjectType RSObjectType
		{
			get { return RSObjectType.Method; }
		}

	}

	/// <summary>
	/// Common base for script-visible named entries; each subclass reports which kind of entry it
	/// is.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	internal abstract class RSNamedObject
	{
		private string _name;

		public string Name
		{
			// A null name is stored as given but always read back as an empty string.
			get { return _name ?? string.Empty; }
			set { _name = value; }
		}

		public abstract RSObjectType RSObjectType { get; }
	}

	/// <summary>
	/// Describes a type or object visible to scripts; its member lists come from ReflectedType,
	/// filtered through MethodFilter and PropertyFilter.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	internal class RSObjectInfo : RSNamedObject
	{
		/// <summary>
		/// Used only as name sets. Each is built once, lazily, by a filter from the declaring type
		/// it meets first, then reused for every later call on this instance, whatever type or
		/// flags those calls use.
		/// </summary>
		private SortedList<string, string> _allowedProperties;
		private SortedList<string, string> _allowedMethods;

		/// <summary>
		/// These lambdas capture this instance's allowed-name sets and also serve as cache keys in
		/// the member caches.
		/// </summary>
		public readonly Predicate<RSMethodInfo, BindingFlags> MethodFilter;
		public readonly Predicate<RSPropertyInfo, BindingFlags> PropertyFilter;

		/// <summary>
		/// The default method lookup covers instance members only, while the property and field
		/// lookups also include static ones.
		/// </summary>
		private const BindingFlags DefaultLookup = BindingFlags.Public | BindingFlags.Instance;
		private const BindingFlags DefaultPropertyLookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		private const BindingFlags DefaultFieldLookup = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

		public RSObjectInfo()
		{
			MethodFilter = (method, bindingFlags) =>
				               {
							   

								   // Entries without a declaring type are accepted before any
								   // other check, and they do not trigger building the allowed
								   // set.
								   if (method.DeclaringType == null)
								   {
									   return true;
								   }

					               // Overloads share one name, so duplicates are skipped and the
					               // set holds each method name once.
					               if (_allowedMethods == null)
					               {
						               _allowedMethods = new SortedList<string,string>();
						               foreach (var mi in IxbeLix.Shared.TypeUtils.GetAllowedMembersForUdfs(method.DeclaringType, bindingFlags).Where(mi => mi.MemberType == MemberTypes.Method))
						               {
							               if (!_allowedMethods.ContainsKey(mi.Name))
							               {
								               _allowedMethods.Add(mi.Name, mi.Name);
							               }
						               }
					               }

					               // Only entries backed by a MethodInfo are checked against the
					               // allowed names; entries without one pass this step.
					               if (method.MethodInfo != null)
					               {
						               if (_allowedMethods != null && !_allowedMethods.ContainsKey(method.MethodInfo.Name))
						               {
							               return false;
						               }
					               }
					

					               // Any name containing an underscore is hidden, which takes out
					               // accessor and operator methods such as get_Item or
					               // op_Equality.
					               if (!String.IsNullOrWhiteSpace(method.Name) && method.Name.Contains("_"))
									   return false;

								   // Engine collection types hide their Remove, Contains and
								   // IndexOf methods.
								   if (TypeHelpers.IsEngineCollection(method.DeclaringType) && !String.IsNullOrWhiteSpace(method.Name))
                                   {
                                       if (method.Name == "Remove" || method.Name == "Contains" || method.Name == "IndexOf")
                                       {
                                           return false;
                                       }
                                   }

									if(method.MethodInfo != null)
									{
										// Passing false reads only attributes declared directly on
										// the method, so inherited Obsolete markers are not seen.
										var attribs = method.MethodInfo.GetCustomAttributes(false);
										if(attribs != null)
										{
											foreach(var attrib in attribs)
											{
												if(attrib is ObsoleteAttribute)
												{
													return false;
												}
							}
						}
					}



					return true;
				};

			PropertyFilter = (property, bindingFlags) =>
				{



					if (property.DeclaringType == null)
					{
						return true;
					}

					// The allowed property set is built only for RuleRepositoryDefBase and its
					// subclasses, but once built the check below applies it to every property this
					// filter sees.
					if (property.DeclaringType.IsSubclassOf(typeof (RuleRepositoryDefBase)) ||
					    property.DeclaringType == typeof (RuleRepositoryDefBase))
					{
						if (_allowedProperties == null)
						{
							_allowedProperties = new SortedList<string, string>();
							foreach (var mi in IxbeLix.Shared.TypeUtils.GetAllowedMembersForUdfs(property.DeclaringType, bindingFlags).Where(mi => mi.MemberType == MemberTypes.Property))
							{
								if (!_allowedProperties.ContainsKey(mi.Name))
								{
									_allowedProperties.Add(mi.Name, mi.Name);
								}
							}
						}
					}
					if (_allowedProperties != null && !_allowedProperties.ContainsKey(property.Name))
						return false;

					
					// The indexer, exposed by reflection as "Item", is hidden on engine
					// enumerables.
					if (TypeHelpers.IsEngineEnumerable(property.DeclaringType) && property.Name == "Item")
					{
						return false; 
					}

					if (TypeHelpers.IsEngineCollection(property.DeclaringType))
					{
						if (property.Name == "SyncRoot" || property.Name == "IsFixedSize" || property.Name == "IsReadOnly" || property.Name == "IsSynchronized")
						{
							return false;
						}
					}

					// The interface is matched by name through IsImplementsInterface, and the
					// equality test covers ICollection itself, which does not list itself among
					// its interfaces.
					if (property.DeclaringType.IsImplementsInterface(typeof (ICollection)) ||
					    property.DeclaringType == typeof (ICollection))
					{
						if (property.Name == "SyncRoot" || property.Name == "IsSynchronized")
						{
							return false;
						}
					}

					//Don't show members with an EditorBrowsableAttribute, but only if the disable is set to Never
					if (property.PropertyInfo != null)
					{
						// Only attributes declared directly on the property are examined; any one
						// of the three matches hides it.
						var attribs = property.PropertyInfo.GetCustomAttributes(false);
						if (attribs != null)
						{
							foreach (var attrib in attribs)
							{
								if (attrib is EditorBrowsableAttribute)
								{
									//this attribute has a value that can be set to never; in that case we dont display it
									if ((attrib as EditorBrowsableAttribute).State == EditorBrowsableState.Never)
									{
										return false;
									}

								}
								else if (attrib is TypeMemberDiscriminatorAttribute)
								{
									if ((attrib as TypeMemberDiscriminatorAttribute).Discriminator == MemberDiscriminator.RuntimePropertyShowOnlyForEnumerable)
										return false;
								}
								//hide obsolete
								else if (attrib is ObsoleteAttribute)
									return false;
							}
						}
					}
					return true;
				};
		}

		/// <summary>
		/// The type whose members are listed; while it is null, every member getter returns an
		/// empty array.
		/// </summary>
		internal Type ReflectedType
		{
			get { return this._reflectedType; }
			set { this._reflectedType = value; }
		}

		internal AssemblyDef.ClassInfo BoundClassInfo { get; set; }

		public string Namespace
		{
			get { return this._namespace ?? string.Empty; }
			internal set { this._namespace = value; }
		}

		public virtual string FullName
		{
			get { return GetFullName(); }
		}

		/// <summary>
		/// When set on a non-interface type, the member getters switch their lookups from instance
		/// to static members.
		/// </summary>
		public bool IsStatic { get; internal set; }

		public bool IsEnumerable { get; internal set; }
		public Type CollectionMemberType { get; internal set; }

		/// <summary>
		/// Keyed by the effective binding flags and the filter delegate; the field cache always
		/// uses a null filter.
		/// </summary>
		private readonly MemberInfoCache<RSPropertyInfo> _propertyInfoCache = new MemberInfoCache<RSPropertyInfo>();
		private readonly MemberInfoCache<RSMethodInfo> _methodInfoCache = new MemberInfoCache<RSMethodInfo>();
		private readonly MemberInfoCache<RSFieldInfo> _fieldInfoCache = new MemberInfoCache<RSFieldInfo>();

		private Type _reflectedType;
		/// <summary>
		/// Default lists returned by the parameterless getters, kept apart from the per-flag caches
		/// so that the Set, Add and Remove methods change only these.
		/// </summary>
		private RSPropertyInfo[] _properties;
		private RSMethodInfo[] _methods;
		private RSFieldInfo[] _fields;
		private string _namespace;

		public RSPropertyInfo[] GetProperties()
		{
			if(this._properties == null)
			{
				this._properties = GetProperties(DefaultPropertyLookup);
			}
			return this._properties;
		}

		public RSPropertyInfo[] GetProperties(BindingFlags bindingFlags)
		{
			return GetProperties(bindingFlags, PropertyFilter);
		}

		/// <summary>
		/// ScriptObject and AssemblyDef.ClassInfo types expose no properties here.
		/// </summary>
		public RSPropertyInfo[] GetProperties(BindingFlags bindingFlags, Predicate<RSPropertyInfo, BindingFlags> propertyFilter)
		{
			if(this._reflectedType != null && this._reflectedType != typeof(ScriptObject) && this._reflectedType != typeof(AssemblyDef.ClassInfo))
			{
				if(this.IsStatic && this._reflectedType.IsInterface != true)
				{
					// XOR toggles the Instance bit: Public|Instance|Static becomes Public|Static,
					// and Public|Instance becomes Public|Static, but flags without Instance would
					// gain it.
					bindingFlags = (bindingFlags ^ BindingFlags.Instance) | BindingFlags.Static;
				}

				RSPropertyInfo[] properties = this._propertyInfoCache[bindingFlags, propertyFilter];
				if (properties == null)
				{
					// Each entry gets the reflected type as DeclaringType, even for inherited
					// properties, and the filters see that type. The query runs lazily until
					// ToArray, so filtering is done before the array is cached.
					var props = GetAllProperties(this._reflectedType, bindingFlags);
					properties = FilterProperties(this._reflectedType,
			                                       from pi in props
			                                       select
				                                       new RSPropertyInfo
					                                       {
						                                       Name = pi.Name,
						                                       PropertyType = pi.PropertyType,
						                                       PropertyInfo = pi,
						                                       DeclaringType = this._reflectedType
					                                       },
												propertyFilter,
												bindingFlags)
						.ToArray();

					this._propertyInfoCache.Add(bindingFlags, propertyFilter, properties);
					return properties;
				}
				return properties;
			}
			return new RSPropertyInfo[0];
		}

		public RSMethodInfo[] GetMethods()
		{
			if(this._methods == null)
			{
				this._methods = GetMethods(DefaultLookup);
			}
			return this._methods;
		}

		public RSMethodInfo[] GetMethods(BindingFlags bindingFlags)
		{
			return GetMethods(bindingFlags, MethodFilter);
		}

		/// <summary>
		/// Unlike GetProperties, an AssemblyDef.ClassInfo type is not excluded here.
		/// </summary>
		public RSMethodInfo[] GetMethods(BindingFlags bindingFlags, Predicate<RSMethodInfo, BindingFlags> memberFilter)
		{
			if(this._reflectedType != null && this._reflectedType != typeof(ScriptObject))
			{
				if (IsStatic && this._reflectedType.IsInterface != true)
				{
					bindingFlags = (bindingFlags ^ BindingFlags.Instance) | BindingFlags.Static;
				}

				RSMethodInfo[] methods = this._methodInfoCache[bindingFlags, memberFilter];
				if (methods == null)
				{
					methods = GetAllMethods(this._reflectedType, bindingFlags, memberFilter);
					this._methodInfoCache.Add(bindingFlags, memberFilter, methods);
				}
				return methods;
			}
			return new RSMethodInfo[0];
		}

		/// <summary>
		/// Surrogate methods are appended after the type's own methods; for example, 3 primary and
		/// 2 surrogate methods give an array of 5, with the surrogates at indexes 3 and 4. Each
		/// entry keeps the method's actual declaring type, which can be a base or surrogate type,
		/// and that type drives the filter checks.
		/// </summary>
		private static RSMethodInfo[] GetAllMethods(Type type, BindingFlags bindingFlags, Predicate<RSMethodInfo, BindingFlags> methodFilter)
		{
			var primaries = type.GetMethods(bindingFlags);
			var surrogates = IntelliSenseReflector.GetSurrogates(type);
			foreach (var surrogateType in surrogates)
			{
				var surrogateMethods = surrogateType.GetMethods(bindingFlags);
				if (surrogateMethods != null && surrogateMethods.Length > 0)
				{
					var concat = new MethodInfo[primaries.Length + surrogateMethods.Length];
					int concatIndex = primaries.Length;
					primaries.CopyTo(concat, 0);
					surrogateMethods.CopyTo(concat, concatIndex);
					primaries = concat;
				}
			}

			Func<MethodInfo, RSMethodInfo> selector =
				methodInfo =>
				{
					var returnValue = new RSMethodInfo
						                  {
							                  Name = methodInfo.Name,
							                  MethodInfo = methodInfo,
						                  };

					// Types and the argument list come from the same parameters, so GetArguments
					// never needs its reflection lookup for these entries.
					returnValue.Types = (from parameterInfo in methodInfo.GetParameters()
					                     select parameterInfo.ParameterType).ToArray();
					returnValue.DeclaringType = methodInfo.DeclaringType;
					returnValue.SetParameters(methodInfo.GetParameters());
					return returnValue;
				};
			var _methods = (from md in primaries select selector(md)).ToArray();
			return FilterMethods(type, _methods, methodFilter, bindingFlags).ToArray();
		}

		/// <summary>
		/// Fields use the public instance and static lookup without any filter, and no surrogate
		/// fields are added.
		/// </summary>
		public RSFieldInfo[] GetFields()
		{
			if(this._fields == null)
			{
				this._fields = GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			}
			return this._fields;
		}

		public RSFieldInfo[] GetFields(BindingFlags bindingFlags)
		{
			if(this._reflectedType != null && this._reflectedType != typeof(ScriptObject))
			{
				if (IsStatic && this._reflectedType.IsInterface != true)
				{
					bindingFlags = (bindingFlags ^ BindingFlags.Instance) | BindingFlags.Static;
				}

				RSFieldInfo[] fields = this._fieldInfoCache[bindingFlags, null];
				if (fields == null)
				{
					fields = (from fi in this._reflectedType.GetFields(bindingFlags)
					          select
						          new RSFieldInfo
							          {
								          Name = fi.Name,
								          FieldType = fi.FieldType,
								          DeclaringType = this._reflectedType,
								          FieldInfo = fi
							          }).ToArray();
					this._fieldInfoCache.Add(bindingFlags, null, fields);
				}
				return fields;
			}
			return new RSFieldInfo[0];
		}

		/// <summary>
		/// With an empty namespace the full name is just Name; otherwise it is namespace, '.',
		/// Name.
		/// </summary>
		protected virtual string GetFullName()
		{
			var prefix = string.Empty;
			if(!String.IsNullOrEmpty(this._namespace))
			{
				prefix = this._namespace + Type.Delimiter;
			}
			return prefix + Name;
		}

		/// <summary>
		/// Overrides only the default list returned by the parameterless getter; lookups with
		/// explicit flags still use the cache.
		/// </summary>
		internal void SetProperties(RSPropertyInfo[] properties)
		{
			this._properties = properties;
		}

		internal void SetMethods(RSMethodInfo[] methods)
		{
			this._methods = methods;
		}

		/// <summary>
		/// Builds the default list first if needed, then replaces it with a copy that includes the
		/// new entry.
		/// </summary>
		internal void AddMethod(RSMethodInfo methodInfo)
		{
			var methods = GetMethods().ToList();
			methods.Add(methodInfo);
			_methods = methods.ToArray();
		}

		/// <summary>
		/// No class here overrides Equals, so only the same instance is removed; an entry not in
		/// the list leaves it unchanged.
		/// </summary>
		internal void RemoveMethod(RSMethodInfo methodInfo)
		{
			var methods = GetMethods().ToList();
			methods.Remove(methodInfo);
			_methods = methods.ToArray();
		}

		internal void AddProperty(RSPropertyInfo propertyInfo)
		{
			var properties = GetProperties().ToList();
			properties.Add(propertyInfo);
			_properties = properties.ToArray();
		}

		internal void RemoveProperty(RSPropertyInfo propertyInfo)
		{
			var properties = GetProperties().ToList();
			properties.Remove(propertyInfo);
			_properties = properties.ToArray();
		}

		/// <summary>
		/// Lazy iterator: a null filter keeps every method, and the filter runs only as the result
		/// is enumerated.
		/// </summary>
		static private IEnumerable<RSMethodInfo> FilterMethods(Type reflectedType, IEnumerable<RSMethodInfo> methods, Predicate<RSMethodInfo, BindingFlags> memberFilter, BindingFlags bindingFlags)
		{
			foreach (var methodInfo in methods)
			{
				if (memberFilter == null || memberFilter(methodInfo, bindingFlags))
				{
					yield return methodInfo;
				}
			}
		}

		static internal IEnumerable<RSPropertyInfo> FilterProperties(Type reflectedType, IEnumerable<RSPropertyInfo> properties, Predicate<RSPropertyInfo, BindingFlags> propertyFilter, BindingFlags bindingFlags)
		{
			foreach (var propertyInfo in properties)
			{
				if (propertyFilter == null || propertyFilter(propertyInfo, bindingFlags))
				{
					yield return propertyInfo;
				}
			}

		}

		/// <summary>
		/// Type.GetProperties on an interface leaves out properties of the interfaces it extends,
		/// so those are collected too. Interfaces are read without the flags, while class
		/// properties and all surrogate properties use them.
		/// </summary>
		private static PropertyInfo[] GetAllProperties(Type type, BindingFlags bindingFlags)
		{
			var interfaces = new List<Type> { type };
			if (type.IsInterface)
			{
				interfaces.AddRange(type.GetInterfaces());
			}

			var properties = new List<PropertyInfo>();
			foreach (var interfaceType in interfaces)
			{
				// if this is the interface type, ignore binding flags; otherwise, no properties will be retrieved.
				foreach (var property in interfaceType.IsInterface ? interfaceType.GetProperties() : interfaceType.GetProperties(bindingFlags))
				{
					properties.Add(property);
				}
			}

			var propertyArray = properties.ToArray();
			var surrogates = IntelliSenseReflector.GetSurrogates(type);
			foreach (var surrogateType in surrogates)
			{
				var surrogateProperties = surrogateType.GetProperties(bindingFlags);
				if (surrogateProperties != null && surrogateProperties.Length > 0)
				{
					var concat = new PropertyInfo[propertyArray.Length + surrogateProperties.Length];
					int concatIndex = propertyArray.Length;
					propertyArray.CopyTo(concat, 0);
					surrogateProperties.CopyTo(concat, concatIndex);
					propertyArray = concat;
				}
			}

			return propertyArray;
		}

		/// <summary>
		/// An object description is reported as a variable entry.
		/// </summary>
		public override RSObjectType RSObjectType
		{
			get { return RSObjectType.Variable; }
		}

	}

	internal static class TypeExtensions
	{
		/// <summary>
		/// Matches by simple name only, so any implemented interface with the same name counts,
		/// while the generic ICollection`1 does not match ICollection.
		/// </summary>
		public static bool IsImplementsInterface(this Type type, Type intf)
		{
			return type.GetInterface(intf.Name) != null;
		}
	}

	/// <summary>
	/// Describes one property. DeclaringType is the type it was listed for, which for inherited
	/// properties is not the type that declares it.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	internal sealed class RSPropertyInfo : RSNamedObject
	{
		public Type DeclaringType { get; internal set; }

		public Type PropertyType { get; internal set; }

		public object CollectionMemberType { get; internal set; }

		public PropertyInfo PropertyInfo { get; internal set; }

		public RSObjectInfo ObjectInfo { get; internal set; }

		public string FullName
		{
			get { return GetFullName(); }
		}

		/// <summary>
		/// Same formula as the method full name: declaring type's full name, '.', then Name.
		/// </summary>
		string GetFullName()
		{
			var fullName = String.Empty;
			if (DeclaringType != null)
			{
				fullName = DeclaringType.FullName + Type.Delimiter;
			}
			return fullName + Name;
		}

		public bool IsType
		{
			// True for entries that have no backing PropertyInfo.
			get { return PropertyInfo == null; }
		}

		public override RSObjectType RSObjectType
		{
			get { return RSObjectType.Property; }
		}

	}

}
