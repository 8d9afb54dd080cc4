/*
 * Specializes the executable element base for seven value types: string, decimal, long, bool,
 * DateTime, Date and ValueList. The base class calls Convert when a value arrives as an object,
 * through SetValue, cached loads and bound reads. SetTypedValue calls Equals to decide whether a
 * write is a change, and only a change runs value-change actions and marks dependents dirty. The
 * boolean element also overrides result storage so that results skip object conversion.
 */
using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    /// <summary>
    /// Typed executable elements. Each Convert returns a value of the exact type or null directly
    /// and sends everything else to the implicit caster. Each Equals compares with value semantics.
    /// </summary>
    internal class ExecutableStringElement : ExecutableStateElement<string>
    {
        public ExecutableStringElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override string Convert(object value)
        {
            if (value is string || value == null)
                return (string) value;

            return base.Convert(value);
        }

        protected override bool Equals(string one, string two)
        {
            // String == is ordinal and case-sensitive, so changing "abc" to "Abc" counts as a
            // change and cascades to dependents.
            return one == two;
        }
    }

    internal class ExecutableDecimalElement : ExecutableStateElement<decimal?>
    {

        public ExecutableDecimalElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override decimal? Convert(object value)
        {
            // The type test must be exact. Unboxing a boxed int 5 straight to decimal? would throw
            // InvalidCastException, so such values go to the caster instead.
            if (value is decimal || value == null)
                return (decimal?) value;

            return base.Convert(value);
        }

        protected override bool Equals(decimal? one, decimal? two)
        {
            // Lifted == compares numeric value, so 1.0m equals 1.00m despite different scale and
            // no cascade follows. Two nulls are equal, and null never equals 0.
            return one == two;
        }
    }

    internal class ExecutableIntegerElement : ExecutableStateElement<long?>
    {
        public ExecutableIntegerElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override Int64? Convert(object value)
        {
            // A boxed Int32 fails this test, because unboxing needs the exact type, so small
            // integers also go through the caster.
            if (value is Int64 || value == null)
                return (Int64?) value;

            return base.Convert(value);
        }

        protected override bool Equals(Int64? one, Int64? two)
        {
            return one == two;
        }
    }

    internal class ExecutableBooleanElement : ExecutableStateElement<bool?>
    {

        public ExecutableBooleanElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override bool? Convert(object value)
        {
            if (value is bool || value == null)
                return (bool?) value;

            return base.Convert(value);
        }

        protected override bool Equals(bool? one, bool? two)
        {
            return one == two;
        }

        /// <summary>
        /// The base version boxes the result and runs it through Convert via SetValue. Here the
        /// bool converts implicitly to bool? and goes straight to SetTypedValue.
        /// </summary>
        public override void StoreConditionResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {
            SetTypedValue(result, scope, frameId, stack);
        }

        public override void StoreResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Unless StoresExecutionResult is true, the result is dropped, and no write, change
            // check or cascade happens.
            if (_elementInfo.StoresExecutionResult == true)
                SetTypedValue(result, scope, frameId, stack);
        }
    }

    internal class ExecutableDateTimeElement : ExecutableStateElement<DateTime?>
    {
        public ExecutableDateTimeElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override DateTime? Convert(object value)
        {
            if (value is DateTime || value == null)
                return (DateTime?) value;

            return base.Convert(value);
        }

        protected override bool Equals(DateTime? one, DateTime? two)
        {
            // When exactly one side is null they are unequal; when both are null they are equal.
            if(one.HasValue != two.HasValue)
                return false;

            // DateTime equality compares ticks only and ignores Kind, so a UTC and a local value
            // with the same ticks count as equal.
            return one.HasValue == false || one.Value == two.Value;
        }
    }

    internal class ExecutableDateElement : ExecutableStateElement<Date?>
    {
        public ExecutableDateElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override Date? Convert(object value)
        {
            if (value is Date || value == null)
                return (Date?) value;

            return base.Convert(value);
        }

        protected override bool Equals(Date? one, Date? two)
        {
            if (one.HasValue != two.HasValue)
                return false;

            return one.HasValue == false || one.Value == two.Value;
        }
    }

    internal class ExecutableValueListElement : ExecutableStateElement<ValueList>
    {
        public ExecutableValueListElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        protected override ValueList Convert(object value)
        {
            if (value is ValueList || value == null)
                return (ValueList) value;

            // Any non-ValueList input is parsed from its string form. Like the other types, a
            // null input is returned directly.
            return ValueList.Parse(value.ToString());
        }

        protected override bool Equals(ValueList one, ValueList two)
        {
            // When one is null, the result is whether two is also null, so null against an empty
            // list is unequal. Otherwise ValueList.Equals decides.
            return one?.Equals(two) ?? two == null;
        }
    }
}
