using System;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Represents a relative weighting of cache retention.
	/// </summary>
	public class CacheRetention : IComparable, IComparable<CacheRetention>, IEquatable<CacheRetention>
	{
		/// <summary>
		/// Equality, hashing and ordering all use this weight alone, so two instances with the same
		/// weight are interchangeable.
		/// </summary>
		private readonly int _weight;

		// Weight can be positive or negative; higher value means higher weight.
		protected CacheRetention(int weight)
		{
			_weight = weight;
		}

		/// <summary>
		/// Weight of this Retention value in the context of caching. Higher weight means higher chance of
		///   retention.
		/// </summary>
		public int Weight
		{
			get { return _weight; }
		}

		/// <summary>
		/// This convenience method will get a new instance of CacheRetention with the supplied weight value.
		///   For negative values, this method will throw an exception.
		/// </summary>
		/// <param name="weight">Relative weight to apply to this cache retention</param>
		/// <returns>CacheRetention instance with the specified weight</returns>
		public static CacheRetention FromWeight(int weight)
		{
			// Public callers are limited to 0 and up, so only NeverRetain (int.MinValue) can sit
			// below every weight they create, while AlwaysRetain (int.MaxValue) can still be
			// equalled by FromWeight(int.MaxValue).
			if (weight < 0)
				throw IntegrationExceptionFactory.SDKRankMustBeGreaterOrequalToZero();
			return new CacheRetention(weight);
		}

		/// <summary>
		/// This is the lowest weighted CacheRetention.  CacheRetention.NeverRetain is guaranteed
		///   to be the lowest weighted CacheRetention value possible.
		/// </summary>
		public static readonly CacheRetention NeverRetain = new CacheRetention(int.MinValue);
		/// <summary>
		/// This is the highest weighted CacheRetention.  CacheRetention.AlwaysRetain is guaranteed
		///   to be the highest weighted CacheRetention value possible.
		/// </summary>
		public static readonly CacheRetention AlwaysRetain = new CacheRetention(int.MaxValue);
		/// <summary>
		/// This is the default level of CacheRetention.  This is guaranteed to be neither the highest
		///   nor the lowest valued CacheRetention.
		/// </summary>
		public static readonly CacheRetention Default = new CacheRetention(1000);

		#region Surrogate Operators and Implementation

		public static bool operator ==(CacheRetention x, CacheRetention y)
		{
			// The casts to object force reference null checks so this operator does not call
			// itself.
			if ((object)x == null && (object)y == null)
				return true;
			if ((object)x == null || (object)y == null)
				return false;
			return x.Equals(y);
		}

		public static bool operator !=(CacheRetention x, CacheRetention y)
		{
			return !(x == y);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (!(obj is CacheRetention))
				return false;

			return _weight == ((CacheRetention) obj)._weight;
		}

		public override int GetHashCode()
		{
			return _weight;
		}

		int IComparable.CompareTo(object obj)
		{
			if (obj == null)
				throw new ArgumentNullException("obj");
			if (!(obj is CacheRetention))
				throw IntegrationExceptionFactory.SDKValueIsNoACacheRetentionObject();

			// Throws on null instead of ordering null first as many comparers do.
			return _weight.CompareTo(((CacheRetention) obj)._weight);
		}

		int IComparable<CacheRetention>.CompareTo(CacheRetention other)
		{
			if (other == null)
				throw new ArgumentNullException("other");

			return _weight.CompareTo(other._weight);
		}

		bool IEquatable<CacheRetention>.Equals(CacheRetention other)
		{
			return (object)other != null && other._weight == _weight;
		}

		#endregion
	}
}
