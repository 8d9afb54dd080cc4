/*
 * Read-only list of trace frames copied into a private List at construction, with an added lookup
 * by frame id. Every mutating IList and ICollection member throws RuleException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using IxbeLix.Common.Exceptions;

namespace IxbeLix.Runtime.Tracing.Frames
{
	[DebuggerDisplay("{DebuggerText}")]
	internal class V4TraceFrameCollection : ITraceFrameCollection, IList<ITraceFrame>
	{
		/// <summary>
		/// Shared empty instance built from a zero-length array.
		/// </summary>
		internal static readonly V4TraceFrameCollection Empty;
		private readonly List<ITraceFrame> _frames;
		/// <summary>
		/// Text the DebuggerDisplay attribute shows in place of the default type name.
		/// </summary>
		private string DebuggerText => $"Count: {_frames.Count}";

		static V4TraceFrameCollection()
		{
			Empty = new V4TraceFrameCollection(new V4TraceFrame[0]);
		}

		internal V4TraceFrameCollection(IEnumerable<ITraceFrame> frames)
		{
			_frames = new List<ITraceFrame>(frames);
		}

		/// <summary>
		/// Scans the list with Single, so it throws InvalidOperationException when no frame, or
		/// more than one, has the id. This long indexer is separate from the explicit IList int
		/// indexer, which takes a list position.
		/// </summary>
		public ITraceFrame this[long frameId]
		{
			get { return _frames.Single(frame => frame.FrameId == frameId); }
		}

		int IList<ITraceFrame>.IndexOf(ITraceFrame item)
		{
			return _frames.IndexOf(item);
		}

		void IList<ITraceFrame>.Insert(int index, ITraceFrame item)
		{
			throw new RuleException("Collection is read-only.");
		}

		void IList<ITraceFrame>.RemoveAt(int index)
		{
			throw new RuleException("Collection is read-only.");
		}

		ITraceFrame IList<ITraceFrame>.this[int index]
		{
			get { return _frames[index]; }

			set { throw new RuleException("Collection is read-only."); }
		}

		void ICollection<ITraceFrame>.Add(ITraceFrame item)
		{
			throw new RuleException("Collection is read-only.");
		}

		void ICollection<ITraceFrame>.Clear()
		{
			throw new RuleException("Collection is read-only.");
		}

		bool ICollection<ITraceFrame>.Contains(ITraceFrame item)
		{
			return _frames.Contains(item);
		}

		void ICollection<ITraceFrame>.CopyTo(ITraceFrame[] array, int arrayIndex)
		{
			_frames.CopyTo(array, arrayIndex);
		}

		int ICollection<ITraceFrame>.Count
		{
			get { return _frames.Count; }
		}

		bool ICollection<ITraceFrame>.IsReadOnly
		{
			get { return true; }
		}

		bool ICollection<ITraceFrame>.Remove(ITraceFrame item)
		{
			throw new RuleException("Collection is read-only.");
		}

		IEnumerator<ITraceFrame> IEnumerable<ITraceFrame>.GetEnumerator()
		{
			return _frames.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return _frames.GetEnumerator();
		}
	}
}
