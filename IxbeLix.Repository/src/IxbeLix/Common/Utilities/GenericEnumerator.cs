using System;
using System.Collections;
using System.Collections.Generic;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Typed enumerator over an untyped collection, for collections that implement
	/// IEnumerable&lt;T&gt; on top of an untyped base; each item is cast to T as it is read.
	/// </summary>
	public class GenericEnumerator<T> : IEnumerator<T>
	{
		private readonly IEnumerator _inner;

		public GenericEnumerator(IEnumerable collection)
		{
			if (collection == null)
				throw new ArgumentNullException("collection");
			_inner = collection.GetEnumerator();
		}

		public T Current
		{
			get { return (T)_inner.Current; }
		}

		object IEnumerator.Current
		{
			get { return _inner.Current; }
		}

		public bool MoveNext()
		{
			return _inner.MoveNext();
		}

		public void Reset()
		{
			_inner.Reset();
		}

		public void Dispose()
		{
			var disposable = _inner as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}
	}
}
