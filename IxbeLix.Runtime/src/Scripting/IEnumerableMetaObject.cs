/*
 * Declares the query operations scripts can call on an enumerable, marked with a TypeSurrogate
 * attribute naming IEnumerable. Most operations come in two overloads: one whose callback takes
 * only the item, and one that also passes an int first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using IxbeLix.Runtime.Scripting.IntelliSense.Reflection;

namespace IxbeLix.Runtime.Scripting
{
	[Obfuscation]
	[TypeSurrogate(typeof(System.Collections.IEnumerable))]
	internal interface IEnumerableMetaObject
	{
		int Count { get; }

		void ForEach(Action<dynamic> operation);
		void ForEach(Action<int, dynamic> operation);
		IEnumerable Reverse();

		IEnumerable Filter(Func<dynamic, bool> criteria);
		IEnumerable Filter(Func<int, dynamic, bool> criteria);

		IEnumerable Transform(Func<dynamic, dynamic> func);
		IEnumerable Transform(Func<int, dynamic, dynamic> func);

		IEnumerable Union(IEnumerable rhs);
		/// <summary>
		/// The comparer here is a Func that maps each item to an int, not an IComparer.
		/// </summary>
		IEnumerable Union(IEnumerable rhs, Func<dynamic, int> comparer);

		IEnumerable Intersect(IEnumerable rhs);
		IEnumerable Intersect(IEnumerable rhs, Func<dynamic, int> comparer);

		/// <summary>
		/// Index and count are long here, while Count is int.
		/// </summary>
		IEnumerable GetRange(long index, long count);

		bool TrueForAll(Func<dynamic, bool> predicate);
		bool TrueForAll(Func<int, dynamic, bool> predicate);

		bool TrueForAny(Func<dynamic, bool> predicate);
		bool TrueForAny(Func<int, dynamic, bool> predicate);

		IEnumerable OrderBy(Func<dynamic, dynamic> keyGenerator);
		/// <summary>
		/// The second overload orders keys with a comparer that returns an int, as comparison
		/// delegates do.
		/// </summary>
		IEnumerable OrderBy(Func<dynamic, dynamic> keyGenerator, Func<dynamic, dynamic, int> keyComparer);
	}
}
