#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Numerics;
using System.Reflection;
using FieldInfo = System.Reflection.FieldInfo;
using ParameterInfo = System.Reflection.ParameterInfo;

using IxbeLix.Repository;
using IxbeLix.Repository.Configuration;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Utilities;
using IxbeLix.Repository.ValueLists;

using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Common;
using IxbeLix.Repository;
using IxbeLix.Repository.Utilities;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Utils;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Utils;

#endregion

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Type-related utility functions.
	/// </summary>
	[Obfuscation(Exclude = true)]
	internal static class TypeUtils
	{
		static readonly Type _iConvertableType;

		public const string SystemRuntimeTypeName = "System.RuntimeType";

		static TypeUtils()
		{
			_iConvertableType = typeof(IConvertible);
		}

		/// <summary>
		/// Instantiates a dynamically-generated one-dimensional array.
		/// </summary>
		/// <param name="type">The type of the array to instantiate.</param>
		/// <param name="initialCollectionCapacity">The initial collection capacity sets the limit on the array size.</param>
		/// <returns>The newly created array.</returns>
		public static object CreateArray(Type type, int? initialCollectionCapacity = null)
		{
			// An array type has no usable parameterless constructor, so its length must come from
			// initialCollectionCapacity, for example int[] with 5 giving new int[5].
			if (type.IsArray)
			{
				if (initialCollectionCapacity.HasValue)
				{
					return Array.CreateInstance(type.GetElementType(), initialCollectionCapacity.Value);
				}
				throw new InvalidOperationException($"Cannot create array type '{type.FullName}' without specifying length.");
			}
			return CreateInstance(type);
		}

		/// <summary>
		/// Instantiates an object
		/// </summary>
		/// <param name="aqtn"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static object CreateInstance(string aqtn, params object[] args)
		{
			// The allow-list check runs before GetType, so no assembly named in the string is
			// loaded when access is restricted and the assembly is not permitted.
			EnsureAssemblyAllowedForDynamicInstantiation(aqtn);
			return CreateInstance(GetType(aqtn), args);
		}

		internal static void EnsureAssemblyAllowedForDynamicInstantiation(string aqtn)
		{
			// When the restriction is off, any type name, including one without an assembly name,
			// is accepted.
			if(!RepositoryConfig.RestrictEndPointAssemblyAccess)
			{
				return;
			}

			if(string.IsNullOrWhiteSpace(aqtn))
			{
				throw new InvalidOperationException("An assembly-qualified type name is required when endpoint-assembly access is restricted in this environment.");
			}

			var assyQualifiedTypeName = AssemblyQualifiedTypeName.Parse(aqtn);
			// A bare type name is rejected here because, without an assembly part, GetType would
			// search every loaded assembly and bypass the allow-list.
			if(!assyQualifiedTypeName.IsFullyQualified || string.IsNullOrWhiteSpace(assyQualifiedTypeName.AssemblyName))
			{
				throw new InvalidOperationException("An assembly-qualified type name is required when endpoint-assembly access is restricted in this environment.");
			}

			if(! RepositoryConfig.IsEndPointAssemblyAllowed(assyQualifiedTypeName.AssemblyName) )
			{
				throw new InvalidOperationException($"Assembly '{assyQualifiedTypeName.AssemblyName}' is not in the list of assemblies permitted for endpoint use in this environment.");
			}
		}

		/// <summary>
		/// Instantiates an object
		/// </summary>
		/// <param name="type"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static object CreateInstance(Type type, params object[] args)
		{
			Exception ex;
			// The default-constructor check applies only when no arguments are given, since
			// Activator picks a matching constructor when args are passed.
			if (TryCheckTypeCanBeCreatedByEngine(type, args == null || args.Length == 0, out ex))
			{
				return args == null || args.Length == 0 ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args);
			}
			// The exception built by the check is thrown here, so its stack trace starts at this
			// line.
			throw ex;
		}

		/// <summary>
		/// Attempts to instantiate an object.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="instance"></param>
		/// <param name="ex"></param>
		/// <param name="args"></param>
		/// <returns></returns>
		public static bool TryCreateInstance(Type type, out object instance, out Exception ex, params object[] args)
		{
			if (!TryCheckTypeCanBeCreatedByEngine(type, args == null || args.Length == 0, out ex))
			{
				instance = null;
				return false;
			}
			instance = args == null || args.Length == 0 ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args);
			return true;
		}

		/// <summary>
		/// Gets a type from an AQTN.
		/// </summary>
		/// <param name="name">The assembly-qualified type name.</param>
		/// <returns></returns>
		public static Type GetType(string name)
		{
			var typeName = AssemblyQualifiedTypeName.Parse(name);

			// An assembly-qualified name loads only that assembly; a missing assembly yields null,
			// because GetAssembly logs and swallows load errors.
			if (typeName.IsFullyQualified)
			{
				try
				{
					return GetAssembly(typeName.AssemblyName)?.GetType(typeName.TypeFullName, false);
				}
				catch (Exception ex)
				{
					throw IntegrationExceptionFactory.UnableToLoadTypeFromAssembly(name, ex);
				}
			}

			// An unqualified name is matched case-insensitively against every type in every loaded
			// assembly, and the first match found wins; an assembly whose types cannot be
			// enumerated aborts the whole search with an exception.
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				try
				{
					foreach (var t in assembly.GetTypes())
					{
						if (t.FullName.Equals(typeName.TypeFullName, StringComparison.OrdinalIgnoreCase))
						{
							return t;
						}
					}
				}
				catch (Exception ex)
				{
					throw IntegrationExceptionFactory.UnableToEnumerateAssemblyTypes(assembly.FullName, ex);
				}
			}
			try
			{
				// This is reached only when no loaded assembly holds the type; null is returned
				// rather than thrown on failure.
				return Type.GetType(name, false);
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.UnableToLoadTypeFromAssembly(name, ex);
			}

		}

		/// <summary>
		/// Gets a member of a given reflected type.
		/// </summary>
		/// <param name="parentType">The type to reflect on.</param>
		/// <param name="index">The index of the member to retrieve.</param>
		/// <returns></returns>
		/// <exception cref="RuleExecutionException">The specified index is beyond the range of available object properties and fields.</exception>
		public static MemberInfo GetMember(Type parentType, int index)
		{
			// Only properties and fields count, sorted by name, so a given index means the same
			// member whatever order reflection returns; a negative index is not caught here.
			MemberInfo[] availableMembers = parentType.GetMembers().Where(m => m is PropertyInfo || m is FieldInfo).OrderBy(p => p.Name).ToArray();
			if (index >= availableMembers.Length)
				throw EngineExceptionFactory.StateSpecifiedIndexBeyondTheRangeOfAvailableObjectPropertiesAndFields();
			return availableMembers[index];
		}

		/// <summary>
		/// Gets a member of a given reflected type.
		/// </summary>
		/// <param name="parentType">The type to reflect on.</param>
		/// <param name="name">The name of the member to retrieve.</param>
		/// <returns></returns>
		/// <exception cref="RuleExecutionException">The specified index is beyond the range of available object properties and fields.</exception>
		/// <exception cref="RuleExecutionException">Unable to bind to property or field.</exception>
		public static MemberInfo GetMember(Type parentType, string name)
		{
			// Lookup ignores case; if two members differ only in case, the one that sorts first by
			// ordinal name is returned.
			MemberInfo availableMember = parentType.GetMembers().Where(m => m is PropertyInfo || m is FieldInfo).OrderBy(p => p.Name).ToArray().FirstOrDefault(m => m.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
			if (availableMember == default(MemberInfo))
				throw EngineExceptionFactory.StateUnableToBindToPropertyOrField(name);
			return availableMember;
		}

		/// <summary>
		/// Gets the type of element in a given collection or array type.
		/// </summary>
		/// <param name="listOrArrayType">The list or array type.</param>
		/// <returns>The type of element stored in the list or array.</returns>
		public static Type GetMemberType(Type listOrArrayType)
		{
			// A Tuple of XElement and string is treated as a single XElement element type, ahead
			// of the generic enumerable search.
			if(listOrArrayType == typeof(Tuple<XElement, string>))
			{
				return typeof(XElement);
			}
			
			Func<Type, bool> find = (type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>);
			Type enumerableType = listOrArrayType.IsInterface && find(listOrArrayType) ? listOrArrayType : listOrArrayType.GetInterfaces().FirstOrDefault(find);
			if (enumerableType == null)
			{
				// For types with no IEnumerable<T>, the element type is taken from an indexer
				// getter, but only when all indexers agree on one return type.
				var candidates = listOrArrayType.GetMethods()
					.Where(method => method.Name.Equals("get_item", StringComparison.OrdinalIgnoreCase))
					.Select(method => method.ReturnType).Distinct().ToArray();
				if (candidates.Length == 1) return candidates[0];
				throw new InvalidOperationException("Unable to determine member type for type '" + listOrArrayType.FullName + "'.");
			}
			// A type that implements IEnumerable<T> for several T uses the first interface
			// reflection reports.
			return enumerableType.GetGenericArguments().Single();
		}

		/// <summary>
		/// Gets an assembly based on an assembly name.
		/// </summary>
		/// <param name="assemblyName">The name of the assembly.</param>
		/// <returns>A reflection assembly or null.</returns>
		public static Assembly GetAssembly(string assemblyName)
		{
			try
			{
				var loadedAssembly = AssemblyLoaderUtility.LoadAssembly(assemblyName, null);
				return loadedAssembly;
			}
			catch (Exception ex)
			{
				Logger.LogError(typeof(TypeUtils), ex);
				return null;
			}
		}

		static string GetSimpleAssemblyName(string fullAssyName)
		{
			int commaIndex = fullAssyName.IndexOf(",", StringComparison.Ordinal);
			if (commaIndex < 0) return fullAssyName;

			return fullAssyName.Substring(0, commaIndex);
		}

		/// <summary>
		/// Invoke an action with a handler registered for the AppDomain.AssemblyResolve event.
		/// </summary>
		/// <param name="action">The action to invoke.</param>
		public static void InvokeWithRegisteredAssemblyHandler(Action action)
		{
			int entanceCount = 0;
			// The handler returns null for a resolve request raised while it is already resolving;
			// this stops GetAssembly from re-entering the handler without
			// end if loading raises AssemblyResolve again.
			ResolveEventHandler handler = (sender, args) =>
			{
				if (entanceCount > 0)
				{
					return null;
				}
				entanceCount++;
				try
				{
					return GetAssembly(GetSimpleAssemblyName(args.Name));
				}
				finally
				{
					entanceCount--;
				}
			};
			AppDomain.CurrentDomain.AssemblyResolve += handler;
			try
			{
				action();
			}
			finally
			{
				// Removing the handler in finally keeps it from staying registered on the
				// AppDomain after the action throws.
				AppDomain.CurrentDomain.AssemblyResolve -= handler;
			}
		}
		/// <summary>
		/// Checks that a given reflected type can be used when creating new objects based on reflected types.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <param name="ex">The exception that was thrown if the type is not legal for creating new instances.</param>
		/// <returns>True if the type is creatable by the engine, false otherwise.</returns>
		/// <param name="checkForDefaultConstructor"></param>
		public static bool TryCheckTypeCanBeCreatedByEngine(Type type, bool checkForDefaultConstructor, out Exception ex)
		{
			if (type.IsInterface)
			{
				ex = EngineExceptionFactory.BoundTypeCannotBeInterface();
				return false;
			}
			if (type.IsAbstract)
			{
				ex = EngineExceptionFactory.BoundTypeCannotBeAbstract();
				return false;
			}
			if (checkForDefaultConstructor && !HasDefaultConstructor(type))
			{
				ex = EngineExceptionFactory.NoDefaultCtorForBoundType();
				return false;
			}
			// The object check comes after the constructor check, so for typeof(object) with no
			// arguments the caller sees BoundTypeCannotBeObject, not a constructor error.
			if (type == typeof(object))
			{
				ex = EngineExceptionFactory.BoundTypeCannotBeObject();
				return false;
			}

			ex = null;
			return true;
		}

		/// <summary>
		/// Gets all static methods that match a given name.
		/// </summary>
		/// <param name="type">The type to reflect on.</param>
		/// <param name="methodName">The name of the method to search for.</param>
		/// <returns>A collection of reflected methods.</returns>
		public static IEnumerable<MethodInfo> GetPublicStaticMethods(this Type type, string methodName)
		{
			return type.GetMethods().Where(m => m.IsPublic && m.IsStatic && m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Gets all instance methods that match a given name.
		/// </summary>
		/// <param name="type">The type to search.</param>
		/// <param name="methodName">The name of the method to search for.</param>
		/// <returns>A collection of reflected instance methods.</returns>
		public static IEnumerable<MethodInfo> GetPublicInstanceMethods(this Type type, string methodName)
		{
			return type.GetMethods().Where(m => m.IsPublic && !m.IsStatic && m.Name.Equals(methodName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Calls a static method on a type based on a method name and expression arguments.
		/// </summary>
		/// <param name="targetType">The type to use.</param>
		/// <param name="methodName">The name of the method to search for.</param>
		/// <param name="args">The expression arguments in order.</param>
		/// <returns></returns>
		public static Expression CallStaticMethod(Type targetType, string methodName, params Expression[] args)
		{
			var method = SelectBestMethodMatch(args.Select(arg => arg.Type).ToArray(), targetType.GetPublicStaticMethods(methodName).ToArray());
			if (method == null)
				throw EngineExceptionFactory.UtilsCannotResolveStaticMethodOnType(methodName, targetType.FullName);
			return CallMethod(method, null, args);
		}
		/// <summary>
		/// Calls a given method on a given target expression with a set of arguments given as expressions.
		/// </summary>
		/// <param name="method">The reflected method to call.</param>
		/// <param name="target">An expression referring to the target of the method.</param>
		/// <param name="args">The expression arguments to the method (in order).</param>
		/// <returns></returns>
		public static Expression CallMethod(MethodInfo method, Expression target, params Expression[] args)
		{
			Expression[] methodArgs = new Expression[args.Length];

			ParameterInfo[] parms = method.GetParameters();
			// Assumes the method has at least args.Length parameters, which SelectBestMethodMatch
			// guarantees through IsMatch.
			for (int i = 0; i < args.Length; i++)
			{
				var currParm = parms[i];
				// By-ref arguments are passed through uncast, because a converted expression is
				// not assignable and could not receive the written-back value.
				if (currParm.ParameterType.IsByRef)
				{
					methodArgs[i] = args[i];
				}
				else
				{
					methodArgs[i] = args[i].EnsureCastTo(currParm.ParameterType);
				}
			}
			Expression callMethodExpr = target != null ? ExpressionFactory.Call(target, method, methodArgs) : ExpressionFactory.Call(method, methodArgs);

			// Every call built here is wrapped so that an exception from the called member
			// surfaces through IntegrationExceptionFactory.ExternalMemberThrewException, carrying
			// the method and type names.
			return WrapCallMethodWithCatchForExternalException(method, callMethodExpr);
		}

		/// <summary>
		/// Builds try { call } catch (Exception) { handler }; the handler always throws, and its
		/// return type matches the call's type so both branches of the TryCatch agree.
		/// </summary>
		public static Expression WrapCallMethodWithCatchForExternalException(MethodInfo externalMethod, Expression callMethodExpr)
		{
			var ex = Expression.Parameter(typeof (Exception));
			var body = Expressions.HandleExternalException(externalMethod, callMethodExpr.Type, ex);
			var handler = Expression.Catch(ex, body);
			return Expression.TryCatch(callMethodExpr, handler);
		}

		public static T HandleExternalException<T>(Exception ex, string functionName, string typeName)
		{
			throw IntegrationExceptionFactory.ExternalMemberThrewException(functionName, typeName, ex.GetType().FullName, ex.Message, ex);
		}

		public static void HandleExternalExceptionVoid(Exception ex, string functionName, string typeName)
		{
			throw IntegrationExceptionFactory.ExternalMemberThrewException(functionName, typeName, ex.GetType().FullName, ex.Message, ex);
		}

		/// <summary>
		/// Unwrap a conversion expression to get at its inner expression.
		/// </summary>
		/// <param name="expr">The conversion expression.</param>
		/// <returns>The unwrapped expression, or the original expression if it is not a conversion expression.</returns>
		public static Expression UnwrapConversionExpression(this Expression expr)
		{
			if (expr.NodeType != ExpressionType.Convert)
				return expr;
			return UnwrapConversionExpression(((UnaryExpression)expr).Operand);
		}

		/// <summary>
		/// Selects the best matching method (if any) for a set of arguments.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="methods"></param>
		/// <returns></returns>
		public static MethodInfo SelectBestMethodMatch(Type[] args, MethodInfo[] methods)
		{
			if (methods.Length == 0)
				return null;
			// A single method is still checked against the arguments, so this can return null.
			if (methods.Length == 1)
			{
				// Yes, there ultimately is still scope for no results
				return IsMatch(args, methods[0]) ? methods[0] : null;
			}
			// Methods are folded pairwise from left to right, so when overloads tie, the one
			// listed earlier by GetMethods is kept.
			return methods.Aggregate((one, two) => SelectBestMethodMatch(args, one, two));
		}

		/// <summary>
		/// Compares two candidates, each parameter position voting for the method whose parameter
		/// fits that argument better; on a tie, or when every position is equivalent, the first
		/// candidate wins.
		/// </summary>
		static MethodInfo SelectBestMethodMatch(Type[] args, MethodInfo candidateOne, MethodInfo candidateTwo)
		{
			bool oneMatches = IsMatch(args, candidateOne);
			bool twoMatches = IsMatch(args, candidateTwo);

			if (oneMatches && !twoMatches) return candidateOne;
			if (!oneMatches && twoMatches) return candidateTwo;
			// Returning null here lets Aggregate pass null into the next comparison, where
			// IsMatch(null) is false, so a later matching method can still win over it.
			if (!oneMatches && !twoMatches) return null;

			List<Candidate> candidateResults = new List<Candidate>();
			var candidateOneParms = candidateOne.GetParameters();
			var candidateTwoParms = candidateTwo.GetParameters();

			// Because of the IsMatch() above, we can assume that both methods have the same number of parameters.
			for (int i = 0; i < args.Count(); i++)
			{
				candidateResults.Add(SelectBestConversionFor(args[i], candidateOneParms[i], candidateTwoParms[i]));
			}
			int oneWins = candidateResults.Count(result => result == Candidate.One);
			int twoWins = candidateResults.Count(result => result == Candidate.Two);

			if (oneWins > twoWins)
				return candidateOne;
			if (twoWins > oneWins)
				return candidateTwo;

			return candidateOne;
		}

		static bool IsMatch(Type[] args, MethodInfo candidate)
		{
			if (candidate == null) return false;
			if (candidate.GetParameters().Count() != args.Length) return false;

			return candidate.GetParameters().All(parm => IsMatch(args[parm.Position], parm));
		}

		/// <summary>
		/// A by-ref parameter matches only when the argument type equals the referenced element
		/// type exactly, with no conversion.
		/// </summary>
		static bool IsMatch(Type argType, ParameterInfo parm)
		{
			if (argType.CanCastTo(parm.ParameterType)) return true;
			if (parm.ParameterType.IsByRef && argType == parm.ParameterType.GetElementType()) return true;
			return false;
		}

		/// <summary>
		/// An exact type match beats mere assignability; for example, a string argument with
		/// parameters string and object votes for the string parameter.
		/// </summary>
		static Candidate SelectBestConversionFor(Type argType, ParameterInfo candidateOne, ParameterInfo candidateTwo)
		{
			var one = candidateOne.ParameterType;
			var two = candidateTwo.ParameterType;
			if (argType == one && argType == two) return Candidate.Equivalent;
			if (argType == one && argType != two) return Candidate.One;
			if (argType != one && argType == two) return Candidate.Two;
			if (one.IsAssignableFrom(argType) && !two.IsAssignableFrom(argType)) return Candidate.One;
			if (!one.IsAssignableFrom(argType) && two.IsAssignableFrom(argType)) return Candidate.Two;

			return Candidate.Equivalent;
		}

		/// <summary>
		/// Gets the default value for a specified type.
		/// </summary>
		/// <param name="t">The type to use.</param>
		/// <returns></returns>
		public static object GetDefault(Type t)
		{
			// Dispatches to the generic overload so that DateTime and Date get the engine's
			// minimum values rather than their CLR defaults.
			var method = typeof(TypeUtils).GetMethods().Where(m => m.IsStatic && m.IsGenericMethodDefinition && m.Name.Equals(nameof(GetDefault), StringComparison.Ordinal)).Single().MakeGenericMethod(t);
			return method.Invoke(null, null);
		}

		/// <summary>
		/// Gets the default value for a specified type.
		/// </summary>
		public static T GetDefault<T>()
		{
			// yes, there are BCL ways to do this, but this ensures consistency.
			if (typeof(T) == typeof(DateTime)) return (T)(object)Constants.MinDateTime;
			if (typeof(T) == typeof(Date)) return (T)(object)Constants.MinDate;
			return default(T);
		}

		/// <summary>
		/// Ensures a non-local time from the built-in .Kind property.
		/// </summary>
		/// <param name="input">The source DateTime you want to ensure one way or another.</param>
		/// <returns>A DateTime value that is not local.</returns>
		public static DateTime ToUnspecifiedDateTime(this DateTime input)
		{
			if (input.Kind == DateTimeKind.Unspecified) return input;
			if (input.Kind == DateTimeKind.Local) return DateTime.SpecifyKind(input, DateTimeKind.Unspecified);
			// A UTC value is shifted to local time and then marked Unspecified, so the wall-clock
			// reading becomes the local one.
			return DateTime.SpecifyKind(input.ToLocalTime(), DateTimeKind.Unspecified);
		}

		/// <summary>
		/// Ensures a non-local time from the built-in .Kind property.
		/// </summary>
		/// <param name="input">The value representing local or unspecified DateTime, not UTC.</param>
		/// <returns>A DateTime value that is UTC.</returns>
		public static DateTime ToUtcDateTime(this DateTime input)
		{
			// An Unspecified value is taken to mean local time before it is converted to UTC.
			if (input.Kind == DateTimeKind.Unspecified) return DateTime.SpecifyKind(input, DateTimeKind.Local).ToUniversalTime();
			if (input.Kind == DateTimeKind.Local) return input.ToUniversalTime();
			return input;
		}

		/// <summary>
		/// Ensures a non-local time from the built-in .Kind property.
		/// </summary>
		/// <param name="input">The value representing local or unspecified DateTime, not UTC.</param>
		/// <returns>A DateTime value that is LOCAL.</returns>
		public static DateTime ToLocalDateTime(this DateTime input)
		{
			if (input.Kind == DateTimeKind.Unspecified) return DateTime.SpecifyKind(input, DateTimeKind.Local);
			if (input.Kind == DateTimeKind.Local) return input;
			// Only a UTC value is shifted; Unspecified values are relabelled as Local without
			// moving the clock.
			return input.ToLocalTime();
		}

		/// <summary>
		/// Compares the equality of times.  Compares DateTimes and converts to UTC time if they're are in a differing time.
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns></returns>
		public static bool DateTimesAreEqual(DateTime t1, DateTime t2)
		{
			return CompareDateTimes(t1, t2) == 0;
		}

		/// <summary>
		/// Compares DateTimes in the same time.  If the time kinds are not the same, will try to convert each to UTC DateTimes so we are sure we compare times in the same time zone.
		/// </summary>
		/// <param name="t1"></param>
		/// <param name="t2"></param>
		/// <returns></returns>
		public static int CompareDateTimes(DateTime t1, DateTime t2)
		{
			// Values of the same kind are compared on their raw ticks; Unspecified values are read
			// as local when the kinds differ.
			if (t1.Kind == t2.Kind)
			{
				return DateTime.Compare(t1, t2);
			}

			var time1 = t1.ToUtcDateTime();
			var time2 = t2.ToUtcDateTime();

			return DateTime.Compare(time1, time2);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type has a default constructor.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns>True if default ctor is present, otherwise false.</returns>
		public static bool HasDefaultConstructor(this Type type)
		{
			return type.GetConstructor(Type.EmptyTypes) != null;
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is based on <see cref="StateContainer"/>.
		/// </summary>
		/// <param name="t">The type to check.</param>
		/// <returns>True if is assignable from <see cref="StateContainer"/>, otherwise false.</returns>
		public static bool IsStateContainer(this Type t)
		{	
			return typeof(StateContainer).IsAssignableFrom(t);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is an integral type.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns>True if is assignable from <see cref="long"/>or <see cref="int"/>, otherwise false.</returns>
		public static bool IsIntegral(this Type type)
		{
			return type == typeof (long) || type == typeof (int)
				 || type == typeof (long?) || type == typeof (int?);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a nullable, primitive convertible type.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns></returns>
		public static bool IsNullablePrimitiveConvertibleType(this Type type)
		{
			// Only Nullable<T> over one of the primitive convertible types counts; string is
			// excluded, because it is not a value type.
			return type.IsNullableValueType()
				   && type.GetGenericArguments().Single().IsPrimitiveConvertibleType();
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a primitive convertible type.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns></returns>
		public static bool IsPrimitiveConvertibleType(this Type type)
		{
			return type == typeof (short) || type == typeof (ushort)
				|| type == typeof (int) || type == typeof (uint)
				|| type == typeof (long) || type == typeof (ulong)
				|| type == typeof (float) || type == typeof (double)
				|| type == typeof (decimal) || type == typeof (bool)
				|| type == typeof (byte) || type == typeof (char)
				|| type == typeof (Date) || type == typeof (DateTime)
				|| type == typeof (sbyte) || type == typeof (string);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a nullable type.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns></returns>
		public static bool IsNullable(this Type type)
		{
			// Every reference type counts as nullable, as does Nullable<T>.
			return !type.IsValueType || type.IsNullableValueType();
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a value type and is nullable.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns></returns>
		public static bool IsNullableValueType(this Type type)
		{
			return type.IsValueType
				   && type.IsGenericType
				   && type.GetGenericTypeDefinition() == typeof (Nullable<>);
		}

		/// <summary>
		/// Determines whether the specified type is convertible.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns>
		///   <c>true</c> if the specified type is convertible; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsIConvertible(this Type type)
		{
			return _iConvertableType.IsAssignableFrom(type);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given reflected type is a nullable, convertible type.
		/// </summary>
		/// <param name="type">The type to check</param>
		/// <returns></returns>
		public static bool IsNullableIConvertible(this Type type)
		{
			// string is counted as nullable and convertible; Nullable<T> counts when T implements
			// IConvertible.
			return type == typeof (string) ||
			       type.IsGenericType
			       && type.GetGenericTypeDefinition() == typeof (Nullable<>)
			       && type.GetGenericArguments().Single().IsIConvertible();
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a valuelist type.
		/// </summary>
		/// <param name="type">The type to examine.</param>
		/// <returns>True if is assignable from <see cref="ValueListDataContainer"/>, otherwise false.</returns>
		public static bool IsValueList(this Type type)
		{
			return typeof (ValueListDataContainer).IsAssignableFrom(type);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a primitive castable type.
		/// </summary>
		/// <param name="type">The type to check</param>
		/// <returns>True if type is primitive and castable, otherwise False.</returns>
		public static bool IsPrimitiveCastableType(this Type type)
		{
			return type.IsNumeric() || type == typeof (char) || type == typeof (char?)
				   || type == typeof (string) || type == typeof (bool) || type == typeof (bool?)
				   || type == typeof (Date) || type == typeof (Date?)
				   || type == typeof (DateTime) || type == typeof (DateTime?);
		}

		/// <summary>
		/// Gets a value indicating whether or not a given type is a numeric type.
		/// </summary>
		/// <param name="type">The type to check.</param>
		/// <returns>True if the type is numeric (nullable or non-nullable) otherwise False.</returns>
		public static bool IsNumeric(this Type type)
		{
			return type == typeof(short)
			       || type == typeof(ushort)
			       || type == typeof(int)
			       || type == typeof(uint)
			       || type == typeof(long)
			       || type == typeof(ulong)
			       || type == typeof(float)
			       || type == typeof(double)
			       || type == typeof(decimal)
			       || type == typeof(byte)
			       || type == typeof(sbyte)
			       || type == typeof(short?)
			       || type == typeof(ushort?)
			       || type == typeof(int?)
			       || type == typeof(uint?)
			       || type == typeof(long?)
			       || type == typeof(ulong?)
			       || type == typeof(float?)
			       || type == typeof(double?)
			       || type == typeof(decimal?)
			       || type == typeof(byte?)
			       || type == typeof(sbyte?);
		}

		/// <summary>
		/// If the given expression is nullable, pulls out the target type and returns it.
		/// </summary>
		/// <param name="expr">The expression to convert.</param>
		/// <returns></returns>
		public static Expression ToNonNullable(this Expression expr)
		{
			// Casting a nullable to its underlying type fails at run time when the value is null.
			if (IsNullableValueType(expr.Type))
			{
				var argType = expr.Type.GetGenericArguments().First();
				return expr.EnsureCastTo(argType);
			}
			return expr;
		}

		/// <summary>
		/// Converts a repository type to a runtime type.
		/// </summary>
		/// <param name="info">The type to convert.</param>
		/// <param name="useNullableTypes"></param>
		/// <returns>The runtime equivelant of the repository datatype.</returns>
		public static Type ToCLRType(this IDataTypeInfo info, bool useNullableTypes = false)
		{
			// Collections are checked first, so a collection never reaches the primitive checks.
			if (info is ICollectionInfo) return typeof(StateCollection);
			if (info.IsPrimitive)
			{
				var primInfo = (IPrimitiveDataTypeInfo)info;
				if (primInfo.IsString) return typeof (string);
				if (primInfo.IsInteger) return useNullableTypes ? typeof (long?) : typeof (long);
				if (primInfo.IsDecimal) return useNullableTypes ? typeof (decimal?) : typeof (decimal);
				if (primInfo.IsBoolean) return useNullableTypes ? typeof (bool?) : typeof (bool);
				if (primInfo.IsGuid) return useNullableTypes ? typeof (Guid?) : typeof (Guid);
				if (primInfo.IsDateTime) return useNullableTypes ? typeof (DateTime?) : typeof (DateTime);
				if (primInfo.IsDate) return useNullableTypes ? typeof (Date?) : typeof (Date);
				if (primInfo.IsElementReference) return typeof (IStateElement);
				if (primInfo.IsValueList) return typeof (ValueList);
			}
			else if (info.IsContainer) return typeof (StateContainer);
			// Primitive kinds with none of the flags above, and non-container infos, fall back to
			// object.
			return typeof(object);
		}

		/// <summary>
		/// Examines whether or not a given type can be cast to another given type.
		/// </summary>
		/// <param name="type">The type that we're starting with.</param>
		/// <param name="targetType">The type that you wish to convert to.</param>
		/// <returns>True if the cast is legal, otherwise false.</returns>
		public static bool CanCastTo(this Type type, Type targetType)
		{
			// Order matters: any type reaches object, but object itself reaches nothing else, even
			// before assignability is checked.
			if (targetType == type) return true;
			if (targetType == typeof (object)) return true;
			if (type == typeof(object)) return false;
			if (targetType.IsAssignableFrom(type)) return true;
			// A nullable target is reduced to its underlying type, so int can cast to long? if it
			// can cast to long.
			if (targetType.IsNullableValueType())
			{
				var targetArgType = targetType.GetGenericArguments()[0];
				return type.CanCastTo(targetArgType);
			}
			// Any IConvertible source, including string, is treated as castable to each primitive
			// convertible type; whether the value converts is left to run time.
			if (type.IsIConvertible() && targetType.IsPrimitiveConvertibleType()) return true;
			// Checks whether the nullable source's underlying type can cast to the target. When
			// the source is string, this step is never reached, because string already returned
			// true at the step above.
			if (type.IsNullableIConvertible() && targetType.IsPrimitiveConvertibleType()
			    && type.GetGenericArguments()[0].CanCastTo(targetType)) return true;

			return false;
		}

		/// <summary>
		/// Lists the types whose whole range fits in long, which ToCLRType uses for integers; ulong
		/// and the floating types are left out because their values can exceed it.
		/// </summary>
		public static bool CanCastToEngineIntegerWithoutOverflow(this Expression expr)
		{
			var exType = expr.Type;

			if(exType == typeof(bool))
				return true;
			if(exType == typeof(bool?))
				return true;

			if(exType == typeof(byte))
				return true;
			if(exType == typeof(byte?))
				return true;
			if(exType == typeof(short))
				return true;
			if(exType == typeof(short?))
				return true;
			if(exType == typeof(int))
				return true;
			if(exType == typeof(int?))
				return true;
			if(exType == typeof(long))
				return true;
			if(exType == typeof(long?))
				return true;

			if(exType == typeof(sbyte))
				return true;
			if(exType == typeof(sbyte?))
				return true;
			if(exType == typeof(ushort))
				return true;
			if(exType == typeof(ushort?))
				return true;
			if(exType == typeof(uint))
				return true;
			if(exType == typeof(uint?))
				return true;

			return false;
		}

		/// <summary>
		/// Adds a call to to ToString to a given expression, ensuring that it doesn't blow up or return null, per the engine's expectations.
		/// </summary>
		/// <param name="sourceExpr"></param>
		/// <param name="convertNullToEmptyString"></param>
		/// <returns></returns>
		public static Expression CallToString(this Expression sourceExpr, bool convertNullToEmptyString)
		{
			// Within ToString(), `this` must not be null. However, `this` will very likely be null. So wrap with an if:
			var exSource = Expression.Variable(sourceExpr.Type); // Save off the actual value in a local to avoid double-evaluation.
			var assign = Expression.Assign(exSource, sourceExpr);

			var exIf =
				Expression.Condition(
					ExpressionFactory.IsNull(exSource),
					// SPECIAL-CASE:
					convertNullToEmptyString ? Expression.Constant(string.Empty) : new DefaultValueExpression(typeof(string)),
					ExpressionFactory.Call(exSource, exSource.Type.GetMethod(nameof(ToString), Type.EmptyTypes))
				);

			return Expression.Block(new[] {exSource}, assign, exIf);
		}

		/// <summary>
		/// Determine if a given type is one of the primitives that IxbeLix exposes.
		/// </summary>
		/// <param name="type">The <see cref="Type"/> to check</param>
		/// <returns>true if the <paramref name="type"/> is a run time primitive as defined by IxbeLix, otherwise false</returns>
		public static bool IsIxbeLixPrimitive(this Type type)
		{
			if (type == typeof(string))
				return true;

			if (!type.IsValueType)
				return false;

			// Nullable wrappers are unwrapped, so int? counts as a primitive just as int does.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
				type = type.GetGenericArguments()[0];

			return type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Date);
		}

		/// <summary>
		/// A set of utility-based expression-oriented helper functions.
		/// </summary>
		public static class Expressions
		{
			/// <summary>
			/// The generic definition is kept so that HandleExternalException can close it over the
			/// call's return type, letting the catch body type-check as that type.
			/// </summary>
			private static readonly MethodInfo _handleExternalExceptionMethodInfo = ((Func<Exception, string, string, object>)TypeUtils.HandleExternalException<object>).Method.GetGenericMethodDefinition();
			private static readonly MethodInfo _handleExternalExceptionVoidMethodInfo = ((Action<Exception, string, string>)TypeUtils.HandleExternalExceptionVoid).Method;

			private static readonly MethodInfo _enumerableToArrayMethodInfo = ((Func<IEnumerable<object>, object[]>)System.Linq.Enumerable.ToArray<object>).Method.GetGenericMethodDefinition();
			private static readonly MethodInfo _enumerableCastMethodInfo = ((Func<IEnumerable, IEnumerable<object>>)Enumerable.Cast<object>).Method.GetGenericMethodDefinition();

			static Expressions()
			{
				Expression<Func<IEnumerator, bool>> enumeratorMoveNext = (enumerator => enumerator.MoveNext());
				Expression<Func<IEnumerable, IEnumerator>> enumerableGetEnumerator = (enumerable => enumerable.GetEnumerator());
				Expression<Func<IEnumerator, object>> enumeratorCurrent = (enumerator => enumerator.Current);
				// MethodInfo and PropertyInfo are taken from compiled lambdas rather than looked
				// up by name, so the exact interface members are used.
				_enumeratorMoveNextMethodInfo = ((MethodCallExpression) enumeratorMoveNext.Body.UnwrapConversionExpression()).Method;
				_enumerableGetEnumeratorMethodInfo = ((MethodCallExpression) enumerableGetEnumerator.Body.UnwrapConversionExpression()).Method;
				_enumeratorCurrentPropertyInfo = (PropertyInfo)((MemberExpression) enumeratorCurrent.Body.UnwrapConversionExpression()).Member;
			}

			/// <summary>
			/// Calls a method that handles external exceptions. 
			/// </summary>
			/// <param name="externalMethod">The external method.</param>
			/// <param name="type">The return type.</param>
			/// <param name="innerEx">The expression representing the inner exception from the try { } catch { } block.</param>
			/// <returns></returns>
			public static Expression HandleExternalException(MethodInfo externalMethod, Type type, ParameterExpression innerEx)
			{
				// Void calls need the non-generic handler, since T cannot be void.
				if (type != typeof(void))
				{
					return ExpressionFactory.Call(_handleExternalExceptionMethodInfo.MakeGenericMethod(type), innerEx,
						Expression.Constant(externalMethod.Name), Expression.Constant(externalMethod.DeclaringType.FullName));
				}
				return ExpressionFactory.Call(_handleExternalExceptionVoidMethodInfo, innerEx, Expression.Constant(externalMethod.Name),
					Expression.Constant(externalMethod.DeclaringType.FullName));
			}

			public static Expression EnumerableToArray(Expression collection, Type type)
			{
				return ExpressionFactory.Call(_enumerableToArrayMethodInfo.MakeGenericMethod(type),
					Expression.Convert(collection, typeof(IEnumerable<>).MakeGenericType(type)));
			}

			public static Expression EnumerableCast(Expression collection, Type type)
			{
				return ExpressionFactory.Call(_enumerableCastMethodInfo.MakeGenericMethod(type), collection.EnsureCastTo(typeof(IEnumerable)));
			}

			static readonly MethodInfo _getTypeMethodInfo = ((Func<string, Type>)TypeUtils.GetType).Method;
			public static Expression GetType(Expression typeName)
			{
				return ExpressionFactory.Call(_getTypeMethodInfo, typeName.EnsureCastToString());
			}

			static readonly MethodInfo _createInstanceMethodInfo = ((Func<string, object[], object>)TypeUtils.CreateInstance).Method;
			/// <summary>
			/// DOES apply the environment-driven assembly permisisivity (endpoint) restriction.
			/// </summary>
			/// <param name="typeName"></param>
			/// <param name="args"></param>
			/// <returns></returns>
			public static Expression CreateInstanceFromTypeName(Expression typeName, Expression args)
			{
				return ExpressionFactory.Call(_createInstanceMethodInfo, typeName.EnsureCastToString(), args);
			}

			static readonly MethodInfo _enumeratorMoveNextMethodInfo;

			static readonly MethodInfo _enumerableGetEnumeratorMethodInfo;

			static readonly PropertyInfo _enumeratorCurrentPropertyInfo;

			public static Expression MoveNext(Expression enumerator)
			{
				return ExpressionFactory.Call(enumerator, _enumeratorMoveNextMethodInfo);
			}

			public static Expression GetEnumerator(Expression enumerable)
			{
				return ExpressionFactory.Call(Expression.Convert(enumerable, typeof(IEnumerable)), _enumerableGetEnumeratorMethodInfo);
			}
			
			public static Expression Current(Expression enumerator)
			{
				return ExpressionFactory.Property(enumerator, _enumeratorCurrentPropertyInfo);
			}
		}
	}
}
