using System.Linq;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A key made of several parts; two keys are equal when all their parts are equal, in order.
	/// </summary>
	public sealed class ComplexKey<T>
	{
		private readonly T[] _parts;

		public ComplexKey(params T[] parts)
		{
			_parts = parts ?? new T[0];
		}

		public override bool Equals(object obj)
		{
			var other = obj as ComplexKey<T>;
			return other != null && _parts.SequenceEqual(other._parts);
		}

		public override int GetHashCode()
		{
			return HashCodeUtility.GetCompositeHashCode(_parts);
		}

		/// <summary>
		/// The parts joined with '.'.
		/// </summary>
		public override string ToString()
		{
			return string.Join(".", _parts.Select(part => part == null ? string.Empty : part.ToString()));
		}
	}
}
