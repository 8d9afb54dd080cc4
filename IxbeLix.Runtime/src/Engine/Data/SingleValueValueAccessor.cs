/*
 * Presents one value as a row: every position and every name returns the same value, while
 * counting and writing throw NotSupportedException.
 */
using System;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class SingleValueValueAccessor : ValueAccessor
	{
		private readonly object _value;

		public SingleValueValueAccessor(object value)
		{
			_value = value;
		}

		#region ValueAccessor Members

		public override int Count { get { throw new NotSupportedException(); } }
		public override object this[int index] { get { return _value; } set { throw new NotSupportedException(); } }
		public override object this[string name] { get { return _value; } set { throw new NotSupportedException(); } }

		#endregion
	}
}
