using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.ImplicitCasting
{
	/// <summary>
	/// Builds the expression that converts a value to a target type under the engine's implicit
	/// casting rules. Types with a caster go through it (including the input and output explicit
	/// casts and the runtime cast of object values); enums are parsed from their names; reference
	/// and boxing conversions between related types are plain converts.
	/// </summary>
	internal static class CastExpression
	{
		public static Expression Create(Expression source, Type targetType)
		{
			if (source.Type == targetType)
				return source;

			var nonNullableTargetType = Nullable.GetUnderlyingType(targetType) ?? targetType;
			if (nonNullableTargetType.IsEnum)
				return CreateEnumCast(source, targetType, nonNullableTargetType);

			var nonNullableSourceType = Nullable.GetUnderlyingType(source.Type) ?? source.Type;
			if (nonNullableSourceType.IsEnum && !targetType.IsAssignableFrom(source.Type))
			{
				// An enum has no caster of its own. As a number it goes through its underlying
				// integer type; otherwise it is boxed and cast from its runtime value (a string
				// target falls back to the enum's name).
				if (targetType != typeof(string) && source.Type == nonNullableSourceType)
					return Create(Expression.Convert(source, Enum.GetUnderlyingType(nonNullableSourceType)), targetType);

				return Create(Expression.Convert(source, typeof(object)), targetType);
			}

			ImplicitCaster caster;
			ImplicitCaster.ExplicitCast outputExplicitCast;
			Expression cast;
			if (ImplicitCaster.TryGetCaster(targetType, out caster, out outputExplicitCast))
			{
				if (caster.TryGetCast(source, targetType, out cast))
					return cast;

				// A source type the caster has no rule for is cast from its runtime value, as an
				// object source is (a string target falls back to ToString).
				if (source.Type != typeof(object) && source.Type != typeof(void) && caster.TryGetCast(Expression.Convert(source, typeof(object)), targetType, out cast))
					return cast;
			}

			if (targetType.IsAssignableFrom(source.Type) || source.Type.IsAssignableFrom(targetType))
				return Expression.Convert(source, targetType);

			throw EngineExceptionFactory.UnableToCastFromTo(source.Type.FullName, targetType.FullName);
		}

		/// <summary>
		/// Numbers convert to the enum directly; any other value is taken as the member's name. A
		/// null gives the default of a nullable enum.
		/// </summary>
		private static Expression CreateEnumCast(Expression source, Type targetType, Type nonNullableTargetType)
		{
			var nonNullableSourceType = Nullable.GetUnderlyingType(source.Type) ?? source.Type;
			if (nonNullableSourceType.IsEnum || (nonNullableSourceType.IsPrimitive && nonNullableSourceType != typeof(bool) && nonNullableSourceType != typeof(char)))
				return Expression.Convert(source, targetType);

			var name = Create(source, typeof(string));
			if (targetType != nonNullableTargetType)
				return ImplicitCaster.CastNullableEnum(name, targetType, nonNullableTargetType);

			return Expressions.EnumParse(name, nonNullableTargetType);
		}

		public static class Expressions
		{
			private static readonly MethodInfo _enumParseMethodInfo = new Func<Type, string, object>(Enum.Parse).Method;

			/// <summary>
			/// Parses the string value as a member name of the enum type.
			/// </summary>
			public static Expression EnumParse(Expression value, Type enumType)
			{
				return Expression.Convert(ExpressionFactory.Call(_enumParseMethodInfo, Expression.Constant(enumType), value), enumType);
			}
		}
	}
}
