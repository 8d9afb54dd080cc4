using System;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime
{
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true)]
    // The only constraint for working with this type is that you may not define a conversion
    // operator to any type that this type implements (or any interface that any conversion 
    // target implements, eg object). That's because the C# compiler may decide to just not
    // use the conversion operator if it finds it to be unnecessary because the 
    // requested type converts trivially (eg PrimitiveValue -> IConvertible).
    internal class PrimitiveValue : IConvertible
    {
        /// <summary>
        /// Caching the MethodInfo lets compiled rule expressions call EnsureCastFrom without a
        /// reflection lookup on each build.
        /// </summary>
        public static class Expressions
        {
            private static readonly MethodInfo _getEnsureCastFromMethodInfo;

            static Expressions()
            {
                _getEnsureCastFromMethodInfo = new Func<object, object>(EnsureCastFrom).Method;
            }

            public static Expression EnsureCastFromExpression(Expression value)
            {
                return ExpressionFactory.Call(_getEnsureCastFromMethodInfo, new[] { value });
            }
        }

        /// <summary>
        /// A PrimitiveValue is unwrapped to its inner value. Any other object, including null, is
        /// returned unchanged.
        /// </summary>
        public static object EnsureCastFrom(object obj)
        {
            return obj is PrimitiveValue val
                ? val.Value
                : obj;
        }

        #region Implementation

        private readonly IConvertible _inner;

        /// <summary>
        /// GetTypeCode dereferences inner, so inner must not be null.
        /// </summary>
        public PrimitiveValue(IConvertible inner)
        {
            _inner = inner;
        }

        public object Value => _inner;

        /// <summary>
        /// This reports the wrapped value's type code, so for a wrapped 5 (int) it returns
        /// TypeCode.Int32. Callers that switch on TypeCode therefore treat the wrapper as the
        /// primitive.
        /// </summary>
        public TypeCode GetTypeCode()
        {
            return Type.GetTypeCode(_inner.GetType());
        }

        /// <summary>
        /// Each implicit operator calls the matching IConvertible method, and each of those goes
        /// through ImplicitCaster. Operators and interface calls therefore convert the same way,
        /// and the provider argument is ignored.
        /// </summary>
        public static implicit operator bool(PrimitiveValue value)
        {
            return value.ToBoolean(null);
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<bool>(_inner);
        }

        public static implicit operator byte(PrimitiveValue value)
        {
            return value.ToByte(null);
        }

        public byte ToByte(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<byte>(_inner);
        }

        public static implicit operator char(PrimitiveValue value)
        {
            return value.ToChar(null);
        }

        public char ToChar(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<char>(_inner);
        }

        public static implicit operator DateTime(PrimitiveValue value)
        {
            return value.ToDateTime(null);
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<DateTime>(_inner);
        }

        public static implicit operator decimal(PrimitiveValue value)
        {
            return value.ToDecimal(null);
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<decimal>(_inner);
        }

        public static implicit operator double(PrimitiveValue value)
        {
            return value.ToDouble(null);
        }

        public double ToDouble(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<double>(_inner);
        }

        public static implicit operator short(PrimitiveValue value)
        {
            return value.ToInt16(null);
        }

        public short ToInt16(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<short>(_inner);
        }

        public static implicit operator int(PrimitiveValue value)
        {
            return value.ToInt32(null);
        }

        public int ToInt32(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<int>(_inner);
        }

        public static implicit operator long(PrimitiveValue value)
        {
            return value.ToInt64(null);
        }

        public long ToInt64(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<long>(_inner);
        }

        public static implicit operator sbyte(PrimitiveValue value)
        {
            return value.ToSByte(null);
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<sbyte>(_inner);
        }

        public static implicit operator float(PrimitiveValue value)
        {
            return value.ToSingle(null);
        }

        public float ToSingle(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<float>(_inner);
        }

        /// <summary>
        /// ToString(IFormatProvider) does not override object.ToString(). The parameterless
        /// ToString still returns the wrapper's type name.
        /// </summary>
        public static implicit operator string(PrimitiveValue value)
        {
            return value.ToString(null);
        }

        public string ToString(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<string>(_inner);
        }

        /// <summary>
        /// Only ToType hands the conversion to the inner value and passes the provider along. It
        /// follows the inner type's own rules, not ImplicitCaster.
        /// </summary>
        public object ToType(Type conversionType, IFormatProvider provider)
        {
            return _inner.ToType(conversionType, provider);
        }

        public static implicit operator ushort(PrimitiveValue value)
        {
            return value.ToUInt16(null);
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<ushort>(_inner);
        }

        public static implicit operator uint(PrimitiveValue value)
        {
            return value.ToUInt32(null);
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<uint>(_inner);
        }

        public static implicit operator ulong(PrimitiveValue value)
        {
            return value.ToUInt64(null);
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            return ImplicitCaster.Convert<ulong>(_inner);
        }

        #endregion
    }
}
