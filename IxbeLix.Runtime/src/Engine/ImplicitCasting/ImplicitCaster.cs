/*
 * Converts values between a fixed set of engine value types, both as LINQ expression trees for
 * compiled code and as delegates called at run time. The static constructor does all the setup. It
 * registers one ImplicitCaster subclass per core type with an index, builds input casts that turn
 * external types such as byte, Guid or Field into a core type, and output casts that turn a core
 * type back into an external one. It then maps each core source type to its CastFrom method and
 * compiles a typed and an untyped delegate for every caster and source pair. A conversion runs any
 * input cast, then the caster for the target or for the output cast's implicit type, then any
 * output cast; object sources are handed to CastObject to repeat those steps once the runtime type
 * is known.
 */
using IxbeLix.Common.Instrumentation;
using IxbeLix.Runtime.Engine.Compiler;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	/// <summary>
	/// Abstract base whose subclasses each build expressions converting the core source types to
	/// their own Type; the static tables are filled only by the static constructor and its private
	/// helpers, and are only read afterwards.
	/// </summary>
	internal abstract class ImplicitCaster
	{
		/// <summary>
		/// Takes a boxed value and returns the boxed result, so one signature serves every untyped
		/// runtime cast whatever the source and target types.
		/// </summary>
		public delegate object RuntimeCastDelegate(object value);
		
		/// <summary>
		/// Position of this caster in registration order, 0 to 12; it indexes _castersByIndex and
		/// _runtimeCastDelegatesByIndex_Untyped and is baked as a constant into the CastObject
		/// calls that CastFromObjectAtRuntime emits.
		/// </summary>
		private readonly int _casterIndex;
		/// <summary>
		/// Core target type to its caster; these 13 keys are the only types TryGetCaster accepts
		/// directly.
		/// </summary>
		private static readonly Dictionary<Type, ImplicitCaster> _casters;
		/// <summary>
		/// The same casters as _casters, ordered by _casterIndex, so CastObject can find one from
		/// the integer stored in compiled code.
		/// </summary>
		private static readonly ImplicitCaster[] _castersByIndex;
		/// <summary>
		/// Source type to a builder that calls the matching CastFrom method on a given caster; it
		/// holds the 13 caster types plus object, so any other source type has no direct cast.
		/// </summary>
		private static readonly Dictionary<Type, Func<ImplicitCaster, Expression, Expression>> _castExpressions;
		/// <summary>
		/// Per caster index, source type to the untyped runtime delegate; read by CastObject.
		/// </summary>
		private static readonly Dictionary<Type, RuntimeCastDelegate>[] _runtimeCastDelegatesByIndex_Untyped;
		/// <summary>
		/// Target type, then source type, to a compiled Func&lt;TSource, TTarget&gt; stored as
		/// Delegate; the generic Convert and TryGetCastDelegate cast it back to the exact Func
		/// type.
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<Type, Delegate>> _runtimeCastDelegatesByType_Typed;
		/// <summary>
		/// Target type, then source type, to the same untyped delegates as the index table, keyed
		/// by type for ConvertNonNull and the test lookup.
		/// </summary>
		private static readonly Dictionary<Type, Dictionary<Type, RuntimeCastDelegate>> _runtimeCastDelegatesByType_Untyped;
		/// <summary>
		/// External source type to the cast that turns it into a core or object value before any
		/// caster runs; lookups use the exact runtime or static type, so a subtype does not match.
		/// </summary>
		private static readonly Dictionary<Type, ExplicitCast> _inputExplicitCasts;
		/// <summary>
		/// External target type to the cast applied after the caster for its ImplicitType has
		/// produced a value.
		/// </summary>
		private static readonly Dictionary<Type, ExplicitCast> _outputExplicitCasts;

		/// <summary>
		/// Builds Nullable&lt;T&gt; property accesses for expression trees; each closed generic
		/// type resolves its PropertyInfos once, in its own static constructor.
		/// </summary>
		protected static class NullableExpressions<T>
		where T : struct
		{
			private static readonly PropertyInfo _nullableHasValuePropertyInfo;
			private static readonly PropertyInfo _nullableValuePropertyInfo;
			
			static NullableExpressions()
			{
				// The PropertyInfo is taken from a lambda body rather than by name;
				// UnwrapConversionExpression strips a conversion node if there is one, and the
				// node left must be a MemberExpression or the cast below throws during type
				// initialization.
				Expression<Func<T?, bool>> hasValueExpr = nullable => nullable.HasValue;
				// ReSharper disable once AssignNullToNotNullAttribute
				var member = TypeUtils.UnwrapConversionExpression(hasValueExpr.Body);
				Debug.Assert(member != null);
				_nullableHasValuePropertyInfo = (PropertyInfo)((MemberExpression) member).Member;

				Expression<Func<T?, T>> valueExpr = nullable => nullable.Value;
				// ReSharper disable once AssignNullToNotNullAttribute
				member = TypeUtils.UnwrapConversionExpression(valueExpr.Body);
				Debug.Assert(member != null);
				_nullableValuePropertyInfo = (PropertyInfo)((MemberExpression) member).Member;
				
				// A null constant typed as T?, so expressions that need a typed null, such as the
				// DBNull input cast, get the right static type rather than object.
				NullValue = Expression.Constant(null, typeof(T?));
			}

			public static Expression HasValue(Expression value)
			{
				// Emits a HasValue read, used as the guard in front of Value in the nullable
				// explicit casts.
				return ExpressionFactory.Property(value, _nullableHasValuePropertyInfo);
			}
			
			public static Expression Value(Expression value)
			{
				// Emits a Value read, which throws InvalidOperationException at run time on an
				// empty nullable; the callers in this file place it only in the HasValue branch of
				// a condition.
				return ExpressionFactory.Property(value, _nullableValuePropertyInfo);
			}
			
			public static readonly ConstantExpression NullValue;
		}

		/// <summary>
		/// Caches the MethodInfo and FieldInfo objects that cast expressions call, with one small
		/// factory per target that emits the call.
		/// </summary>
		public static class Expressions
		{
			/// <summary>
			/// Reflection handles resolved once in the static constructor below; the public
			/// factories only emit calls that use them.
			/// </summary>
			private static readonly FieldInfo _constantsMinDateTimeFieldInfo;
			private static readonly FieldInfo _constantsMinDateFieldInfo;
			private static readonly MethodInfo _castObjectMethodInfo;
			private static readonly MethodInfo _castInt64ToStringMethodInfo;
			private static readonly MethodInfo _castInt32ToStringMethodInfo;
			private static readonly MethodInfo _castDoubleToStringMethodInfo;
			private static readonly MethodInfo _castDecimalToStringMethodInfo;
			private static readonly MethodInfo _castDateToStringMethodInfo;
			private static readonly MethodInfo _castDateTimeToStringMethodInfo;
			private static readonly MethodInfo _castCharToStringMethodInfo;
			private static readonly MethodInfo _castGuidToStringMethodInfo;
			private static readonly MethodInfo _castObjectToStringMethodInfo;
			private static readonly MethodInfo _castDecimalToInt64MethodInfo;
			private static readonly MethodInfo _castDecimalToInt32MethodInfo;
			private static readonly MethodInfo _castDecimalToDoubleMethodInfo;
			private static readonly MethodInfo _castDecimalToFloatMethodInfo;
			private static readonly MethodInfo _castStringToInt64MethodInfo;
			private static readonly MethodInfo _castStringToBoolMethodInfo;
			private static readonly MethodInfo _castStringToDecimalMethodInfo;
			private static readonly MethodInfo _castStringToDateTimeMethodInfo;
			private static readonly MethodInfo _castStringToDateMethodInfo;
			private static readonly MethodInfo _castDateToDecimalMethodInfo;
			private static readonly MethodInfo _castDateTimeToDecimalMethodInfo;
			private static readonly MethodInfo _castInt64ToInt32MethodInfo;
			private static readonly MethodInfo _castDoubleToDecimalMethodInfo;
			private static readonly MethodInfo _castDoubleToInt32MethodInfo;
			private static readonly MethodInfo _castDoubleToInt64MethodInfo;
			private static readonly MethodInfo _castDoubleToDateMethodInfo;
			private static readonly MethodInfo _castDoubleToDateTimeMethodInfo;
			private static readonly MethodInfo _castFloatToDecimalMethodInfo;
			private static readonly MethodInfo _guidParseMethodInfo;
			private static readonly MethodInfo _valueListParseMethodInfo;
			private static readonly MethodInfo _charParseMethodInfo;
			private static readonly MethodInfo _unwrapElementValueMethodInfo;
			private static readonly MethodInfo _unwrapFieldMethodInfo;
			
			/// <summary>
			/// Each MethodInfo is taken from a delegate bound to the target method, so the chosen
			/// overload follows the delegate's signature; for the instance ToString methods, the
			/// receiver such as int.MinValue only serves to bind the delegate and is not kept.
			/// </summary>
			static Expressions()
			{
				// This is object.ToString, so a call emitted with it dispatches virtually to the
				// runtime type's override.
				_castObjectToStringMethodInfo = new Func<string>(new object().ToString).Method;
				
				// CastObject is the entry point compiled code calls when the source is only known
				// as object.
				_castObjectMethodInfo = new Func<int, object, object>(CastObject).Method;
				
				_castInt32ToStringMethodInfo = new Func<string>(int.MinValue.ToString).Method;

				_castInt64ToStringMethodInfo = new Func<string>(long.MinValue.ToString).Method;

				_castDoubleToStringMethodInfo = new Func<string>(double.MinValue.ToString).Method;

				_castDecimalToStringMethodInfo = new Func<string>(decimal.MinValue.ToString).Method;

				_castDateToStringMethodInfo = new Func<string>(Date.MinValue.ToString).Method;

				_castDateTimeToStringMethodInfo = new Func<string>(DateTime.MinValue.ToString).Method;

				_castCharToStringMethodInfo = new Func<string>('\0'.ToString).Method;

				_castGuidToStringMethodInfo = new Func<string>(Guid.Empty.ToString).Method;

				_castDecimalToInt32MethodInfo = new Func<decimal, int>(CastDecimalToInt32).Method;

				_castDecimalToInt64MethodInfo = new Func<decimal, long>(CastDecimalToInt64).Method;

				_castDecimalToDoubleMethodInfo = new Func<decimal, double>(decimal.ToDouble).Method;

				_castDecimalToFloatMethodInfo = new Func<decimal, float>(decimal.ToSingle).Method;

				_castStringToInt64MethodInfo = new Func<string, long>(CastStringToInt64).Method;

				_castStringToBoolMethodInfo = new Func<string, bool>(CastStringToBool).Method;
				
				_castStringToDecimalMethodInfo = new Func<string, decimal>(CastStringToDecimal).Method;

				_castStringToDateTimeMethodInfo = new Func<string, DateTime>(CastStringToDateTime).Method;

				_castStringToDateMethodInfo = new Func<string, Date>(CastStringToDate).Method;

				_castDateToDecimalMethodInfo = new Func<Date, decimal>(CastDateToDecimal).Method;

				_castDateTimeToDecimalMethodInfo = new Func<DateTime, decimal>(CastDateTimeToDecimal).Method;

				// Constants.MinDate must be a field, since the member is cast to FieldInfo;
				// IxbeLixMinDate then emits a read of that field rather than a constant copy of
				// its value.
				Expression<Func<Date>> dateExpression = () => Constants.MinDate;
				var unwrapConversionExpression = TypeUtils.UnwrapConversionExpression(dateExpression.Body);
				Debug.Assert(unwrapConversionExpression != null);
				_constantsMinDateFieldInfo = (FieldInfo)((MemberExpression) unwrapConversionExpression).Member;

				Expression<Func<DateTime>> dateTimeExpression = () => Constants.MinDateTime;
				// ReSharper disable once AssignNullToNotNullAttribute
				unwrapConversionExpression = TypeUtils.UnwrapConversionExpression(dateTimeExpression.Body);
				Debug.Assert(unwrapConversionExpression != null);
				_constantsMinDateTimeFieldInfo = (FieldInfo)((MemberExpression) unwrapConversionExpression).Member;

				_castInt64ToInt32MethodInfo = new Func<long, int>(CastInt64ToInt32).Method;

				_castDoubleToDecimalMethodInfo = new Func<double, decimal>(CastDoubleToDecimal).Method;

				_castDoubleToInt32MethodInfo = new Func<double, int>(CastDoubleToInt32).Method;

				_castDoubleToInt64MethodInfo = new Func<double, long>(CastDoubleToInt64).Method;

				_castDoubleToDateMethodInfo = new Func<double, Date>(CastDoubleToDate).Method;

				_castDoubleToDateTimeMethodInfo = new Func<double, DateTime>(CastDoubleToDateTime).Method;

				_castFloatToDecimalMethodInfo = new Func<float, decimal>(CastFloatToDecimal).Method;

				// Guid.Parse throws FormatException for text that is not a GUID and
				// ArgumentNullException for null, and neither is wrapped here.
				_guidParseMethodInfo = new Func<string, Guid>(Guid.Parse).Method;

				_valueListParseMethodInfo = new Func<string, ValueList>(ValueList.Parse).Method;

				// char.Parse accepts only a string of exactly one character, so "ab" or an empty
				// string throws FormatException.
				_charParseMethodInfo = new Func<string, char>(char.Parse).Method;
				
				_unwrapElementValueMethodInfo = new Func<ElementValue, object>(UnwrapElementValue).Method;

				_unwrapFieldMethodInfo = new Func<Field, object>(UnwrapField).Method;
			}

			/// <summary>
			/// Passing null as the instance makes these static field reads, evaluated each time the
			/// compiled code runs.
			/// </summary>
			public static Expression IxbeLixMinDate => Expression.Field(null, _constantsMinDateFieldInfo);
			public static Expression IxbeLixMinDateTime => Expression.Field(null, _constantsMinDateTimeFieldInfo);

			public static Expression ObjectToString(Expression value)
			{
				// Boxing to object first lets any value type use the single cached object.ToString
				// method.
				return ExpressionFactory.Call(Expression.Convert(value, typeof(object)), _castObjectToStringMethodInfo);
			}
			
			public static Expression ConvertInt64ToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castInt64ToStringMethodInfo);
			}

			public static Expression ConvertInt32ToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castInt32ToStringMethodInfo);
			}

			public static Expression ConvertDoubleToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castDoubleToStringMethodInfo);
			}
			
			public static Expression ConvertDecimalToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castDecimalToStringMethodInfo);
			}
			
			public static Expression ConvertDateToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castDateToStringMethodInfo);
			}
			
			public static Expression ConvertDateTimeToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castDateTimeToStringMethodInfo);
			}
			
			public static Expression ConvertCharToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castCharToStringMethodInfo);
			}
			
			public static Expression ConvertGuidToString(Expression value)
			{
				return ExpressionFactory.Call(value, _castGuidToStringMethodInfo);
			}
			
			/// <summary>
			/// Defers the conversion to CastObject, with the caster index as a constant argument
			/// and the value passed unchanged, so the choice is made from the value's runtime type
			/// when the compiled code runs.
			/// </summary>
			public static Expression ConvertObjectAtRuntime(int casterIndex, Expression value)
			{
				return ExpressionFactory.Call(_castObjectMethodInfo, Expression.Constant(casterIndex), value);
			}
			
			public static Expression ConvertDecimalToInt32(Expression value)
			{
				return ExpressionFactory.Call(_castDecimalToInt32MethodInfo, value);
			}
			
			public static Expression ConvertDecimalToInt64(Expression value)
			{
				return ExpressionFactory.Call(_castDecimalToInt64MethodInfo, value);
			}

			public static Expression ConvertInt64ToInt32(Expression value)
			{
				return Expression.Convert(ExpressionFactory.Call(_castInt64ToInt32MethodInfo, value), Int32Caster.CasterType);
			}
			
			public static Expression ConvertDecimalToDouble(Expression value)
			{
				return ExpressionFactory.Call(_castDecimalToDoubleMethodInfo, value);
			}

			public static Expression ConvertDecimalToFloat(Expression value)
			{
				return ExpressionFactory.Call(_castDecimalToFloatMethodInfo, value);
			}
			
			public static Expression ConvertStringToInt64(Expression value)
			{
				return ExpressionFactory.Call(_castStringToInt64MethodInfo, value);
			}
			
			public static Expression ConvertStringToBool(Expression value)
			{
				return ExpressionFactory.Call(_castStringToBoolMethodInfo, value);
			}
			
			public static Expression ConvertStringToDecimal(Expression value)
			{
				return ExpressionFactory.Call(_castStringToDecimalMethodInfo, value);
			}
			
			public static Expression ConvertStringToDateTime(Expression value)
			{
				return ExpressionFactory.Call(_castStringToDateTimeMethodInfo, value);
			}
			
			public static Expression ConvertStringToDate(Expression value)
			{
				return ExpressionFactory.Call(_castStringToDateMethodInfo, value);
			}
			
			public static Expression ConvertDateToDecimal(Expression value)
			{
				return ExpressionFactory.Call(_castDateToDecimalMethodInfo, value);
			}
			
			public static Expression ConvertDateTimeToDecimal(Expression value)
			{
				return ExpressionFactory.Call(_castDateTimeToDecimalMethodInfo, value);
			}
			
			public static Expression ConvertDoubleToDecimal(Expression value)
			{
				return ExpressionFactory.Call(_castDoubleToDecimalMethodInfo, value);
			}
			
			public static Expression ConvertDoubleToInt32(Expression value)
			{
				return ExpressionFactory.Call(_castDoubleToInt32MethodInfo, value);
			}
			
			public static Expression ConvertDoubleToInt64(Expression value)
			{
				return ExpressionFactory.Call(_castDoubleToInt64MethodInfo, value);
			}

			public static Expression ConvertDoubleToDate(Expression value)
			{
				return ExpressionFactory.Call(_castDoubleToDateMethodInfo, value);
			}

			public static Expression ConvertDoubleToDateTime(Expression value)
			{
				return ExpressionFactory.Call(_castDoubleToDateTimeMethodInfo, value);
			}
			
			public static Expression ConvertFloatToDecimal(Expression value)
			{
				return ExpressionFactory.Call(_castFloatToDecimalMethodInfo, value);
			}
			
			public static Expression GuidParse(Expression source)
			{
				return ExpressionFactory.Call(_guidParseMethodInfo, source);
			}
			
			public static Expression ValueListParse(Expression source)
			{
				return ExpressionFactory.Call(_valueListParseMethodInfo, source);
			}
			
			public static Expression CharParse(Expression source)
			{
				return ExpressionFactory.Call(_charParseMethodInfo, source);
			}
			
			public static Expression ConvertElementValue(Expression value)
			{
				return ExpressionFactory.Call(_unwrapElementValueMethodInfo, value);
			}
			
			public static Expression ConvertField(Expression field)
			{
				return ExpressionFactory.Call(_unwrapFieldMethodInfo, field);
			}
		}

		/// <summary>
		/// Pairs an external type with a core type: ImplicitType is the caster type on the core
		/// side, and SourceType is the type CastExpression takes as input. For output casts both
		/// are the core type; for input casts SourceType is the external type.
		/// </summary>
		public sealed class ExplicitCast
		{
			public readonly Type ImplicitType;
			public readonly Type SourceType;
			public readonly Func<Expression, Expression> CastExpression;
			public readonly RuntimeCastDelegate RuntimeCast;
			
			public ExplicitCast(Type implicitType, Type sourceType, Func<Expression, Expression> castExpression)
			{
				ImplicitType = implicitType;
				SourceType = sourceType;
				CastExpression = castExpression;
				var parameter = Expression.Parameter(typeof(object));
				// The runtime form wraps the same expression: it converts the object parameter to
				// SourceType, applies CastExpression and boxes the result, so the expression and
				// runtime paths share one conversion definition.
				var castExpressionBody = Expression.Convert(castExpression(Expression.Convert(parameter, sourceType)), typeof(object));
				// Compilation happens in the constructor, so every ExplicitCast registered in the
				// static constructor is compiled during type initialization.
				RuntimeCast = (RuntimeCastDelegate) Expression.Lambda(typeof(RuntimeCastDelegate), castExpressionBody, parameter).Compile();
			}
		} 

		/// <summary>
		/// Time spent in the static constructor, including all expression compilation.
		/// </summary>
		public readonly static TimeSpan InitializationTime;
		
		//----------------------------------------------------------------

		static ImplicitCaster()
		{
			// Timing starts before any table is created, so InitializationTime covers the full
			// setup.
			var start = HighResolutionTimer.Instance.UtcNow;
			
			_casters = new Dictionary<Type, ImplicitCaster>();
			_castExpressions = new Dictionary<Type, Func<ImplicitCaster, Expression, Expression>>();
			_inputExplicitCasts = new Dictionary<Type, ExplicitCast>();
			_outputExplicitCasts = new Dictionary<Type, ExplicitCast>();
			
			// This must run first, because the array sizes below and every later step read
			// _casters.Count or the caster instances.
			CreateCasterInstances();

			// runtime cast delegates must be initialized after the casters are built
			_runtimeCastDelegatesByIndex_Untyped = new Dictionary<Type, RuntimeCastDelegate>[_casters.Count];
			// These tables are allocated here rather than in the helper methods because readonly
			// static fields can only be assigned in the static constructor; the helpers only fill
			// their contents.
			_runtimeCastDelegatesByType_Typed = new Dictionary<Type, Dictionary<Type, Delegate>>(_casters.Count);
			_runtimeCastDelegatesByType_Untyped = new Dictionary<Type, Dictionary<Type, RuntimeCastDelegate>>();
			_castersByIndex = new ImplicitCaster[_casters.Count];
			// Fills _castersByIndex slot by slot, which relies on CreateCasterInstances giving
			// indexes 0 to Count-1 with no gaps or repeats.
			foreach (KeyValuePair<Type, ImplicitCaster> kvp in _casters)
			{
				ImplicitCaster caster = kvp.Value;
				_castersByIndex[caster._casterIndex] = caster;
			}
			
			// The explicit cast constructors compile their runtime delegates at once, so this step
			// also contributes to InitializationTime.
			CreateExplicitInputOutputCasts();
			CreateCastSourceExpressionMap();
			// Needs both _castersByIndex and _castExpressions, so it runs last.
			CreateRuntimeCastDelegates();
			
			InitializationTime = HighResolutionTimer.Instance.GetDuration(start);
		}

		/// <summary>
		/// The index is supplied by CreateCasterInstances and passed through by each subclass.
		/// </summary>
		protected ImplicitCaster(int casterIndex)
		{
			_casterIndex = casterIndex;
		}
		
		/// <summary>
		/// Gets the value a null converts to for this caster's type.
		/// </summary>
		public abstract object Null { get; }
		
		/// <summary>
		/// Gets the type this caster handles.
		/// </summary>
		public abstract Type Type { get; }

		/// <summary>
		/// Each subclass builds an expression converting a value of the named source type to its
		/// own Type; while the static constructor compiles delegates, every one of these is called
		/// on every caster.
		/// </summary>
		public abstract Expression CastFromNullableInt64(Expression value);
		public abstract Expression CastFromNullableDecimal(Expression value);
		public abstract Expression CastFromNullableBoolean(Expression value);
		public abstract Expression CastFromNullableDate(Expression value);
		public abstract Expression CastFromNullableDateTime(Expression value);
		public abstract Expression CastFromInt32(Expression value);
		public abstract Expression CastFromInt64(Expression value);
		public abstract Expression CastFromDecimal(Expression value);
		public abstract Expression CastFromDouble(Expression value);
		public abstract Expression CastFromBoolean(Expression value);
		public abstract Expression CastFromDate(Expression value);
		public abstract Expression CastFromDateTime(Expression value);
		public abstract Expression CastFromString(Expression value);

		private static void CreateCasterInstances()
		{
			// Starting at -1 with pre-increment gives the first caster index 0, so the 13
			// registrations take indexes 0 to 12 in the order written.
			var casterIndex = -1;
			_casters[typeof(long)] = new Int64Caster(++casterIndex);
			_casters[typeof(long?)] = new NullableInt64Caster(++casterIndex);
			_casters[typeof(decimal)] = new DecimalCaster(++casterIndex);
			_casters[typeof(decimal?)] = new NullableDecimalCaster(++casterIndex);
			_casters[typeof(bool)] = new BooleanCaster(++casterIndex);
			_casters[typeof(bool?)] = new NullableBooleanCaster(++casterIndex);
			_casters[typeof(Date)] = new DateCaster(++casterIndex);
			_casters[typeof(Date?)] = new NullableDateCaster(++casterIndex);
			_casters[typeof(DateTime)] = new DateTimeCaster(++casterIndex);
			_casters[typeof(DateTime?)] = new NullableDateTimeCaster(++casterIndex);
			_casters[typeof(int)] = new Int32Caster(++casterIndex);
			_casters[typeof(double)] = new DoubleCaster(++casterIndex);
			_casters[typeof(string)] = new StringCaster(++casterIndex);
		}

		private static void CreateCastSourceExpressionMap()
		{
			// Each entry sends a source type to its CastFrom method; for example, a long? source
			// with the decimal caster calls CastFromNullableInt64 on that caster.
			_castExpressions[typeof(long)] = (caster, value) => caster.CastFromInt64(value);
			_castExpressions[typeof(long?)] = (caster, value) => caster.CastFromNullableInt64(value);
			_castExpressions[typeof(decimal)] = (caster, value) => caster.CastFromDecimal(value);
			_castExpressions[typeof(decimal?)] = (caster, value) => caster.CastFromNullableDecimal(value);
			_castExpressions[typeof(bool)] = (caster, value) => caster.CastFromBoolean(value);
			_castExpressions[typeof(bool?)] = (caster, value) => caster.CastFromNullableBoolean(value);
			_castExpressions[typeof(Date)] = (caster, value) => caster.CastFromDate(value);
			_castExpressions[typeof(Date?)] = (caster, value) => caster.CastFromNullableDate(value);
			_castExpressions[typeof(DateTime)] = (caster, value) => caster.CastFromDateTime(value);
			_castExpressions[typeof(DateTime?)] = (caster, value) => caster.CastFromNullableDateTime(value);
			_castExpressions[typeof(int)] = (caster, value) => caster.CastFromInt32(value);
			_castExpressions[typeof(double)] = (caster, value) => caster.CastFromDouble(value);
			_castExpressions[typeof(string)] = (caster, value) => caster.CastFromString(value);
			// Object sources have no static conversion, so the expression calls CastObject at run
			// time with the caster's index.
			_castExpressions[typeof(object)] = (caster, value) => caster.CastFromObjectAtRuntime(value);
		}

		/// <summary>
		/// Covers 13 casters times 14 source types, 182 pairs, and compiles each pair twice, once
		/// typed and once untyped.
		/// </summary>
		private static void CreateRuntimeCastDelegates()
		{
			for (int casterIndex = 0; casterIndex < _casters.Count; casterIndex++)
			{
				var caster = _castersByIndex[casterIndex];
				_runtimeCastDelegatesByIndex_Untyped[casterIndex] = new Dictionary<Type, RuntimeCastDelegate>();
				_runtimeCastDelegatesByType_Typed[caster.Type] = new Dictionary<Type, Delegate>();
				_runtimeCastDelegatesByType_Untyped[caster.Type] = new Dictionary<Type, RuntimeCastDelegate>();
				foreach (KeyValuePair<Type, Func<ImplicitCaster, Expression, Expression>> kvp in _castExpressions)
				{
					var sourceType = kvp.Key;
					var castExprFunc = kvp.Value;
					var typedParameter = Expression.Parameter(sourceType);
					var objectParameter = Expression.Parameter(typeof(object));
					// The typed lambda gets an inferred Func<sourceType, bodyType>;
					// Convert<TSource, TTarget> later casts it to Func<TSource, TTarget>, which
					// matches only when the body's type equals the caster's Type.
					var typedBody = castExprFunc(caster, typedParameter);
					// The untyped body converts the object parameter to the source type, builds
					// the same cast and boxes the result, matching RuntimeCastDelegate.
					var untypedBody = Expression.Convert(castExprFunc(caster, Expression.Convert(objectParameter, sourceType)), typeof(object));
					var typedDelegate = Expression.Lambda(typedBody, typedParameter).Compile();
					var untypedDelegate = (RuntimeCastDelegate) Expression.Lambda(typeof(RuntimeCastDelegate), untypedBody, objectParameter).Compile();
					// The same untyped delegate instance is stored under both the index key and
					// the type key.
					_runtimeCastDelegatesByIndex_Untyped[casterIndex][sourceType] = untypedDelegate;
					_runtimeCastDelegatesByType_Untyped[caster.Type][sourceType] = untypedDelegate;
					_runtimeCastDelegatesByType_Typed[caster.Type][sourceType] = typedDelegate;
				}
			}
		}

		/// <summary>
		/// Output casts are keyed by the external target type and run after the caster; input casts
		/// are keyed by the external source type and run before it.
		/// </summary>
		private static void CreateExplicitInputOutputCasts()
		{
			// ValueList, Guid and char are produced from strings, so their implicit type is
			// string, and the parse methods throw on malformed text.
			_outputExplicitCasts[typeof(ValueList)] = new ExplicitCast(typeof(string), typeof(string), Expressions.ValueListParse);
			_outputExplicitCasts[typeof(Guid)] = new ExplicitCast(typeof(string), typeof(string), Expressions.GuidParse);
			_outputExplicitCasts[typeof(char)] = new ExplicitCast(typeof(string), typeof(string), Expressions.CharParse);
			// Integer targets narrower than long go through the long caster; Expression.Convert is
			// unchecked, so an out-of-range value wraps, for example 300L becomes (sbyte)44.
			_outputExplicitCasts[typeof(sbyte)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(sbyte)));
			_outputExplicitCasts[typeof(sbyte?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(sbyte?)));
			_outputExplicitCasts[typeof(byte)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(byte)));
			_outputExplicitCasts[typeof(byte?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(byte?)));
			_outputExplicitCasts[typeof(short)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(short)));
			_outputExplicitCasts[typeof(short?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(short?)));
			_outputExplicitCasts[typeof(ushort)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(ushort)));
			_outputExplicitCasts[typeof(ushort?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(ushort?)));
			_outputExplicitCasts[typeof(uint)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(uint)));
			_outputExplicitCasts[typeof(uint?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(uint?)));
			_outputExplicitCasts[typeof(ulong)] = new ExplicitCast(typeof(long), typeof(long), source => Expression.Convert(source, typeof(ulong)));
			_outputExplicitCasts[typeof(ulong?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(ulong?)));
			// float is produced from decimal through decimal.ToSingle, which rounds to the nearest
			// float.
			_outputExplicitCasts[typeof(float)] = new ExplicitCast(typeof(decimal), typeof(decimal), Expressions.ConvertDecimalToFloat);
			// int? is routed through long? while int has its own caster; the nullable conversion
			// keeps null as null.
			_outputExplicitCasts[typeof(int?)] = new ExplicitCast(typeof(long?), typeof(long?), source => Expression.Convert(source, typeof(int?)));
			// A null decimal? gives default(float?), which is null; otherwise the value is
			// converted and wrapped, so 1.5m becomes 1.5f.
			_outputExplicitCasts[typeof(float?)] = new ExplicitCast(typeof(decimal?), typeof(decimal?), source =>
			{
				// The condition reads source twice, so a source that is not a plain variable or
				// constant is first stored in a temp inside a block and evaluated only once.
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<decimal>.HasValue(source), Expression.Convert(Expressions.ConvertDecimalToFloat(NullableExpressions<decimal>.Value(source)), typeof(float?)), Expression.Default(typeof(float?)));
				}
				var tempVariable = Expression.Variable(typeof(decimal?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<decimal>.HasValue(tempVariable), Expression.Convert(Expressions.ConvertDecimalToFloat(NullableExpressions<decimal>.Value(tempVariable)), typeof(float?)), Expression.Default(typeof(float?))));
			});
			_outputExplicitCasts[typeof(double?)] = new ExplicitCast(typeof(decimal?), typeof(decimal?), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<decimal>.HasValue(source), Expression.Convert(Expressions.ConvertDecimalToDouble(NullableExpressions<decimal>.Value(source)), typeof(double?)), Expression.Default(typeof(double?)));
				}
				var tempVariable = Expression.Variable(typeof(decimal?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<decimal>.HasValue(tempVariable), Expression.Convert(Expressions.ConvertDecimalToDouble(NullableExpressions<decimal>.Value(tempVariable)), typeof(double?)), Expression.Default(typeof(double?))));
			});
			// A null string gives a null Guid?; any other string must parse as a GUID.
			_outputExplicitCasts[typeof(Guid?)] = new ExplicitCast(typeof(string), typeof(string), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(source.IsNull(), Expression.Default(typeof(Guid?)), Expression.Convert(Expressions.GuidParse(source), typeof(Guid?)));
				}
				var tempVariable = Expression.Variable(typeof(string));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(tempVariable.IsNull(), Expression.Default(typeof(Guid?)), Expression.Convert(Expressions.GuidParse(tempVariable), typeof(Guid?))));
			});
			// A null string gives a null char?; any other string must hold exactly one character.
			_outputExplicitCasts[typeof(char?)] = new ExplicitCast(typeof(string), typeof(string), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(source.IsNull(), Expression.Default(typeof(char?)), Expression.Convert(Expressions.CharParse(source), typeof(char?)));
				}
				var tempVariable = Expression.Variable(typeof(string));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(tempVariable.IsNull(), Expression.Default(typeof(char?)), Expression.Convert(Expressions.CharParse(tempVariable), typeof(char?))));
			});

			// Shared builders for the widening input casts below.
			Func<Expression, Expression> convertToInt64 = source => Expression.Convert(source, typeof(long));
			Func<Expression, Expression> convertToNullableInt64 = source => Expression.Convert(source, typeof(long?));

			// Guid and char enter as strings through their ToString methods.
			_inputExplicitCasts[typeof(Guid)] = new ExplicitCast(typeof(string), typeof(Guid), Expressions.ConvertGuidToString);
			_inputExplicitCasts[typeof(char)] = new ExplicitCast(typeof(string), typeof(char), Expressions.ConvertCharToString);
			// Small integer types enter as long. ulong is converted unchecked, so values above
			// long.MaxValue become negative; for example, ulong.MaxValue becomes -1.
			_inputExplicitCasts[typeof(sbyte)] = new ExplicitCast(typeof(long), typeof(sbyte), convertToInt64);
			_inputExplicitCasts[typeof(sbyte?)] = new ExplicitCast(typeof(long?), typeof(sbyte?), convertToNullableInt64);
			_inputExplicitCasts[typeof(byte)] = new ExplicitCast(typeof(long), typeof(byte), convertToInt64);
			_inputExplicitCasts[typeof(byte?)] = new ExplicitCast(typeof(long?), typeof(byte?), convertToNullableInt64);
			_inputExplicitCasts[typeof(short)] = new ExplicitCast(typeof(long), typeof(short), convertToInt64);
			_inputExplicitCasts[typeof(short?)] = new ExplicitCast(typeof(long?), typeof(short?), convertToNullableInt64);
			_inputExplicitCasts[typeof(ushort)] = new ExplicitCast(typeof(long), typeof(ushort), convertToInt64);
			_inputExplicitCasts[typeof(ushort?)] = new ExplicitCast(typeof(long?), typeof(ushort?), convertToNullableInt64);
			_inputExplicitCasts[typeof(uint)] = new ExplicitCast(typeof(long), typeof(uint), convertToInt64);
			_inputExplicitCasts[typeof(uint?)] = new ExplicitCast(typeof(long?), typeof(uint?), convertToNullableInt64);
			_inputExplicitCasts[typeof(ulong)] = new ExplicitCast(typeof(long), typeof(ulong), convertToInt64);
			_inputExplicitCasts[typeof(ulong?)] = new ExplicitCast(typeof(long?), typeof(ulong?), convertToNullableInt64);
			// float enters as decimal through CastFloatToDecimal, which wraps the overflow that
			// NaN, infinities or values beyond decimal's range raise.
			_inputExplicitCasts[typeof(float)] = new ExplicitCast(typeof(decimal), typeof(float), Expressions.ConvertFloatToDecimal);
			_inputExplicitCasts[typeof(int?)] = new ExplicitCast(typeof(long?), typeof(int?), convertToNullableInt64);
			// A null float? gives a null decimal?; otherwise the float is converted, so a non-null
			// value can still raise the wrapped overflow.
			_inputExplicitCasts[typeof(float?)] = new ExplicitCast(typeof(decimal?), typeof(float?), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<float>.HasValue(source), Expression.Convert(Expressions.ConvertFloatToDecimal(NullableExpressions<float>.Value(source)), typeof(decimal?)), Expression.Default(typeof(decimal?)));
				}
				var tempVariable = Expression.Variable(typeof(float?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<float>.HasValue(tempVariable), Expression.Convert(Expressions.ConvertFloatToDecimal(NullableExpressions<float>.Value(tempVariable)), typeof(decimal?)), Expression.Default(typeof(decimal?))));
			});
			// Same pattern for double?, through CastDoubleToDecimal.
			_inputExplicitCasts[typeof(double?)] = new ExplicitCast(typeof(decimal?), typeof(double?), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<double>.HasValue(source), Expression.Convert(Expressions.ConvertDoubleToDecimal(NullableExpressions<double>.Value(source)), typeof(decimal?)), Expression.Default(typeof(decimal?)));
				}
				var tempVariable = Expression.Variable(typeof(double?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<double>.HasValue(tempVariable), Expression.Convert(Expressions.ConvertDoubleToDecimal(NullableExpressions<double>.Value(tempVariable)), typeof(decimal?)), Expression.Default(typeof(decimal?))));
			});
			// A Guid? with a value becomes its string; an empty one becomes
			// StringCaster.NullString rather than a formatted string.
			_inputExplicitCasts[typeof(Guid?)] = new ExplicitCast(typeof(string), typeof(Guid?), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<Guid>.HasValue(source), Expressions.ConvertGuidToString(NullableExpressions<Guid>.Value(source)), StringCaster.NullString);
				}
				var tempVariable = Expression.Variable(typeof(Guid?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<Guid>.HasValue(tempVariable), Expressions.ConvertGuidToString(NullableExpressions<Guid>.Value(tempVariable)), StringCaster.NullString));
			});
			// Same pattern for char?, with an empty value giving StringCaster.NullString.
			_inputExplicitCasts[typeof(char?)] = new ExplicitCast(typeof(string), typeof(char?), source =>
			{
				if (source.IsVariableOrConstant())
				{
					return Expression.Condition(NullableExpressions<char>.HasValue(source), Expressions.ConvertCharToString(NullableExpressions<char>.Value(source)), StringCaster.NullString);
				}
				var tempVariable = Expression.Variable(typeof(char?));
				return Expression.Block(new[] {tempVariable},
					Expression.Assign(tempVariable, source),
					Expression.Condition(NullableExpressions<char>.HasValue(tempVariable), Expressions.ConvertCharToString(NullableExpressions<char>.Value(tempVariable)), StringCaster.NullString));
			});
			// DBNull maps to a typed null decimal?, so the compiled runtime cast yields a null
			// object. ConvertNonNull and CastObject turn that into the target's Null.
			_inputExplicitCasts[typeof(DBNull)] = new ExplicitCast(typeof(decimal?), typeof(DBNull), source => NullableExpressions<decimal>.NullValue);
			// ElementValue and Field enter as object, so TryGetCast then takes the runtime
			// CastObject path, and at run time the unwrapped value is checked again against the
			// input casts.
			_inputExplicitCasts[typeof(ElementValue)] = new ExplicitCast(typeof(object), typeof(ElementValue), Expressions.ConvertElementValue);
			_inputExplicitCasts[typeof(Field)] = new ExplicitCast(typeof(object), typeof(Field), Expressions.ConvertField);
		}
		
		/// <summary>
		/// Attempts to retrieve the caster for the target type.
		/// </summary>
		/// <param name="targetType">The type to look up/</param>
		/// <param name="caster">If the lookup suceeds, the ImplicitCaster object for the target type.</param>
		/// <param name="outputExplicitCast">If the targetType has a complicated formatting transformation suffered in a callback and is a key in <see cref="_outputExplicitCasts"/>, then this is that transformation.</param>
		/// <returns>True if a caster was successfully found for the type; false otherwise.</returns>
		public static bool TryGetCaster(Type targetType, out ImplicitCaster caster, out ExplicitCast outputExplicitCast)
		{
			// Caster types are matched first; otherwise the output cast's ImplicitType picks the
			// caster, so target byte yields the long caster plus the byte output cast. On success,
			// outputExplicitCast is null exactly when the target is itself a caster type.
			if (_casters.TryGetValue(targetType, out caster))
			{
				outputExplicitCast = null;
			}
			else if (_outputExplicitCasts.TryGetValue(targetType, out outputExplicitCast))
			{
				if (!_casters.TryGetValue(outputExplicitCast.ImplicitType, out caster))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Attempts to retrieve the expression that represents the logic required to cast the <paramref name="source" /> expression to the type <paramref name="targetType" />.
		/// </summary>
		/// <param name="source">The source expression.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="cast">If the lookup success, the expression that defines the logic needed to cast the given expression to the target type.</param>
		/// <returns><c>true</c> if an expression could be found; <c>false</c> otherwise.</returns>
		public static bool TryGetCastExpression(Expression source, Type targetType, out Expression cast)
		{
			// An identity cast returns the source expression itself, even for a type no caster
			// handles.
			if (source.Type == targetType)
			{
				cast = source;
				return true;
			}
			
			// Look up a ImplicitCaster for handling the target type
			ImplicitCaster caster;
			ExplicitCast outputExplicitCast;
			
			// If the targetType is a key in _outputExplicitCasts outputExplicitCast will be non-null after the call to TryGetCaster
			if (!TryGetCaster(targetType, out caster, out outputExplicitCast))
			{
				cast = null;
				return false;
			}
			
			// Now look up the delegate builder to handle the source type
			if (!_castExpressions.TryGetValue(source.Type, out Func<ImplicitCaster, Expression, Expression> castExprFunc))
			{
				// Only the 13 core types and object are accepted as sources; no input cast is
				// applied here, so a byte or Guid source fails.
				cast = null;
				return false;
			}
			
			// Build the cast expression based of the caster and delegate builder
			cast = castExprFunc(caster, source);
			// Example: source long? to target float? takes the decimal? caster,
			// CastFromNullableInt64 yields a decimal? expression, and the float? output cast then
			// converts that.
			if (outputExplicitCast != null)
			{
				cast = outputExplicitCast.CastExpression(cast);
			}
			return true;
		}
		
		/// <summary>
		/// Attempts to convert the given value to the specified type. The value may not be null.
		/// </summary>
		/// <param name="value">The non-null value to be converted.</param>
		/// <param name="targetType">The type to which the value is being converted.</param>
		/// <returns>The converted value.</returns>
		public static object ConvertNonNull(object value, Type targetType)
		{
			// value must not be null, since GetType would throw NullReferenceException.
			Type sourceType = value.GetType();
			if (sourceType == targetType)
			{
				return value;
			}
			
			// Input casts chain: the runtime type of each result is looked up again, so a Field
			// holding a byte would be unwrapped to the byte and then widened to long before any
			// caster runs.
			if (_inputExplicitCasts.TryGetValue(sourceType, out ExplicitCast inputExplicitCast))
			{
				// Explicit casts may return null
				for (;;)
				{
					value = inputExplicitCast.RuntimeCast(value);
					if (value == null)
					{
						// Once a cast has produced null, the result is the Null of the caster
						// TryGetCaster finds for the target, passed through its output cast when
						// there is one.
						TryGetCaster(targetType, out ImplicitCaster targetCaster, out ExplicitCast outputExplicitCast);
						if (outputExplicitCast == null)
						{
							return targetCaster.Null;
						}
						return outputExplicitCast.RuntimeCast(targetCaster.Null);
					}
					sourceType = value.GetType();
					if (!_inputExplicitCasts.TryGetValue(sourceType, out inputExplicitCast))
					{
						break;
					}
				}
			}
			
			// The target is matched first as a caster type and otherwise through its output cast's
			// ImplicitType; since || short-circuits, outputCast stays null in the first case and
			// holds the cast to apply to the delegate's result in the second.
			ExplicitCast outputCast = null;
			if (_runtimeCastDelegatesByType_Untyped.TryGetValue(targetType, out Dictionary<Type, ImplicitCaster.RuntimeCastDelegate> runtimeCastDelegatesForTargetType) ||
				(_outputExplicitCasts.TryGetValue(targetType, out outputCast) && _runtimeCastDelegatesByType_Untyped.TryGetValue(outputCast.ImplicitType, out runtimeCastDelegatesForTargetType)))
			{
				if (runtimeCastDelegatesForTargetType.TryGetValue(sourceType, out var runtimeCastDelegate))
				{
					if (outputCast != null)
					{
						return outputCast.RuntimeCast(runtimeCastDelegate(value));
					}
					return runtimeCastDelegate(value);
				}
			}
			
			// value here is the result of any input casts, so the reported type is the one after
			// unwrapping or widening, not necessarily the caller's.
			throw EngineExceptionFactory.UnableToCastFromTo(value.GetType().FullName, targetType.FullName);
		} 
		
		/// <summary>
		/// Attempts to convert the given object to the specified type.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <param name="targetType">The type to which the value is being converted.</param>
		/// <returns>The converted object.</returns>
		public static object Convert(object value, Type targetType)
		{
			// Null needs its own handling because ConvertNonNull reads a runtime type; the lookups
			// below follow the same order as TryGetCaster.
			if (value == null)
			{
				// Nulls are special; they can successfully be cast to any primitive type.
				if (_casters.TryGetValue(targetType, out var caster))
				{
					return caster.Null;
				}
				
				// Nulls can also be cast to types that go through an output explicit cast.
				if (_outputExplicitCasts.TryGetValue(targetType, out ExplicitCast nullValueOutputCast) &&
				    _casters.TryGetValue(nullValueOutputCast.ImplicitType, out caster))
				{
					return caster.Null;
				}

				// The only nulls we can't cast are other value types.
				if (targetType.IsValueType && !TypeUtils.IsNullableValueType(targetType))
				{
					throw EngineExceptionFactory.UnableToCastFromTo("<null>", targetType.FullName);
				}
				// Null references can be cast to object
				return null;
			}

			return ConvertNonNull(value, targetType);
		}
		
		/// <summary>
		/// Attempts to convert one type to another type specified by means of a type parameter.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <typeparam name="TTargetType">The target type.</typeparam>
		/// <returns>The converted value.</returns>
		public static TTargetType Convert<TTargetType>(object value)
		{
			var targetType = typeof(TTargetType);
			// An output-cast target whose implicit type has a non-null Null receives that Null
			// through the output cast. One that is a reference type or nullable receives null.
			if (value == null)
			{
				if (_casters.TryGetValue(targetType, out var caster))
				{
					// The unbox requires caster.Null to be boxed as exactly TTargetType, or to be
					// null when TTargetType is nullable or a reference type.
					return (TTargetType)caster.Null;
				}
				
				if (_outputExplicitCasts.TryGetValue(targetType, out ExplicitCast nullValueOutputCast) &&
				    _casters.TryGetValue(nullValueOutputCast.ImplicitType, out caster) && caster.Null != null)
				{
					// Running the output cast converts the implicit type's Null into the target
					// type, for example a long into an sbyte, so the unbox to TTargetType matches.
					return (TTargetType)nullValueOutputCast.RuntimeCast(caster.Null);
				}
				
				// The only nulls we can't cast are other value types.
				if (targetType.IsValueType && !TypeUtils.IsNullableValueType(targetType))
				{
					throw EngineExceptionFactory.UnableToCastFromTo("<null>", targetType.FullName);
				}
				return (TTargetType) (object) null;
			}

			return (TTargetType)ConvertNonNull(value, targetType);
		}
		
		/// <summary>
		/// Attempts to convert the given typed value to another type, specified by means of a type parameter.  If both the source and target types are known staticially, 
		/// prefer this call to <see cref="Convert{TargetType}(object)"/> because no boxing is done to the value prior to casting.
		/// </summary>
		/// <param name="value">The value to be converted.</param>
		/// <typeparam name="TSourceType">The source type.</typeparam>
		/// <typeparam name="TTargetType">The target type.</typeparam>
		/// <returns>The converted value.</returns>
		public static TTargetType Convert<TSourceType, TTargetType>(TSourceType value)
		{
			// Only the typed table is consulted, so explicit input and output casts do not apply:
			// a byte source or an sbyte target throws here, even though Convert<TTarget>(object)
			// handles them.
			if (_runtimeCastDelegatesByType_Typed.TryGetValue(typeof(TTargetType), out Dictionary<Type, Delegate> runtimeCastDelegatesForTargetType) && runtimeCastDelegatesForTargetType.TryGetValue(typeof(TSourceType), out Delegate converter))
			{
				return ((Func<TSourceType, TTargetType>) converter)(value);
			}
			
			throw EngineExceptionFactory.UnableToCastFromTo(typeof(TSourceType).FullName, typeof(TTargetType).FullName);
		}
		
		/// <summary>
		/// Attempts to cast the provided expression to the type specified by this caator instance.
		/// </summary>
		/// <param name="source">The source expression.</param>
		/// <param name="targetType">The type to which the casting instance should attempt to cast.</param>
		/// <param name="cast">
		/// If the attempt succeeds, an expression that represents the cast operation that must taken
		/// to cast the expression to this instance of <see cref="ImplicitCaster" /> specifies.
		/// </param>
		/// <returns><c>true</c> if the cast succeeds; <c>false</c> otherwise.</returns>
		public bool TryGetCast(Expression source, Type targetType, out Expression cast)
		{
			// The source is first brought to a core type by any input cast, then cast to this
			// caster's own Type; targetType only picks an output cast. The two agree when the
			// caster came from TryGetCaster for the same targetType, since its Type is then the
			// output cast's ImplicitType.
			if (_inputExplicitCasts.TryGetValue(source.Type, out ExplicitCast explicitCast))
			{
				source = explicitCast.CastExpression(source);
			}

			// Type is a caster type, so TryGetCastExpression applies no output cast of its own,
			// and the one below is applied once.
			if (TryGetCastExpression(source, Type, out cast))
			{
				// If the targetType might need to go through another explicit cast because it is a key in _outputExplicitCasts
				if (_outputExplicitCasts.TryGetValue(targetType, out explicitCast))
				{
					cast = explicitCast.CastExpression(cast);
				}
				
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Attempts to retrieve the cast delegate that will convert <typeparamref name="TIn" /> to <typeparamref name="TOut" />.
		/// </summary>
		/// <typeparam name="TIn">The source Type.</typeparam>
		/// <typeparam name="TOut">The target type.</typeparam>
		/// <param name="castDelegate">If the cast operation is supported, a function delegate that can be used to complete that cast.</param>
		/// <returns><c>true</c> if the cast succeeds; <c>false</c> otherwise.</returns>
		public static bool TryGetCastDelegate<TIn, TOut>(out Func<TIn, TOut> castDelegate)
		{
			// TOut must be a caster type: the indexer throws KeyNotFoundException for any other
			// type, while an unsupported TIn returns false.
			if (_runtimeCastDelegatesByType_Typed[typeof(TOut)].TryGetValue(typeof(TIn), out var castDelegateAsObject))
			{
				castDelegate = (Func<TIn, TOut>) castDelegateAsObject;
				return true;
			}

			castDelegate = null;
			return false;
		}
		
		// For testing only!
		/// <summary>
		/// For testing only.  Attempts get the delegate to cast <paramref name="sourceType" /> in <paramref name="targetType" />.
		/// </summary>
		/// <param name="sourceType">The source type.</param>
		/// <param name="targetType">The target type.</param>
		/// <param name="castDelegate">If the cast can be performed, the function that will complete the cast.</param>
		/// <returns><c>true</c> if the cast can be completed; <c>false</c> otherwise.</returns>
		public static bool TryGetCastDelegate(Type sourceType, Type targetType, out RuntimeCastDelegate castDelegate)
		{
			// Reads the untyped delegates directly, with no input or output casts, and returns
			// false for any target that is not a caster type.
			if (_runtimeCastDelegatesByType_Untyped.TryGetValue(targetType, out var dictionaryForTargetType))
			{
				return dictionaryForTargetType.TryGetValue(sourceType, out castDelegate);
			}
			
			castDelegate = null;
			return false;
		}

		/// <summary>
		/// Called from compiled expressions through ConvertObjectAtRuntime with a constant caster
		/// index in 0 to 12; the runtime value may be of any type.
		/// </summary>
		public static object CastObject(int casterIndex, object value)
		{
			var caster = _castersByIndex[casterIndex];
			if (value == null)
			{
				// Null will convert to a default instance of the target object; it will not propogate.
				return caster.Null;
			}
			
			// This block is taken from ImplicitCaster.Convert, which can't be called here because of the complications of handling possible null outputs along the way
			while (_inputExplicitCasts.TryGetValue(value.GetType(), out ExplicitCast inputExplicitCast))
			{
				// Explicit casts may return null
				value = inputExplicitCast.RuntimeCast(value);
				if (value == null)
				{
					// null will stop conversion in its tracks and return the caster's Null.
					return caster.Null;
				}
			}
			
			// After the loop, the value's type has no input cast, so it is either covered by the
			// index table directly or not at all.
			var valueType = value.GetType();
			if (_runtimeCastDelegatesByIndex_Untyped[casterIndex].TryGetValue(valueType, out RuntimeCastDelegate runtimeCastDelegate))
			{
				// The result might need a further explicit cast for the caster's type.
				if (_outputExplicitCasts.TryGetValue(caster.Type, out ExplicitCast outputExplicitCast))
				{
					return outputExplicitCast.RuntimeCast(runtimeCastDelegate(value));
				}
				return runtimeCastDelegate(value);
			}
			
			// When no delegate matches, a string target still accepts any value through its
			// ToString, so a ValueList or an enum value becomes its text; other targets throw.
			if (caster.Type == StringCaster.CasterType)
			{
				return value.ToString();
			}
			
			throw EngineExceptionFactory.UnableToCastFromTo(valueType.FullName, caster.Type.FullName);
		}

		/// <summary>
		/// A null value gives default(targetType); otherwise EnumParse converts it to
		/// nonNullableTargetType and the result is wrapped into targetType, with a temp so that a
		/// value that is not a plain variable or constant is evaluated only once.
		/// </summary>
		public static Expression CastNullableEnum(Expression value, Type targetType, Type nonNullableTargetType)
		{
			if (value.IsVariableOrConstant())
			{
				return Expression.Condition(value.IsNull(), Expression.Default(targetType), Expression.Convert(CastExpression.Expressions.EnumParse(value, nonNullableTargetType), targetType));
			}
			var tempVariable = Expression.Variable(value.Type);
			return Expression.Block(new[] {tempVariable},
				Expression.Assign(tempVariable, value),
				Expression.Condition(tempVariable.IsNull(), Expression.Default(targetType), Expression.Convert(CastExpression.Expressions.EnumParse(tempVariable, nonNullableTargetType), targetType)));
		}
		
		/// <summary>
		/// The emitted Convert unboxes CastObject's object result to Type, so CastObject must
		/// return a value boxed as exactly Type, or null when Type is nullable or string.
		/// </summary>
		public Expression CastFromObjectAtRuntime(Expression value)
		{
			return Expression.Convert(Expressions.ConvertObjectAtRuntime(_casterIndex, value), Type);
		}
		
		/// <summary>
		/// bool.TryParse accepts "true" and "false" in any case, with surrounding white space;
		/// anything else, such as "yes" or "1", returns false.
		/// </summary>
		public static bool TryParseBool(string value, out bool result) => Boolean.TryParse(value.ToLowerInvariant(), out result);
		
		/// <summary>
		/// NumberStyles.Any with the current culture accepts signs, currency symbols, group
		/// separators, parentheses and exponents, so results depend on culture; where "." is the
		/// decimal mark, "(1,234.5)" gives -1234.5.
		/// </summary>
		public static bool TryParseDecimal(string value, out decimal result) => Decimal.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out result);
		
		/// <summary>
		/// Parses with the current culture's date formats and no extra style flags.
		/// </summary>
		public static bool TryParseDate(string value, out Date result) => Date.TryParse(value, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.None, out result);
		
		/// <summary>
		/// RoundtripKind keeps the DateTimeKind implied by the text: a trailing "Z" yields Utc, an
		/// offset yields Local, and no marker yields Unspecified.
		/// </summary>
		public static bool TryParseDateTime(string value, out DateTime result) => DateTime.TryParse(value, CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.RoundtripKind, out result);
		
		// The following are public and static to accommodate testing.
		public static bool CastStringToBool(string value)
		{
			// Null, empty or white-space text counts as false rather than as an error.
			if (String.IsNullOrWhiteSpace(value))
			{
				return false;
			}

			// The checks run in the order bool, number, date: "True" gives true, "0" gives false
			// and "2.5" gives true. Text that parses only as a date gives true when it falls
			// strictly after Constants.MinDateTime, and anything else throws.
			var stringToConvert = value.Trim().ToLowerInvariant();
			if (TryParseBool(stringToConvert, out bool convertedBool))
			{
				return convertedBool;
			}
			if (TryParseDecimal(stringToConvert, out var convertedDecimal))
			{
				return convertedDecimal != 0M;
			}
			if (TryParseDateTime(stringToConvert, out var convertedDateTime))
			{
				return System.Convert.ToDecimal(convertedDateTime.Subtract(Constants.MinDateTime).TotalDays) > 0;
			}
			throw EngineExceptionFactory.UtilsUnableToCastStringValueToBoolean(value);
		}

		/// <summary>
		/// Int64.Parse uses integer style with the current culture, so "12.0" or "1,000" fail; any
		/// exception, including the one for null, is replaced by the engine's integer cast error,
		/// with the original passed along.
		/// </summary>
		public static long CastStringToInt64(string value)
		{
			try
			{
				return Int64.Parse(value);
			}
			catch (Exception ex)
			{
				throw EngineExceptionFactory.UtilsUnableToCastStringValueToInteger(value, ex);
			}
		}
		
		/// <summary>
		/// Parsing follows DecimalCaster.TryCastString, and a false result becomes the engine's
		/// number cast error.
		/// </summary>
		public static decimal CastStringToDecimal(string value)
		{
			if (DecimalCaster.TryCastString(value, out decimal retVal))
			{
				return retVal;
			}
			throw EngineExceptionFactory.UtilsUnableToCastStringValueToNumber(value);
		}

		/// <summary>
		/// Blank text maps to Constants.MinDateTime. Numeric text is tried before date text, so any
		/// string that parses as a number, such as "1.5", is read as a day count, giving
		/// MinDateTime plus 1.5 days; negative counts throw.
		/// </summary>
		public static DateTime CastStringToDateTime(string value)
		{
			if (String.IsNullOrWhiteSpace(value))
			{
				return Constants.MinDateTime;
			}
			
			value = value.Trim();
			if (TryParseDecimal(value, out var valueAsDecimal))
			{
				if (valueAsDecimal < 0)
				{
					throw EngineExceptionFactory.CannotConvertNegativeNumberToDate();
				}
				// AddDays throws ArgumentOutOfRangeException when the count runs past
				// DateTime.MaxValue, and that exception is not caught here.
				return Constants.MinDateTime.AddDays((double)valueAsDecimal);
			}
			if (TryParseDateTime(value, out var valueAsDate))
			{
				return valueAsDate;
			}
			throw EngineExceptionFactory.UtilsUnableToCastValueToDateTime(value);
		}
		
		/// <summary>
		/// Follows the same rules as CastStringToDateTime but produces a Date, with
		/// Constants.MinDate as the origin and Date.TryParse for the text.
		/// </summary>
		public static Date CastStringToDate(string value)
		{
			if (String.IsNullOrWhiteSpace(value))
			{
				return Constants.MinDate;
			}
			
			value = value.Trim();
			if (TryParseDecimal(value, out var valueAsDecimal))
			{
				if (valueAsDecimal < 0)
				{
					throw EngineExceptionFactory.CannotConvertNegativeNumberToDate();
				}
				return Constants.MinDate.AddDays((double)valueAsDecimal);
			}
			if (TryParseDate(value, out var valueAsDate))
			{
				return valueAsDate;
			}
			throw EngineExceptionFactory.UtilsUnableToCastValueToDate(value);
		}
		
		/// <summary>
		/// Counts days from Constants.MinDate, clamping earlier dates to 0: a date 3 days after
		/// gives 3, and one 3 days before gives 0.
		/// </summary>
		public static decimal CastDateToDecimal(Date value)
		{
			double ndays = value.Subtract(Constants.MinDate).TotalDays;
			return ndays < 0 ? 0M : System.Convert.ToDecimal(ndays);
		}
		
		/// <summary>
		/// Same for DateTime, where the time of day shows up as a fraction: 36 hours after
		/// Constants.MinDateTime gives 1.5.
		/// </summary>
		public static decimal CastDateTimeToDecimal(DateTime value)
		{
			double ndays = value.Subtract(Constants.MinDateTime).TotalDays;
			return ndays < 0 ? 0M : System.Convert.ToDecimal(ndays);
		}
		
		/// <summary>
		/// The checked cast makes values outside int range throw, so 3,000,000,000 becomes the
		/// engine's integer cast error instead of wrapping.
		/// </summary>
		public static int CastInt64ToInt32(long value)
		{
			try
			{
				return checked((int)value);
			}
			catch (OverflowException)
			{
				throw EngineExceptionFactory.UtilsUnableToCastValueToInteger(value.ToString());
			}
		}

		/// <summary>
		/// The double-to-decimal conversion throws OverflowException for NaN, infinities and
		/// magnitudes beyond decimal's range, about 7.9e28, which is rethrown as the engine's
		/// number error.
		/// </summary>
		public static decimal CastDoubleToDecimal(double value)
		{
			try
			{
				return (decimal)value;
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastValueToNumber_Helper(value, exception);
			}
		}
		
		/// <summary>
		/// The checked cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2; NaN and values
		/// outside int range throw and are rethrown with the int limits in the message.
		/// </summary>
		public static int CastDoubleToInt32(double value)
		{
			try
			{
				return checked((int)value);
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastDecimalValueToInteger(value.ToString(), Int32.MinValue.ToString(), Int32.MaxValue.ToString(), exception);
			}
		}

		/// <summary>
		/// Same as CastDoubleToInt32, with the long range and limits.
		/// </summary>
		public static long CastDoubleToInt64(double value)
		{
			try
			{
				return checked((long)value);
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastDecimalValueToInteger(value.ToString(), Int64.MinValue.ToString(), Int64.MaxValue.ToString(), exception);
			}
		}

		/// <summary>
		/// Starts from Constants.MinDateTime rather than Constants.MinDate, adds the days and
		/// converts with Date.FromDateTime; any exception, such as a result outside DateTime's
		/// range, is rethrown as the date cast error.
		/// </summary>
		public static Date CastDoubleToDate(double value)
		{
			try
			{
				var date = Constants.MinDateTime;
				date = date.AddDays(value);
				return Date.FromDateTime(date);
			}
			catch (Exception e)
			{
				throw EngineExceptionFactory.UtilsUnableToCastValueToDate(value.ToString(), e);
			}
		}

		/// <summary>
		/// Same as CastDoubleToDate but keeps the DateTime, time of day included.
		/// </summary>
		public static DateTime CastDoubleToDateTime(double value)
		{
			try
			{
				var date = Constants.MinDateTime;
				date = date.AddDays(value);
				return date;
			}
			catch (Exception e)
			{
				throw EngineExceptionFactory.UtilsUnableToCastValueToDateTime(value.ToString(), e);
			}
		}

		/// <summary>
		/// Applies the same overflow rule as CastDoubleToDecimal, to float input.
		/// </summary>
		public static decimal CastFloatToDecimal(Single value)
		{
			try
			{
				return (decimal)value;
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastValueToNumber_Helper(value, exception);
			}
		}

		/// <summary>
		/// Decimal.ToInt32 truncates the fraction, so 2.9m gives 2; values outside int range throw
		/// OverflowException, which is rethrown with the int limits.
		/// </summary>
		public static int CastDecimalToInt32(decimal value)
		{
			try
			{
				return Decimal.ToInt32(value);
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastDecimalValueToInteger(value.ToString(), Int32.MinValue.ToString(), Int32.MaxValue.ToString(), exception);
			}
		}

		/// <summary>
		/// Same as CastDecimalToInt32, with the long range and limits.
		/// </summary>
		public static long CastDecimalToInt64(decimal value)
		{
			try
			{
				return Decimal.ToInt64(value);
			}
			catch (OverflowException exception)
			{
				throw EngineExceptionFactory.UtilsUnableToCastDecimalValueToInteger(value.ToString(), Int64.MinValue.ToString(), Int64.MaxValue.ToString(), exception);
			}
		}

		/// <summary>
		/// Unwraps an ElementValue into its underlying runtime type
		/// </summary>
		public static object UnwrapElementValue(ElementValue value)
		{
			// Primitive values are read with GetValue(false); all others through ToObject.
			return value.Type == ElementValue.ValueType.Primitive ? value.GetValue(false) : value.ToObject();
		}

		/// <summary>
		/// A Field is unwrapped through its Value, so it reaches the same split between GetValue
		/// and ToObject as an ElementValue.
		/// </summary>
		public static object UnwrapField(Field field)
		{
			return UnwrapElementValue(field.Value);
		}

	}
}
