/*
 * Read-only list of trace aspects, held in an array copied from the source at construction. Name
 * lookups compare names ordinally and return the first match when names repeat. Every mutating
 * IList and ICollection member throws RuleException instead of changing the array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Common.Exceptions;

namespace IxbeLix.Runtime.Tracing.Frames
{
	internal class V4TraceAspectCollection : ITraceAspectCollection, IList<ITraceAspect>
	{
		private static readonly StringComparer _comparer = StringComparer.Ordinal;
		/// <summary>
		/// Shared zero-length instance, so callers with no aspects need not allocate a new one.
		/// </summary>
		internal static readonly V4TraceAspectCollection Empty;
		private readonly ITraceAspect[] _aspects;

		static V4TraceAspectCollection()
		{
			Empty = new V4TraceAspectCollection(new ITraceAspect[0]);
		}

		internal V4TraceAspectCollection(IEnumerable<ITraceAspect> aspects)
		{
			_aspects = aspects.ToArray();
		}

		public ITraceAspect this[string name]
		{
			// The == test is ordinal, like the comparer used by the interface lookups, so both
			// find the same aspect; an unknown name returns null.
			get { return _aspects.FirstOrDefault(aspect => aspect.Name == name); }
		}

		/// <summary>
		/// Matches by reference only, so an equal but distinct aspect object gives -1.
		/// </summary>
		int IList<ITraceAspect>.IndexOf(ITraceAspect item)
		{
			var i = 0;
			foreach (var element in _aspects)
			{
				if (ReferenceEquals(element, item))
					return i;
				i++;
			}

			return -1;
		}

		void IList<ITraceAspect>.Insert(int index, ITraceAspect item)
		{
			throw new RuleException("Collection is read-only.");
		}

		void IList<ITraceAspect>.RemoveAt(int index)
		{
			throw new RuleException("Collection is read-only.");
		}

		ITraceAspect IList<ITraceAspect>.this[int index]
		{
			get { return _aspects[index]; }
			set { throw new RuleException("Collection is read-only."); }
		}

		void ICollection<ITraceAspect>.Add(ITraceAspect item)
		{
			throw new RuleException("Collection is read-only.");
		}

		void ICollection<ITraceAspect>.Clear()
		{
			throw new RuleException("Collection is read-only.");
		}

		bool ICollection<ITraceAspect>.Contains(ITraceAspect item)
		{
			return _aspects.Contains(item);
		}

		void ICollection<ITraceAspect>.CopyTo(ITraceAspect[] array, int arrayIndex)
		{
			_aspects.CopyTo(array, arrayIndex);
		}

		int ICollection<ITraceAspect>.Count
		{
			get { return _aspects.Length; }
		}

		bool ICollection<ITraceAspect>.IsReadOnly
		{
			get { return true; }
		}

		bool ICollection<ITraceAspect>.Remove(ITraceAspect item)
		{
			throw new RuleException("Collection is read-only.");
		}

		IEnumerator<ITraceAspect> IEnumerable<ITraceAspect>.GetEnumerator()
		{
			// Enumerates a new List copy of the array rather than the array itself.
			return _aspects.ToList().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _aspects.GetEnumerator();
		}

		bool ITraceAspectCollection.Contains(string name)
		{
			return _aspects.Any(aspect => _comparer.Compare(aspect.Name, name) == 0);
		}

		/// <summary>
		/// Returns null both for a missing aspect and for one whose value is null;
		/// TryGetAspectValue tells the two apart.
		/// </summary>
		string ITraceAspectCollection.GetAspectValue(string name)
		{
			var aspect = _aspects.FirstOrDefault(a => _comparer.Compare(a.Name, name) == 0);
			return aspect == null
				? null
				: aspect.Value;
		}

		bool ITraceAspectCollection.TryGetAspectValue(string name, out string value)
		{
			var aspect = _aspects.FirstOrDefault(a => _comparer.Compare(a.Name, name) == 0);
			if (aspect == null)
			{
				value = null;
				return false;
			}

			value = aspect.Value;
			return true;
		}

		bool ITraceAspectCollection.TryGetAspect(string name, out ITraceAspect aspect)
		{
			aspect = _aspects.FirstOrDefault(a => _comparer.Compare(a.Name, name) == 0);
			return aspect != null;
		}

		public override string ToString()
		{
			return $"Count: {_aspects.Length}";
		}
	}
}
