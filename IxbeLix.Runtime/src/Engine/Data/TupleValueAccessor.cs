/*
 * Exposes a fixed copy of name/value pairs, read-only, by position or by name regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class TupleValueAccessor : ValueAccessor
	{
		private readonly List<Tuple<string, object>> _values;

		public TupleValueAccessor(IEnumerable<Tuple<string, object>> values)
		{
			_values = new List<Tuple<string, object>>(values);
		}

		#region ValueAccessor Members

		public override int Count { get { return _values.Count; } }
		public override object this[int index] { get { return _values[index].Item2; } set { throw new NotSupportedException(); } }
		/// <summary>
		/// Both sides are lowercased, and Single throws if no pair matches or more than one does,
		/// so two names that differ only in case make that name unreadable.
		/// </summary>
		public override object this[string name] { get { return _values.Single(value => value.Item1.ToLowerInvariant() == name.ToLowerInvariant()).Item2; } set { throw new NotSupportedException(); } }

		#endregion
	}
}
