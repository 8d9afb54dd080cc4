/*
 * Marks any target with a single read-only flag and compares attributes by that flag, with shared
 * Yes, No and Default instances.
 */
using System;

namespace IxbeLix.Common.Attributes
{
	/// <summary>
	/// This attribute is used to indicate whether a collection is readonly.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public sealed class ReadOnlyCollectionAttribute : Attribute
	{
		private bool isReadOnly;

		public ReadOnlyCollectionAttribute(bool isReadOnly)
		{
			this.isReadOnly = isReadOnly;
		}

		public bool IsReadOnly
		{
			get
			{
				return isReadOnly;
			}
		}

		public override bool Equals(object value)
		{
			if (this == value)
				return true;
			
			ReadOnlyCollectionAttribute rw = value as ReadOnlyCollectionAttribute;
			// A null value or another type yields null from the cast, so this is false; otherwise
			// it is equal whenever the flags match.
			return (rw != null && rw.IsReadOnly == IsReadOnly);
		}

		public override int GetHashCode()
		{
			// Hashing only the flag keeps equal attributes hashing alike.
			return this.IsReadOnly.GetHashCode();
		}

		public static readonly ReadOnlyCollectionAttribute Yes = new ReadOnlyCollectionAttribute(true);
		public static readonly ReadOnlyCollectionAttribute No = new ReadOnlyCollectionAttribute(false);
		/// <summary>
		/// Default is the same instance as No.
		/// </summary>
		public static readonly ReadOnlyCollectionAttribute Default = No;
	}
}
