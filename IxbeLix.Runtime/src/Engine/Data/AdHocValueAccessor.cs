/*
 * Holds named values in insertion order, readable by position or by name regardless of case. The
 * dictionary stores lowercased keys while the list keeps each key as given, so a position lookup
 * reads the list first and then the dictionary.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Runtime.Engine.Data
{
	internal class AdHocValueAccessor : ValueAccessor
	{
		protected readonly Dictionary<string, object> _items = new Dictionary<string, object>();
		protected readonly List<string> _keys = new List<string>();

		#region Members

		public bool ContainsKey(string key)
		{
			return _items.ContainsKey(key.ToLowerInvariant());
		}

		public bool ContainsValue(object value)
		{
			return _items.ContainsValue(value);
		}

		public virtual void Add(string key, object value)
		{
			// The dictionary Add runs first, so a duplicate key, even one differing only in case,
			// throws before the list grows and the two stay in step.
			_items.Add(key.ToLowerInvariant(), value);
			_keys.Add(key);
		}

		#endregion

		#region Properties

		public override int Count
		{
			get { return _keys.Count; }
		}

		public override object this[int index]
		{
			get
			{
				var key = _keys[index];
				return this[key];
			}
			set { throw new NotSupportedException(); }
		}

		public override object this[string name]
		{
			get
			{
				var key = name.ToLowerInvariant();
				if (_items.ContainsKey(key))
				{
					return _items[key];
				}

				throw new KeyNotFoundException(string.Format("The key {0} was not found", name));
			}
			set { throw new NotSupportedException(); }
		}

		#endregion
	}
}
