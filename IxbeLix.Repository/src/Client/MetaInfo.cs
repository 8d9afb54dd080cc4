/*
 * Wraps a value and metadata about it in an immutable pair, with explicit casts to either part;
 * casting a null MetaInfo throws NullReferenceException.
 */
namespace IxbeLix.Repository.Client
{
    public class MetaInfo<T, M>
    {
        private readonly T _value;
        private readonly M _metaData;

        public MetaInfo(T obj, M metaData)
        {
            _value = obj;
            _metaData = metaData;
        }

        public T Value { get { return _value; } }

        public M MetaData { get { return _metaData; } }

        public static explicit operator T(MetaInfo<T, M> metaInfo)
        {
            return metaInfo.Value;
        }

        public static explicit operator M(MetaInfo<T, M> metaInfo)
        {
            return metaInfo.MetaData;
        }
    }
}
