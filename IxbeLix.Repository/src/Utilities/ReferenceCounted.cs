/*
 * Pairs a value with a count that callers read and set through ReferenceCount; the class itself
 * never changes the count. Equality and hashing pass through to the wrapped value. Implicit
 * conversions go both ways, and each conversion from T makes a new wrapper with count 0.
 */
using System;
using System.ComponentModel;

namespace IxbeLix.Repository.Utilities
{
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class ReferenceCounted<T>
    {
        private readonly T  reference;
        private          int  referenceCount;

        public ReferenceCounted()
        {
        }

        public ReferenceCounted(T t) : this(t, 0)
        {
        }

        public ReferenceCounted(T t, int referenceCount)
        {
            this.reference = t;
            this.referenceCount = referenceCount;
        }

        public T    Value
        {
            get { return this.reference; }
        }

        public int  ReferenceCount
        {
            get { return this.referenceCount; }
            set { this.referenceCount = value; }
        }

        /// <summary>
        /// Calls Equals on the wrapped value, so that value must not be null, as it is after the
        /// parameterless constructor for a reference type.
        /// </summary>
        public override bool Equals(Object obj)
        {
            return this.reference.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.reference.GetHashCode();
        }

        public static implicit operator T(ReferenceCounted<T> objToCast)
        {
            return objToCast.reference;
        }

        public static implicit operator ReferenceCounted<T>(T objToCast)
        {
            return new ReferenceCounted<T>(objToCast, 0);
        }
    }
}
