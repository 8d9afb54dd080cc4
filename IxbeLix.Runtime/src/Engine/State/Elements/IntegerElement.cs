/*
 * Defines the state element for nullable 64-bit integer values, with conversion and equality rules
 * specialised for long? over StateElementBase.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

using System;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class IntegerElement : StateElementBase<long?>
    {
        public IntegerElement() { }
        public IntegerElement(StateContainer container, IValueInfo info) : base(container, info) { }

        /// <summary>
        /// A boxed long or a null passes straight through as long?; any other input type falls back
        /// to the base conversion.
        /// </summary>
        protected override long? Convert(object value)
        {
            if (value is long || value == null)
                return value as long?;
            return base.Convert(value);
        }

        /// <summary>
        /// Lifted nullable equality: two nulls compare equal, and null against any number compares
        /// unequal.
        /// </summary>
        protected override bool Equals(long? one, long? two)
        {
            return one == two;
        }

        public override bool IsPrimitive => true;
    }
}
