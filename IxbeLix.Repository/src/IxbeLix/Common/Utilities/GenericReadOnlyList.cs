using System;
using System.Collections;
using System.Collections.Generic;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// A read-only view of a list; it shows later changes of the list.
	/// </summary>
	public class GenericReadOnlyList<T> : IReadOnlyList<T>
	{
		private readonly IList<T> _list;

		public GenericReadOnlyList(IList<T> list)
		{
			if (list == null)
				throw new ArgumentNullException("list");
			_list = list;
		}

		public T this[int index]
		{
			get { return _list[index]; }
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
